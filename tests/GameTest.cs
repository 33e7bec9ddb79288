using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Stubs;
using UnityEngine;
using Xunit;

// The stand-in engine is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from nothing: a fresh engine, data folder and the example's scene list, with
/// the banner list at a closed local port unless the test serves one.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Output = new StringWriter();
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Reset();
        Host.DataPath = Data;
        Scenes.BannerUrl = "http://127.0.0.1:" + FreePort() + "/banner.txt";
        Scenes.Register();
        Console.SetOut(Output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Host.Reset();
        Directory.Delete(Data, true);
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    protected static void Do(params string[] commands)
    {
        foreach (var command in commands) Program.Command(command);
    }

    /// <summary>Starts as the player does: scene 0, no banner, then scene 1 after the lobby intro.</summary>
    protected static void StartGame()
    {
        Host.LoadScene(0);
        Host.Run(2);
    }

    /// <summary>Scene 1 with the progress saved at stage, after the lobby intro.</summary>
    protected static void StartLobby(int stage = 1)
    {
        Immortal<UserDataManager>.instance.SetCurrentStage(stage);
        Host.LoadScene(1);
        Host.Run(1);
    }

    protected static void StartStageOne()
    {
        StartLobby();
        Do("tap Chapter1/1", "wait 1.2");
    }

    protected static GameObject Find(string path) { return GameObject.Find(path); }

    protected static T Get<T>(string path) { return Find(path).GetComponent<T>(); }

    protected static string MaterialOf(string path) { return Get<Renderer>(path).material.name; }

    protected static CharacterController Character { get { return CharacterController.instance; } }

    protected static TileProperty Tile(int x, int z) { return StageManager.instance.GetCurrentStage().GetTileInfo(x, z); }

    protected static float BoxTurn { get { return CommonFunc.GetDegreeAbs(Find("StageBox").transform.eulerAngles.y); } }

    protected static void AssertAt(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);
    }
}

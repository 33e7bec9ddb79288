/*
 * Reads option pairs from the command line, registers the built scenes, loads entry 0 and then
 * passes each trimmed line of standard input to Command until input ends. Command splits off the
 * verb. tap and drag turn a target or an offset into presses spread over frames, and click calls a
 * button's listeners directly. Find and Look both go through GameObject.Find, so only active
 * objects can be targeted or shown.
 */
using System;
using System.Globalization;
using System.Linq;
using Stubs;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game as the player does (scene 0, which loads scene 1) and plays it from commands read
/// from standard input, one a line.
/// </summary>
public static class Program
{
    const string Usage = "commands: wait S | tap PATH | drag DX | click PATH | look";

    public static void Main(string[] args)
    {
        // Flags come in pairs, so an unknown flag also skips the value after it. A flag in last
        // place with no value is ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--url") Scenes.BannerUrl = args[i + 1];
            else if (args[i] == "--data") Host.DataPath = args[i + 1];
        }
        Scenes.Register();
        Host.LoadScene(0);
        Console.WriteLine(Usage);
        string line;
        while ((line = Console.ReadLine()) != null) Command(line.Trim());
    }

    public static void Command(string line)
    {
        // There are at most two parts: "tap UI/Play/Lobby" gives the verb "tap" and the path
        // "UI/Play/Lobby", while a bare "look" leaves the argument empty.
        var words = line.Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait":
                Host.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "tap":
                var target = Find(argument);
                if (target == null) break;
                // The press is held for one frame and then released on the next, so the game sees
                // the press and the release on different frames.
                Host.Press(Camera.main.WorldToScreenPoint(target.transform.position));
                Host.Step(1);
                Host.Release();
                Host.Step(1);
                break;
            case "drag":
                // Over 13 frames: too long for a tap, short enough for the box to coast.
                var middle = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                float dx = float.Parse(argument, CultureInfo.InvariantCulture);
                Host.Press(middle);
                Host.Step(1);
                for (int i = 1; i <= 12; i++)
                {
                    // The steps are evenly spaced: with drag 120 each frame moves 10 pixels,
                    // reaching middle + 120 on the twelfth.
                    Host.Move(middle + new Vector3(dx * i / 12, 0, 0));
                    Host.Step(1);
                }
                Host.Release();
                Host.Step(1);
                break;
            case "click":
                var button = Find(argument)?.GetComponent<Button>();
                if (button != null) button.onClick.Invoke();
                else Console.WriteLine("no button at " + argument);
                break;
            case "look":
                Look();
                break;
            case "":
                break;
            default:
                Console.WriteLine(Usage);
                break;
        }
    }

    static GameObject Find(string path)
    {
        var found = GameObject.Find(path);
        if (found == null) Console.WriteLine("no active object at " + path);
        return found;
    }

    static void Look()
    {
        foreach (var root in new[] { "UI", "BannerManager" })
        {
            var found = GameObject.Find(root);
            if (found != null)
                Console.WriteLine(root + ": " + string.Join(", ", found.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
        }
        if (Camera.main != null) Console.WriteLine("camera: " + Camera.main.transform.position);
        var character = GameObject.Find("Character");
        if (character != null)
            Console.WriteLine("character: " + character.transform.position + " " + character.GetComponent<CharacterController>().GetCurrentState);
    }
}

/*
 * Covers the lobby of scene 1. The stage box turns to the chapter holding the saved stage, and
 * doors up to that stage are shown with the current one marked. A drag spins the box, which then
 * coasts back. A quick tap on a shown door or on Play starts a stage, and leaving play returns to
 * the lobby. StartLobby saves the stage before loading, and BoxTurn reads the box's yaw.
 */
using Stubs;
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
    [Fact]
    public void LobbyTurnsToTheCurrentChapterAndShowsTheCurrentDoorBesideTheClearedOnes()
    {
        // Stage 12 lands on Chapter2/3, so chapter 1 holds nine stages: 12 = 9 + 3.
        StartLobby(12);

        Assert.Equal(90, BoxTurn, 1);
        Assert.Equal("StageCurrent", MaterialOf("Chapter2/3"));
        AssertAt(Vector3.one, Find("Chapter2/3").transform.localScale);
        Assert.Equal("StageAvailable", MaterialOf("Chapter1/1"));
        Assert.Equal("StageAvailable", MaterialOf("Chapter2/2"));
        Assert.Null(Find("Chapter2/4"));
        Assert.NotNull(Find("UI/Lobby"));
        Assert.Equal("1.99", Get<UnityEngine.UI.Text>("Lobby/Price").text);
    }

    [Fact]
    public void DragTurnsTheBoxWhichCoastsAndSettlesOnTheCurrentChapter()
    {
        StartLobby(10);
        Assert.Equal(90, BoxTurn, 1);

        Do("drag 400");
        Assert.True(System.Math.Abs(BoxTurn - 90) > 10);

        Host.Run(3);
        Assert.Equal(90, BoxTurn, 1);
    }

    [Fact]
    public void QuickTapOnAVisibleDoorOrPlayStartsThatStage()
    {
        StartLobby(2);
        Do("tap Chapter1/1");
        Assert.NotNull(Find("UI/Play"));
        Assert.False(Character.gameObject.activeSelf);

        Host.Run(1.2f);
        Assert.True(Character.gameObject.activeSelf);
        AssertAt(new Vector3(0, 0, 0), Character.transform.position);
        Assert.Equal(CharacterController.CharacterState.stand, Character.GetCurrentState);
        Assert.NotNull(Find("MoveController/MoveUp"));

        // Play/Lobby leaves stage 1 with stage 2 still saved, so Play starts stage 2, which begins
        // at (1, 0, 0).
        Do("click Play/Lobby", "wait 2.5", "click Play", "wait 1.2");
        AssertAt(new Vector3(1, 0, 0), Character.transform.position);
    }

    [Fact]
    public void PressHeldTooLongOrOnAHiddenDoorStartsNothing()
    {
        StartLobby();
        // Held 0.5 s before release, the press is too long to count as a tap.
        Host.Press(Camera.main.WorldToScreenPoint(Find("Chapter1/1").transform.position));
        Host.Run(0.5f);
        Host.Release();
        Host.Run(1);
        Assert.Null(StageManager.instance.GetCurrentStage());

        // With stage 1 saved, stage 2's door is hidden, so this tap starts nothing.
        Do("tap Chapter1/2");
        Host.Run(1);
        Assert.Null(StageManager.instance.GetCurrentStage());
    }

    [Fact]
    public void ExitToLobbyDuringPlayRemovesTheStageAndBringsBackTheCurrentDoor()
    {
        StartStageOne();
        Do("tap MoveUp", "wait 0.5", "click Play/Lobby");
        Host.Step(1);

        Assert.Null(StageManager.instance.GetCurrentStage());
        Assert.Null(Object.FindObjectOfType(typeof(Stage)));
        Assert.False(Character.gameObject.activeSelf);
        Assert.Null(Find("MoveController"));
        Assert.NotNull(Find("UI/Lobby"));

        Host.Run(2.5f);
        Assert.Equal("StageCurrent", MaterialOf("Chapter1/1"));
        Do("tap Chapter1/1", "wait 1.2");
        Assert.NotNull(StageManager.instance.GetCurrentStage());
    }
}

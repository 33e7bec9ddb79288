/*
 * Plays stages through tap, click and wait commands and checks the rules and what follows them. An
 * arrow tap moves the character one tile and kills the tile it left. Stepping onto a dead tile or
 * off the grid makes it fall and shows the Die panel, whose Retry, Revive and Lobby buttons
 * restart, revive after a reward video or leave. Reaching the exit saves progress and moves on to
 * the next stage, to the lobby at a chapter's end, or to AllClear after the last stage. The play
 * camera follows the character and shakes on a fall.
 */
using Stubs;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void ArrowMovesOneTileKillsTheTileBehindAndAMoveOffTheTilesFalls()
    {
        StartStageOne();
        // After 0.5 s the step from the origin to (0, 0, 1) is done and the tile left behind is
        // dead.
        Do("tap MoveUp", "wait 0.5");

        AssertAt(new Vector3(0, 0, 1), Character.transform.position);
        Assert.False(Tile(0, 0).StartTile || Tile(0, 0).WalkTile);
        Assert.Equal("DieTile", Tile(0, 0).GetComponent<Renderer>().material.name);
        Assert.Null(Find("UI/Die"));

        // Moving right from (0, 0, 1) leaves the tiles, so the character falls and the Die panel
        // shows.
        Do("tap MoveRight", "wait 1");
        Assert.Equal(CharacterController.CharacterState.fall, Character.GetCurrentState);
        Assert.NotNull(Find("UI/Die"));
    }

    [Fact]
    public void MoveOntoADeadTileFalls()
    {
        StartStageOne();
        // Stepping back down lands on (0, 0), the tile killed by the first move.
        Do("tap MoveUp", "wait 0.5", "tap MoveDown", "wait 1");

        Assert.Equal(CharacterController.CharacterState.fall, Character.GetCurrentState);
        Assert.NotNull(Find("UI/Die"));
    }

    [Fact]
    public void AfterAFallRetryRestartsReviveStandsUpAfterTheVideoAndLobbyLeaves()
    {
        StartGame();
        Do("tap Chapter1/1", "wait 1.2", "tap MoveUp", "wait 0.5", "tap MoveLeft", "wait 1", "click Die/Retry", "wait 0.6");
        AssertAt(Vector3.zero, Character.transform.position);
        Assert.True(Tile(0, 0).StartTile);
        Assert.Equal("StartTile", Tile(0, 0).GetComponent<Renderer>().material.name);
        Assert.Null(Find("UI/Die"));

        // Revive keeps the Die panel up until the reward video has played. It then stands the
        // character on the tile it stepped off from, (0, 0, 1).
        Do("tap MoveUp", "wait 0.5", "tap MoveLeft", "wait 1", "click Die/Revive");
        Assert.NotNull(Find("UI/Die"));
        Host.Run(1);
        Assert.Contains("RewardBasedVideoAd.Show", Output.ToString());
        Assert.Null(Find("UI/Die"));
        AssertAt(new Vector3(0, 0, 1), Character.transform.position);
        Assert.Equal(CharacterController.CharacterState.stand, Character.GetCurrentState);

        Do("tap MoveLeft", "wait 1", "click Die/Lobby", "wait 0.1");
        Assert.NotNull(Find("UI/Lobby"));
        Assert.False(Character.gameObject.activeSelf);
    }

    [Fact]
    public void ExitTileSavesShowsSuccessOpensTheDoorAndStartsTheNextStage()
    {
        StartStageOne();
        // Two steps up reach stage one's exit, and CurrentStage is saved as 2 at once.
        Do("tap MoveUp", "wait 0.5", "tap MoveUp", "wait 0.5");
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentStage", 0));
        Assert.NotNull(Find("UI/Success"));
        Assert.Null(Find("MoveController"));

        Host.Run(1.4f);
        Assert.True(Find("Door").transform.localScale.y < 1);
        Assert.NotNull(Find("StageClearLight"));

        Host.Run(1);
        Assert.Contains("Firebase SuccessStage_1", Output.ToString());
        Assert.Contains("Firebase StartStage_2", Output.ToString());
        AssertAt(new Vector3(1, 0, 0), Character.transform.position);
        Assert.Equal(CharacterController.CharacterState.stand, Character.GetCurrentState);
        Assert.NotNull(Find("MoveController/MoveUp"));
        Assert.Null(Find("UI/Success"));
    }

    [Fact]
    public void ClearingTheLastStageOfAChapterTurnsTheLobbyToTheNextChapter()
    {
        StartLobby(9);
        // Stage 9 ends chapter 1, so clearing it returns to the lobby, turned 90 degrees to
        // chapter 2, instead of chaining to stage 10.
        Do("click Play", "wait 1.2", "tap MoveUp", "wait 0.5", "tap MoveUp", "wait 3");

        Assert.NotNull(Find("UI/Lobby"));
        Assert.False(Character.gameObject.activeSelf);
        Host.Run(1);
        Assert.Equal(90, BoxTurn, 1);
        Assert.Equal("StageCurrent", MaterialOf("Chapter2/1"));
        Assert.Equal("StageAvailable", MaterialOf("Chapter1/9"));

        Do("tap Chapter2/1", "wait 1.2");
        AssertAt(new Vector3(0, 0, 0), Character.transform.position);
    }

    [Fact]
    public void ClearingTheEndOfTheStageListShowsAllClear()
    {
        // Clearing 35 still chains to 36; only clearing 36 shows AllClear.
        StartLobby(35);
        Do("click Play", "wait 1.2", "tap MoveUp", "wait 0.5", "tap MoveUp", "wait 3");
        Assert.Null(Find("UI/AllClear"));
        Assert.Contains("Firebase StartStage_36", Output.ToString());

        Host.Reset();
        StartLobby(36);
        Do("click Play", "wait 1.2", "tap MoveUp", "wait 0.5", "tap MoveUp", "wait 3");
        Assert.Contains("Firebase SuccessStage_36", Output.ToString());
        Assert.NotNull(Find("UI/AllClear"));
        Assert.NotNull(Find("UI/Lobby"));
        Do("click AllClear/Close");
        Assert.Null(Find("UI/AllClear"));
    }

    [Fact]
    public void PlayCameraFollowsInsideItsBoundaryAndAFallShakesIt()
    {
        StartStageOne();
        var camera = Camera.main.transform;
        // The camera starts at (0, 6, -10) with the character at the origin, then follows its
        // one-unit step in z.
        AssertAt(new Vector3(0, 6, -10), camera.position);
        Do("tap MoveUp", "wait 2");
        var rest = camera.position;
        AssertAt(new Vector3(0, 6, -9), rest);
        // Pressing MoveRight steps off the grid. Two frames in, the fall's shake has moved the
        // camera, and four frames later it has settled back.
        Host.Press(Camera.main.WorldToScreenPoint(Find("MoveRight").transform.position));
        Host.Step(2);
        Assert.True(Vector3.Distance(rest, camera.position) > 0.001f);
        Host.Step(4);
        AssertAt(rest, camera.position);
    }
}

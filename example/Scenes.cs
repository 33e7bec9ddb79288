/*
 * Fills the host's build list with two builders that create each object of a scene in code and
 * fill the game's serialized fields by name, as a scene file would. BuildLoader lays out the
 * banner screen and its managers. BuildGame lays out the camera with its touch arrows, the
 * character and its clips, the lobby box with 36 doors, the stages that BuildStage makes from
 * StageMaps, the managers, and the UI panels with their buttons. Animation event names in the
 * clips are sent as messages to the scripts on the clip's object.
 */
using System;
using System.Linq;
using System.Reflection;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Unity's part: the two scenes built in code, as the scene files would hold them, and put into the
/// build list as entries 0 (the startup loader) and 1 (the lobby and the stages).
/// </summary>
public static class Scenes
{
    /// <summary>The banner list's address; null keeps the one in BannerManager.</summary>
    public static string BannerUrl;

    /// <summary>Stage layouts, top row farthest: S start, . walk, E exit, space no tile; one for each of the 36 doors.</summary>
    static readonly string[] StageMaps = new[]
    {
        "E|.|S", "E.|.S", "..E|S..", "E|.|S", ".E|..|S.", "E|.|S", "E..|..S", "E|.|S", "E|.|S", "E|.|S", "E|.|S",
    }.Concat(Enumerable.Repeat("E|.|S", 25)).ToArray();

    /// <summary>
    /// Clearing first keeps a second call from adding the builders again. The order of the two Add
    /// calls is what makes the loader entry 0 and the game entry 1.
    /// </summary>
    public static void Register()
    {
        Host.Scenes.Clear();
        Host.Scenes.Add(BuildLoader);
        Host.Scenes.Add(BuildGame);
        Host.Prices[UnityInApp.InAppPurchase.kProductID_ReviveCard01] = 1.99m;
    }

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>Sets a serialized field, as a scene file does.</summary>
    static void Set(object target, string field, object value)
    {
        var type = target.GetType();
        FieldInfo info = null;
        // This walks up the base types because GetField does not return a private field declared
        // in a base class. A name that no class in the chain declares runs the type to null and
        // throws.
        for (; info == null; type = type.BaseType)
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        info.SetValue(target, value);
    }

    static AnimationClip Clip(float length, params (string function, float time)[] events)
    {
        var clip = new AnimationClip { length = length };
        // Each (function, time) pair becomes an event. For example, Clip(0.4f, ("OnAnimStepOut",
        // 0.1f), ("OnAnimStepIn", 0.3f)) sends OnAnimStepOut at 0.1 s and OnAnimStepIn at 0.3 s
        // into the clip.
        foreach (var (function, time) in events) clip.AddEvent(new AnimationEvent { functionName = function, time = time });
        return clip;
    }

    static Animation Animate(GameObject go, string name, AnimationClip clip)
    {
        // This reuses the object's Animation if it has one, so each clip given to one object
        // becomes another named state of a single component.
        var animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        animation.AddClip(clip, name);
        return animation;
    }

    static BoxCollider Box(GameObject go, string layer, Vector3 size)
    {
        go.layer = LayerMask.NameToLayer(layer);
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    static void Button(GameObject panel, string name, Action onClick)
    {
        Make(name, panel.transform, typeof(Button)).GetComponent<Button>().onClick.AddListener(() => onClick());
    }

    static void BuildLoader()
    {
        var banner = Make("BannerManager");
        var bannerManager = banner.AddComponent<BannerManager>();
        foreach (var name in new[] { "logo", "logoGame", "LoadingBar", "bannerImageFull", "bannerImageBottom", "bannerVideoFull", "bannerVideoBottom", "bannerVideoCustom", "ButtonClose" })
        {
            var part = Make(name, banner.transform);
            // Parts whose names start with banner, and ButtonClose, start inactive, while logo,
            // logoGame and LoadingBar start shown.
            part.SetActive(!name.StartsWith("banner") && name != "ButtonClose");
            // The full-screen and custom banners and ButtonClose can be clicked; the bottom
            // banners and the logos cannot.
            if (name.Contains("Full") || name.Contains("Custom") || name == "ButtonClose") part.AddComponent<Button>();
            // Each part's name is also the BannerManager field it fills. bannerImageFull gets its
            // Image component, while bannerVideoFull gets the GameObject itself.
            Set(bannerManager, name, name.StartsWith("bannerImage") ? part.AddComponent<Image>() : (object)part);
        }
        Set(bannerManager, "AdsVideo", Make("AdsVideo", null, typeof(VideoPlayer)));
        if (BannerUrl != null) Set(bannerManager, "url_AND", BannerUrl);
        Set(Make("InitLoading").AddComponent<InitLoading>(), "bannerManager", bannerManager);
        Make("GoogleAdmob", null, typeof(GoogleAdmob));
        Make("FireBaseMessage", null, typeof(FireBaseMessage));
    }

    static void BuildGame()
    {
        var camera = Make("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 6, -10);
        camera.transform.eulerAngles = new Vector3(30, 0, 0);
        // The controller is parented to the camera, so the four arrows move with it. Each arrow
        // sits 4 units ahead of the camera, and its tag equals its name.
        var moveController = Make("MoveController", camera.transform);
        foreach (var (name, x, y) in new[] { ("MoveUp", 0f, -0.6f), ("MoveDown", 0f, -2f), ("MoveLeft", -0.8f, -1.3f), ("MoveRight", 0.8f, -1.3f) })
        {
            var arrow = Make(name, moveController.transform);
            arrow.tag = name;
            arrow.transform.localPosition = new Vector3(x, y, 4);
            Box(arrow, "Controller", new Vector3(0.6f, 0.6f, 0.1f));
        }

        var character = Make("Character", null, typeof(CharacterController));
        Animate(character, "Male_Idle_01", Clip(1));
        Animate(character, "Male_SetStart_01", Clip(0.5f));
        // The events at 0.1 s and 0.3 s of the 0.4 s step are sent to each script on the
        // character.
        Animate(character, "Male_Move_01", Clip(0.4f, ("OnAnimStepOut", 0.1f), ("OnAnimStepIn", 0.3f)));
        Animate(character, "Male_Move_Fall_01", Clip(0.6f));
        Animate(character, "Male_Exit_01", Clip(0.8f, ("ShowClearEffect", 0.5f)));

        var playCamera = camera.AddComponent<PlayCameraController>();
        Set(playCamera, "Target", character);
        Set(playCamera, "boundary", new Vector4(-2, 4, -10, -6));
        Set(playCamera, "DistanceZ", -10f);
        Set(playCamera, "SmoothTime", 0.2f);

        var lobby = Make("StageLobby");
        Animate(lobby, "LobbyIntro", Clip(0.5f, ("ShowStartStage", 0.5f)));
        var lobbyStart = Clip(0.5f);
        // This slides the lobby straight down from local y 0 to -30 over 0.5 s, so at 0.25 s it is
        // at -15.
        lobbyStart.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, 0, 0.5f, -30));
        Animate(lobby, "LobbyStart_01", lobbyStart);
        var stageBox = Make("StageBox", lobby.transform);
        stageBox.transform.localPosition = new Vector3(0, 1.5f, 0);
        Box(stageBox, "StageBox", new Vector3(4, 4, 4));
        var lobbyStageBox = stageBox.AddComponent<LobbyStageBox>();
        lobbyStageBox.StageAvailable = new Material("StageAvailable");
        lobbyStageBox.StageCurrent = new Material("StageCurrent");
        Set(lobby.AddComponent<LobbyStageMain>(), "LobbyStageBox", lobbyStageBox);
        for (int chapter = 0; chapter < 4; chapter++)
        {
            // Chapter n faces the camera when the box has turned to (n - 1) * 90 degrees.
            var face = Make("Chapter" + (chapter + 1), stageBox.transform);
            face.transform.eulerAngles = new Vector3(0, -90 * chapter, 0);
            for (int i = 0; i < 9; i++)
            {
                var door = Make((i + 1).ToString(), face.transform, typeof(LobbyStage), typeof(MeshRenderer));
                // The doors form a 3 by 3 grid 1.2 apart: door 1 (i 0) is at (-1.2, 1.2), door 5
                // at (0, 0) and door 9 at (1.2, -1.2). A z of -2.1 puts each door just in front of
                // the 4-unit box's face at -2.
                door.transform.localPosition = new Vector3((i % 3 - 1) * 1.2f, (1 - i / 3) * 1.2f, -2.1f);
                Box(door, "StageDoor", new Vector3(0.9f, 0.9f, 0.1f));
                var appear = Clip(0.3f);
                foreach (var axis in "xyz") appear.SetCurve("", typeof(Transform), "localScale." + axis, AnimationCurve.Linear(0, 0, 0.3f, 1));
                Animate(door, "Stage_Apear_01", appear);
            }
        }

        var clearLight = Make("StageClearLight", null, typeof(EffectStageClear));
        var clear = Clip(0.6f, ("ShowNextStage", 0.2f), ("OnAnimEnd", 0.6f));
        // As the default clip, it plays automatically each time the light is activated. The light
        // starts inactive, so the clip does not play while the scene loads.
        Animate(clearLight, "StageClear", clear).clip = clear;
        clearLight.SetActive(false);

        var gameManager = Make("GameManager").AddComponent<GameManager>();
        Set(gameManager, "lobby", lobby);
        Set(gameManager, "lobbyStage", stageBox);
        Set(gameManager, "moveController", moveController);
        Set(gameManager, "stageClearLight", clearLight);

        var stageManager = Make("StageManager").AddComponent<StageManager>();
        stageManager.StartTile = new Material("StartTile");
        stageManager.ExitTile = new Material("ExitTile");
        stageManager.WalkTile = new Material("WalkTile");
        stageManager.DieTile = new Material("DieTile");
        // StageMaps holds 11 written maps plus 25 copies of E|.|S, 36 in all. Select's index
        // overload names map i Stage(i + 1).
        stageManager.StageList = StageMaps.Select(BuildStage).ToArray();

        var config = Make("GameConfigManager").AddComponent<GameConfigManager>();
        Set(config, "freeItemAmount", 1);
        Set(config, "buyItemAmount", 1);
        Set(config, "buyPrice", 0.99f);

        var ui = Make("UI");
        var uiManager = ui.AddComponent<UIManager>();
        var panels = new[] { "Lobby", "Play", "Success", "AllClear", "Die" }.Select(name => Make(name, ui.transform)).ToArray();
        // Zip pairs the field names with the panels in order, so both arrays must list the same
        // five panels in the same order: panels[0] is Lobby and panels[4] is Die.
        foreach (var (field, panel) in new[] { "lobby", "play", "success", "allClear", "die" }.Zip(panels)) Set(uiManager, field, panel);
        var characterController = character.GetComponent<CharacterController>();
        Button(panels[0], "Play", gameManager.StartMyLastStage);
        Set(uiManager, "priceText", Make("Price", panels[0].transform, typeof(Text)).GetComponent<Text>());
        Button(panels[1], "Lobby", gameManager.ExitToLobby);
        Button(panels[3], "Close", () => panels[3].SetActive(false));
        Button(panels[4], "Revive", uiManager.Revive);
        Button(panels[4], "Retry", () =>
        {
            // Retry respawns the character and then calls SetPlay, which shows the play panel
            // alone and so hides Die.
            characterController.Respawn();
            uiManager.SetPlay();
        });
        Button(panels[4], "Lobby", gameManager.ExitToLobby);

        // Scene dressing.
        var overlay = Make("OverlayCamera", null, typeof(Camera), typeof(CameraOverlay));
        overlay.transform.position = new Vector3(30, 0, 0);
        Make("Quad", overlay.transform).transform.localPosition = new Vector3(0, 0, 5);
        var cube = Make("Cube", null, typeof(CubeMover));
        cube.transform.position = new Vector3(-8, 0, 6);
        cube.GetComponent<CubeMover>().xSpeed = 1;
        cube.GetComponent<CubeMover>().maxMovement = 2;
        var props = Make("Props", null, typeof(RandomColor));
        for (int i = 0; i < 3; i++) Make("Prop" + i, props.transform, typeof(MeshRenderer));
        Make("Figure", null, typeof(Animator), typeof(RandomAnimationPicker));
    }

    static Stage BuildStage(string map, int index)
    {
        // The stage is made inactive while the scene is still building, so the loader's enable
        // pass skips it. Its scripts get no Awake until it is activated.
        var go = Make("Stage" + (index + 1), null, typeof(Stage));
        go.SetActive(false);
        var stage = go.GetComponent<Stage>();
        Animate(go, "StageStart", Clip(0.5f, ("OnAnimStartEnd", 0.5f)));
        var rows = map.Split('|');
        for (int row = 0; row < rows.Length; row++)
        {
            for (int x = 0; x < rows[row].Length; x++)
            {
                char kind = rows[row][x];
                if (kind == ' ') continue;
                // Rows are written farthest first, so the first row gets the highest z. In "E|.|S"
                // the E is at z 2 and the S at z 0.
                int z = rows.Length - 1 - row;
                var tile = Make("Tile" + x + "_" + z, go.transform, typeof(MeshRenderer), typeof(TileProperty));
                tile.transform.localPosition = new Vector3(x, 0, z);
                var property = tile.GetComponent<TileProperty>();
                // Any character other than S, . or E makes a tile with all three flags false.
                property.StartTile = kind == 'S';
                property.WalkTile = kind == '.';
                property.ExitTile = kind == 'E';
                if (!property.ExitTile) continue;
                // The door stands 0.6 past the exit tile in z. A map with more than one E keeps
                // only the last door in stage.door.
                stage.door = Make("Door", go.transform);
                stage.door.transform.localPosition = new Vector3(x, 0, z + 0.6f);
                var open = Clip(0.5f);
                open.SetCurve("", typeof(Transform), "localScale.y", AnimationCurve.Linear(0, 1, 0.5f, 0));
                Animate(stage.door, "Door_Exit_01", open);
                stage.doorCenter = Make("DoorCenter", stage.door.transform);
                stage.doorCenter.transform.localPosition = new Vector3(0, 0, 0.2f);
            }
        }
        return stage;
    }
}

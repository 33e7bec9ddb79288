/*
 * Runs the game's top-level flow between the lobby and stage play. Start brings up the data, ad,
 * animation and purchase services in order and then opens the lobby. Each frame, Update routes
 * touch input by state: in the lobby it turns the stage box and picks stage doors, and in play it
 * turns controller taps into character moves. As a stage ends, StageSuccess, NextStage,
 * EffectClearDisabled and ReadyNextPlay lead to the next stage, back to the lobby, or into a
 * chapter transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviourSingleton<GameManager> 
{
    [SerializeField]
    GameObject lobby;
    [SerializeField]
    GameObject lobbyStage;
    [SerializeField]
    GameObject moveController;

    [SerializeField]
    GameObject stageClearLight;

    enum GameState
    {
        lobby,
        play,
        lobbywait,
    }

    /// <summary>
    /// In lobbywait neither input handler runs until ReadyNextPlay switches back to lobby.
    /// </summary>
    GameState currentState;

    int currentStageNo = 1;

    float touchStartTime;
    Vector3 touchStartPos;
    Vector3 mousePos;
    bool touchDown = false;

    GameObject currentSelectStageBox = null;

    GameObject currentSelectStage = null;

    /// <summary>
    /// Set by NextStage when a chapter boundary is crossed, and read when the clear effect ends.
    /// </summary>
    bool nextChapter = false;

    // Use this for initialization
    void Start() 
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Save data is loaded before anything reads progress. AdManager.Init fills the provider
        // lists, and InitAnimtion must come before any CharacterController.Init.
        Immortal<UserDataManager>.instance.Load();
        Immortal<UserDataManager>.instance.Init();

        MonoBehaviourSingleton<UnityAds>.instance.InitAds();

        MonoBehaviourSingleton<AdManager>.instance.Init();
        MonoBehaviourSingleton<CharacterController>.instance.InitAnimtion();

        MonoBehaviourSingleton<CharacterController>.instance.gameObject.SetActive(false);

        currentState = GameState.lobby;

        lobby.SetActive(true);
        lobbyStage.SetActive(true);

        stageClearLight.SetActive(false);
        moveController.SetActive(false);

        lobbyStage.GetComponent<LobbyStageBox>().Init();

        

        // The revive card's store price replaces the configured price only if its text parses as a
        // float. On null or unparsable text, the configured price stays.
        MonoBehaviourSingleton<UnityInApp.InAppPurchase>.instance.Init((result) => 
        {
            var priceText = MonoBehaviourSingleton<UnityInApp.InAppPurchase>.instance.GetPriceInfo(UnityInApp.InAppPurchase.kProductID_ReviveCard01);
            float productPrice;
            if (priceText != null)
            {
                if (float.TryParse(priceText, out productPrice))
                {
                    MonoBehaviourSingleton<GameConfigManager>.instance.SetBuyPrice(productPrice);

                    MonoBehaviourSingleton<UIManager>.instance.SetItemPriceInfo();
                }
            }

        });

        if (MonoBehaviourSingleton<BannerManager>.IsInstance())
        {
            MonoBehaviourSingleton<BannerManager>.instance.ShowLogo(false);
            MonoBehaviourSingleton<BannerManager>.instance.ShowLoadingBar(false);
        }

        lobby.GetComponent<Animation>().Play("LobbyIntro");

        MonoBehaviourSingleton<UIManager>.instance.SetLobby();
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (currentState == GameState.lobby)
        {
            UpdateLobbySelect();
            return;
        }
        else if (currentState == GameState.play)
        {
            UpdateGamePlay();
            return;
        }
        
    }

    public void StageSuccess()
    {
        MonoBehaviourSingleton<UIManager>.instance.SetSuccess();

        moveController.SetActive(false);

        // Saved progress only moves forward: replaying stage 3 while 7 is saved leaves 7.
        if (currentStageNo + 1 > Immortal<UserDataManager>.instance.GetCurrentStage())
        {
            Immortal<UserDataManager>.instance.SetCurrentStage(currentStageNo + 1);
        }

        // Any analytics exception is swallowed, so a logging failure cannot stop the success flow.
        try
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("SuccessStage_" + currentStageNo.ToString());
        }
        catch (System.Exception)
        { 
        
        }
    }

    public void CheckAllClear()
    {
        if (Immortal<UserDataManager>.instance.GetCurrentStage() > MonoBehaviourSingleton<StageManager>.instance.GetTotalStageCount())
            MonoBehaviourSingleton<UIManager>.instance.SetAllClear();
    }

    /// <summary>
    /// Tears down the stage, character, controller and camera target before showing the lobby and
    /// the next-chapter view.
    /// </summary>
    public void ExitToLobby()
    {
        MonoBehaviourSingleton<StageManager>.instance.ClearStage();
        MonoBehaviourSingleton<CharacterController>.instance.gameObject.SetActive(false);
        moveController.SetActive(false);
        MonoBehaviourSingleton<PlayCameraController>.instance.SetTargetEnable(false);
        MonoBehaviourSingleton<PlayCameraController>.instance.ResetPosition();

        lobby.transform.position = Vector3.zero;
        lobby.SetActive(true);
        lobbyStage.SetActive(true);

        currentState = GameState.lobby;

        lobbyStage.GetComponent<LobbyStageBox>().ShowNextChapter();

        MonoBehaviourSingleton<UIManager>.instance.SetLobby();
    }

    /// <summary>
    /// Beyond the last stage, this returns to the lobby and shows the all-clear screen. Every ninth
    /// stage ends a chapter: finishing 9 gives 10, and (10-1)%9 == 0 sends the player to the lobby
    /// with nextChapter set. Finishing 5 gives 6, and stage 6 starts directly.
    /// </summary>
    public void NextStage()
    {
        currentStageNo++;
        if (currentStageNo > MonoBehaviourSingleton<StageManager>.instance.GetTotalStageCount())
        {
            MonoBehaviourSingleton<StageManager>.instance.ClearStage();
            MonoBehaviourSingleton<CharacterController>.instance.gameObject.SetActive(false);
            MonoBehaviourSingleton<PlayCameraController>.instance.ResetPosition();

            lobby.transform.position = Vector3.zero;
            lobby.SetActive(true);
            lobbyStage.SetActive(true);
            lobbyStage.GetComponent<LobbyStageBox>().ClearPrevStage();

            MonoBehaviourSingleton<UIManager>.instance.SetLobby();
            MonoBehaviourSingleton<UIManager>.instance.SetAllClear();
        }
        else if ((currentStageNo - 1) % 9 == 0)
        {
            MonoBehaviourSingleton<StageManager>.instance.ClearStage();
            MonoBehaviourSingleton<CharacterController>.instance.gameObject.SetActive(false);
            MonoBehaviourSingleton<PlayCameraController>.instance.ResetPosition();

            lobby.transform.position = Vector3.zero;
            lobby.SetActive(true);
            lobbyStage.SetActive(true);



            MonoBehaviourSingleton<UIManager>.instance.SetLobby();

            nextChapter = true;
        }
        else
        {
            nextChapter = false;
            MonoBehaviourSingleton<StageManager>.instance.StartStage(currentStageNo, false);
        }
    }

    public void ShowClearEffect(Vector3 pos)
    {
        // Projects the door to screen space and back into a camera ray. The light is placed 5
        // units from the ray origin along the line of sight to the door.
        var ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(pos));

        stageClearLight.transform.position = ray.origin + ray.direction.normalized * 5;
        stageClearLight.SetActive(true);
    }

    /// <summary>
    /// The lobby wait state begins only after a chapter end. ReadyNextPlay later restores lobby
    /// input.
    /// </summary>
    public void EffectClearDisabled()
    {
        if (nextChapter)
        {
            currentState = GameState.lobbywait;
            lobbyStage.GetComponent<LobbyStageBox>().ShowNextChapter();
        }
    }

    public void ReadyNextPlay()
    {
        currentState = GameState.lobby;

    }

    void UpdateLobbySelect()
    {
        if (Input.GetMouseButtonDown(0))
        {
            touchDown = true;
            mousePos = Input.mousePosition;
            touchStartPos = mousePos;
            touchStartTime = Time.realtimeSinceStartup;

            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            // Any hit on either layer selects the lobby stage box for dragging. Only a door hit
            // also records the pressed stage.
            LayerMask _mask = (1 << LayerMask.NameToLayer("StageBox")) + (1 << LayerMask.NameToLayer("StageDoor"));
            if (Physics.Raycast(ray, out hitInfo, 1000, _mask))
            {
                currentSelectStageBox = lobbyStage;

                if (hitInfo.collider.gameObject.layer != LayerMask.NameToLayer("StageBox")
                    && hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("StageDoor"))
                {
                    currentSelectStage = hitInfo.collider.gameObject;
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            touchDown = false;

            var dist = Input.mousePosition - touchStartPos;
            var delta = Time.realtimeSinceStartup - touchStartTime;

            // Flick speed is the release distance as a fraction of screen width, set to zero if
            // the press lasted over 0.3 s. Example: a 540 pixel swipe on a 1080 pixel screen in
            // 0.2 s gives 0.5, so Stop receives 150.
            var dir = dist.x / Screen.width;
            if (delta > 0.3f)
                dir = 0;

            if (currentSelectStageBox != null)
            {
                currentSelectStageBox.GetComponent<LobbyStageBox>().Stop(dir * 300f);
            }
            currentSelectStageBox = null;

            // A tap starts a stage only if it lasted under 0.2 s and the release ray hits the same
            // door that was pressed.
            if (delta < 0.2 && currentSelectStage != null)
            {
                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hitInfo;
                LayerMask _mask = 1 << LayerMask.NameToLayer("StageDoor");
                if (Physics.Raycast(ray, out hitInfo, 1000, _mask))
                {
                   
                    if (hitInfo.collider.gameObject == currentSelectStage)
                    {
                        StartStage(currentSelectStage.GetComponent<LobbyStage>().GetStageNo);
                    }
                }
            }
            currentSelectStage = null;
        }

        if (touchDown)
        {
            // While the press is held, the box turns by the horizontal movement since the last
            // frame. For example, 10.8 pixels on a 1080 pixel width gives Rotate(1).
            var delta = Input.mousePosition - mousePos;
            delta.z = 0;
            var dir = delta.x / Screen.width;
            if (currentSelectStageBox != null)
            {
                currentSelectStageBox.GetComponent<LobbyStageBox>().Rotate(dir * 100f);
            }
            mousePos = Input.mousePosition;
        }
    }

    void UpdateGamePlay()
    {
        // A move fires once per press on a Controller-layer collider, chosen by that collider's
        // tag. Holding the press does not repeat the move.
        if (Input.GetMouseButtonDown(0))
        {
            touchDown = true;
            mousePos = Input.mousePosition;
            touchStartPos = mousePos;
            touchStartTime = Time.realtimeSinceStartup;

            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            LayerMask _mask = 1 << LayerMask.NameToLayer("Controller");
            if (Physics.Raycast(ray, out hitInfo, 1000, _mask))
            {
                if (hitInfo.collider.gameObject.tag == "MoveDown")
                {
                    MonoBehaviourSingleton<CharacterController>.instance.MoveDown();
                }
                else if (hitInfo.collider.gameObject.tag == "MoveUp")
                {
                    MonoBehaviourSingleton<CharacterController>.instance.MoveUp();
                }
                else if (hitInfo.collider.gameObject.tag == "MoveLeft")
                {
                    MonoBehaviourSingleton<CharacterController>.instance.MoveLeft();
                }
                else if (hitInfo.collider.gameObject.tag == "MoveRight")
                {
                    MonoBehaviourSingleton<CharacterController>.instance.MoveRight();
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            touchDown = false;
        }
    }

    /// <summary>
    /// Once all stages are cleared, the saved stage exceeds the total, so nothing starts.
    /// </summary>
    public void StartMyLastStage()
    {
        if (Immortal<UserDataManager>.instance.GetCurrentStage() <= MonoBehaviourSingleton<StageManager>.instance.GetTotalStageCount())
            StartStage(Immortal<UserDataManager>.instance.GetCurrentStage());
    }

    /// <summary>
    /// currentStageNo is set here, so StageSuccess and NextStage count from the chosen stage.
    /// </summary>
    void StartStage(int stageNo)
    {
        lobby.GetComponent<Animation>().Play("LobbyStart_01");
        currentStageNo = stageNo;
        MonoBehaviourSingleton<StageManager>.instance.StartStage(stageNo, true);
        currentState = GameState.play;

        MonoBehaviourSingleton<UIManager>.instance.SetPlay();
    }

    public void ShowMoveController()
    {
        if (!moveController.activeSelf)
        {
            moveController.SetActive(true);
        }
    }


    IEnumerator ShowWait(float time, System.Action callback)
    {
        yield return new WaitForSeconds(time);

        callback();
    }
}

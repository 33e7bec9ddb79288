/*
 * Owns the stage currently in play. StartStage replaces it with a fresh copy of a StageList
 * prefab, loads its tile grid and resets it, then brings the character in one of two ways. Without
 * a fall, the character is activated and the move controller shown at once. With a fall, the stage
 * plays its start animation. InitCharacterPosition, reached through Stage.OnAnimStartEnd, then
 * raises a flag that Update turns into activating the character with Init(true).
 */
using UnityEngine;

public class StageManager : MonoBehaviourSingleton<StageManager>
{   
	public Material StartTile;
	public Material ExitTile;
	public Material WalkTile;
	public Material DieTile;

    Vector3 ResetPos;
    
    public Stage[] StageList;

    private Stage currentStage;
    private bool initCharacterFall;
    private bool characterShow = false;

    private void Awake()
    {
       
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Acts only while the character is inactive; if it is already active, the flag stays set.
        if(characterShow && MonoBehaviourSingleton<CharacterController>.instance.gameObject.activeSelf == false)
        {
            characterShow = false;
            MonoBehaviourSingleton<CharacterController>.instance.gameObject.SetActive(true);
            MonoBehaviourSingleton<CharacterController>.instance.Init(true);
        }
    }


    public Stage GetCurrentStage()
    {
        return currentStage;
    }

    public int GetTotalStageCount()
    {
        return StageList.Length;        
    }

    public void StartStage(int stageNo, bool characterFall = false)
    {
        if (currentStage != null)
        {
            Destroy(currentStage.gameObject);
            currentStage = null;
        }

        // stageNo is 1-based, so stage 1 copies StageList[0]. Passing 0 or a number above the list
        // length throws IndexOutOfRangeException.
        GameObject stage =  GameObject.Instantiate(this.StageList[stageNo - 1].gameObject);

        currentStage = stage.GetComponent<Stage>();

        // LoadData must come before Reset, because Reset walks the tiles that LoadData collected.
        currentStage.LoadData();

        stage.SetActive(true);

        currentStage.Reset();

        initCharacterFall = characterFall;
        // Cleared so a flag left over from the previous stage can't activate the character early.
        characterShow = false;

        if (characterFall)
        {
            stage.GetComponent<Animation>().Play("StageStart");
        }

        else
        {
            MonoBehaviourSingleton<CharacterController>.instance.gameObject.SetActive(true);
            MonoBehaviourSingleton<CharacterController>.instance.Init(false);
            GameManager.instance.ShowMoveController();
        }
        // Analytics failures are swallowed, so they never stop the stage from starting.
        try
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("StartStage_" + stageNo.ToString());
        }
        catch (System.Exception)
        {
            
        }
    }

    public void ClearStage()
    {
        if (currentStage != null)
        {
            Destroy(currentStage.gameObject);
            currentStage = null;
        }
    }

    public void InitCharacterPosition()
    {
        // Only a falling start defers the character; otherwise StartStage has already shown it and
        // the controller.
        if (initCharacterFall)
        {
            characterShow = true;
            GameManager.instance.ShowMoveController();
        }

    }
}

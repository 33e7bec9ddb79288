/*
 * Drives a rotating lobby box whose child markers stand for stages, nine to a block, with the
 * block index picking one of four 90 degree yaw angles. Init numbers and indexes the markers, then
 * snaps the box to the block holding the current stage. Rotate and Stop feed drag input; Update
 * lets the box coast, then eases it back toward that block's angle. ShowNextChapter reveals
 * cleared markers and starts the same ease with a flag set, so that when the turn ends Update
 * shows the current stage marker and calls GameManager.ReadyNextPlay.
 */
using System.Collections.Generic;
using UnityEngine;


public class LobbyStageBox : MonoBehaviour
{
    [SerializeField]
    private int StageBoxNo;
    public Material StageAvailable;    
    public Material StageCurrent;

    /// <summary>
    /// Keyed by computed stage number and filled by Init. Dictionary.Add throws on a repeated
    /// number, so Init can run only once per instance.
    /// </summary>
    Dictionary<int, LobbyStage> stageList = new Dictionary<int, LobbyStage>();

    /// <summary>
    /// Yaw added each frame while the box coasts after a drag; Update halves it every frame.
    /// </summary>
    private float velocityDelta  = 0;
    private bool rotateStop = false;
    private bool rotateContinue = false;
    private Vector3 targetRotate;
    private bool showNextChapter;
    /// <summary>
    /// Seconds spent easing. After 2 seconds the ease is forced to finish, even if the angle test
    /// never passes.
    /// </summary>
    private float rotateContinueTime;

    public void Init()
    {
        int curStage = Immortal<UserDataManager>.instance.GetCurrentStage();
        LobbyStage[] list = GetComponentsInChildren<LobbyStage>(true);
        foreach (var each in list)
        {
            if (each.gameObject.GetComponent<LobbyStage>() != null)
            {
                // The stage number comes from the parent's name after its first seven characters
                // and from the child's own name. For example, StageBoxNo 0, parent number 2 and
                // child 3 give 0 + 9 + 3 = 12. int.Parse throws if either part isn't numeric.
                int parentNo = int.Parse(each.transform.parent.name.Substring(7));
                int childNo = int.Parse(each.name);
                int stageNo = StageBoxNo + (parentNo - 1) * 9 + childNo;
                each.gameObject.GetComponent<LobbyStage>().SetStageNo(stageNo);
                each.gameObject.GetComponent<Renderer>().material = StageAvailable;
                stageList.Add(stageNo, each.gameObject.GetComponent<LobbyStage>());

                // Markers start hidden and only stages before the current one are shown here; the
                // current one is revealed later by ShowStartStage.
                each.gameObject.SetActive(false);

                if (stageNo < curStage)
                {
                    each.gameObject.SetActive(true);
                }
            }
        }
        //회전하기
        targetRotate = transform.eulerAngles;
        float targetYRot = 0f;

        // There are nine stages per block, so stage 10 gives ceil(10/9) = 2, which maps to 90
        // degrees. A block outside 1 to 4 leaves the yaw at 0.
        int currentBlock = Mathf.CeilToInt(Immortal<UserDataManager>.instance.GetCurrentStage() / 9f);


        if (currentBlock == 1)
        {
            targetYRot = 0;            
        }
        if (currentBlock == 2)
        {
            targetYRot = 90;
        }
        if (currentBlock == 3)
        {
            targetYRot = 180;
        }
        if (currentBlock == 4)
        {
            targetYRot = 270;
        }       

        targetRotate.y = targetYRot;
        // Init snaps the box at once; the other paths ease toward the target in Update.
        transform.eulerAngles = targetRotate;
    }

	// Use this for initialization
	void Start()
	{

	}

    // Update is called once per frame
    void Update()
    {
        if (rotateStop)
        {
            // Coasting: a Lerp factor of 0.5 halves the velocity each frame, for example 8, 4, 2,
            // and so on, until it reaches 0.01 or below.
            if (Mathf.Abs(velocityDelta) > 0.01f)
            {
                velocityDelta = Mathf.Lerp(velocityDelta, 0f, 0.5f);
                Vector3 vec = this.transform.eulerAngles;
                vec.y += velocityDelta;
                this.transform.eulerAngles = vec;
            }
            else
            {
                // Coasting is done, so aim at the current block's yaw and switch to easing.
                rotateStop = false;
                //회전하기
                targetRotate = transform.eulerAngles;
                float targetYRot = 0f;

                int currentBlock = Mathf.CeilToInt(Immortal<UserDataManager>.instance.GetCurrentStage() / 9f);
                if (currentBlock == 1)
                {
                    targetYRot = 0;
                }
                if (currentBlock == 2)
                {
                    targetYRot = 90;
                }
                if (currentBlock == 3)
                {
                    targetYRot = 180;
                }
                if (currentBlock == 4)
                {
                    targetYRot = 270;
                }

                // The gap is added to the current yaw rather than assigned, so the target is
                // measured from where coasting stopped; CommonFunc.GetDegreeAbs shapes that gap.
                float yRotate = CommonFunc.GetDegreeAbs(targetYRot - this.transform.eulerAngles.y);
                targetRotate.y += yRotate;
                rotateContinue = true;
                rotateContinueTime = 0;
            }
        }
        else if (rotateContinue)
        {
            rotateContinueTime += Time.deltaTime;

            // Each frame closes 20 percent of the remaining gap by lerping the raw Euler values.
            Vector3 newRot = Vector3.Lerp(this.transform.eulerAngles, targetRotate, 0.2f);
            this.transform.eulerAngles = newRot;

            // The ease ends when y mod 90 is above 89, just short of a multiple of 90, and the box
            // then snaps to the exact target.
            if (Mathf.Abs(90 - Mathf.Abs(transform.eulerAngles.y % 90)) < 1f)
            {
                rotateContinue = false;
                this.transform.eulerAngles = targetRotate;

                //first stage 로 이동
                if (showNextChapter)
                {
                    ShowStartStage();
                    showNextChapter = false;
                    GameManager.instance.ReadyNextPlay();
                }
            }

            // Fallback so the ease can't run forever when the angle test above is never met.
            if (rotateContinueTime > 2f)
            {
                rotateContinue = false;
                this.transform.eulerAngles = targetRotate;

                //first stage 로 이동
                if (showNextChapter)
                {
                    ShowStartStage();
                    showNextChapter = false;
                    GameManager.instance.ReadyNextPlay();
                }
            }
        }
    }

    /// <summary>
    /// Drag input turns the box directly and cancels any ease in progress, so a drag always
    /// overrides an automatic turn.
    /// </summary>
    public void Rotate(float rotate)
    {
        Vector3 vec = this.transform.eulerAngles;
        vec.y -= rotate;
        this.transform.eulerAngles = vec;
        rotateContinue = false;
    }

    /// <summary>
    /// move becomes the starting coast velocity that Update then decays.
    /// </summary>
    public void Stop(float move)
    {
        velocityDelta = move;
        rotateStop = true;
    }

    /// <summary>
    /// Reveals the current stage marker from zero scale with its appear animation and gives it the
    /// StageCurrent material. Does nothing if that stage number isn't in this box.
    /// </summary>
    public void ShowStartStage()
    {
        int curStage = Immortal<UserDataManager>.instance.GetCurrentStage();
        if (stageList.ContainsKey(curStage))
        {
            //Set active true
            stageList[curStage].gameObject.SetActive(true);
            stageList[curStage].gameObject.transform.localScale = Vector3.zero;
            stageList[curStage].gameObject.GetComponent<Animation>().Play("Stage_Apear_01");
            stageList[curStage].gameObject.GetComponent<Renderer>().material = StageCurrent;
        }
    }

    /// <summary>
    /// Resets the last cleared marker and shows every marker from StageBoxNo * 36 up to it. It then
    /// starts an eased turn whose end, in Update, runs ShowStartStage and
    /// GameManager.ReadyNextPlay.
    /// </summary>
    public void ShowNextChapter()
    {
        //저번 챕터의 마지막 스테이지
        int prevStage = Immortal<UserDataManager>.instance.GetCurrentStage() - 1;
        if (stageList.ContainsKey(prevStage))
        {
            stageList[prevStage].gameObject.GetComponent<Renderer>().material = StageAvailable;
        }
        //다음 챕터의 첫 스테이지
        for (int i = StageBoxNo * 36; i <= prevStage; i++)
        {
            if (stageList.ContainsKey(i))
            {
                stageList[i].gameObject.SetActive(true);
                stageList[i].GetComponent<Renderer>().material = StageAvailable;
            }
        }

        //회전하기
        targetRotate = transform.eulerAngles;
        float targetYRot = 0f;

        int currentBlock = Mathf.CeilToInt(Immortal<UserDataManager>.instance.GetCurrentStage() / 9f);

        if (currentBlock == 1)
        {
            targetYRot = 0;
        }
        if (currentBlock == 2)
        {
            targetYRot = 90;
        }
        if (currentBlock == 3)
        {
            targetYRot = 180;
        }
        if (currentBlock == 4)
        {
            targetYRot = 270;
        }

        float yRotate = CommonFunc.GetDegreeAbs(targetYRot - this.transform.eulerAngles.y);
        targetRotate.y += yRotate;
        rotateContinue = true;
        showNextChapter = true;
        rotateContinueTime = 0;
    }

    /// <summary>
    /// Turns the previous stage's marker back to the plain available material.
    /// </summary>
    public void ClearPrevStage()
    {
        int prevStage = Immortal<UserDataManager>.instance.GetCurrentStage() - 1;
        if (stageList.ContainsKey(prevStage))
        {
            stageList[prevStage].gameObject.GetComponent<Renderer>().material = StageAvailable;
        }
    }

}

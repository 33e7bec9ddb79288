using UnityEngine;

public class LobbyStage : MonoBehaviour
{

    private int stageNo;
    public int GetStageNo { get { return stageNo; } }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetStageNo(int no)
    {
        stageNo = no;
    }
}

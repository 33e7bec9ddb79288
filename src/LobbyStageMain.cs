using UnityEngine;

public class LobbyStageMain : MonoBehaviour
{
    [SerializeField]
    private LobbyStageBox LobbyStageBox;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void ShowStartStage()
    {
        LobbyStageBox.ShowStartStage();

        GameManager.instance.CheckAllClear();
    }
}

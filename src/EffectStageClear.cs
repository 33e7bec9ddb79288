using UnityEngine;

public class EffectStageClear : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowNextStage()
    {
        MonoBehaviourSingleton<GameManager>.instance.NextStage();
    }

    public void OnAnimEnd()
    {
        gameObject.SetActive(false);
        MonoBehaviourSingleton<GameManager>.instance.EffectClearDisabled();
    }
}

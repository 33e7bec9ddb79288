/*
 * Switches the five UI panels that the scene wires into its fields. SetLobby and SetPlay show one
 * panel and hide the other four. SetSuccess, SetAllClear and OnDie only switch their own panel on
 * over whatever is showing. The success panel turns itself off 1.5 s later through a coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviourSingleton<UIManager>
{
    [SerializeField]
    GameObject lobby;
    [SerializeField]
    GameObject play;
    [SerializeField]
    GameObject success;
    [SerializeField]
    GameObject allClear;
    [SerializeField]
    GameObject die;
    [SerializeField]
    Text priceText;

    // The next stage starts without a call here, so the success panel hides itself.
    float successShowTime = 1.5f;

    public void SetLobby()
    {
        ShowOnly(lobby);
    }

    public void SetPlay()
    {
        ShowOnly(play);
    }

    void ShowOnly(GameObject panel)
    {
        foreach (var each in new GameObject[] { lobby, play, success, allClear, die })
        {
            each.SetActive(each == panel);
        }
    }

    public void SetSuccess()
    {
        success.SetActive(true);
        StartCoroutine(HideSuccess());
    }

    IEnumerator HideSuccess()
    {
        yield return new WaitForSeconds(successShowTime);

        success.SetActive(false);
    }

    public void SetAllClear()
    {
        allClear.SetActive(true);
    }

    public void OnDie()
    {
        die.SetActive(true);
    }

    public void SetItemPriceInfo()
    {
        priceText.text = MonoBehaviourSingleton<GameConfigManager>.instance.GetBuyPrice.ToString();
    }

    // The die panel's Revive button: a rewarded video, then the character stands up again.
    public void Revive()
    {
        MonoBehaviourSingleton<AdManager>.instance.ShowRewardVideo(AdManager.AdsType.Revive, (result) =>
        {
            // Any result other than 1 leaves the die panel showing.
            if (result == 1)
            {
                SetPlay();
                MonoBehaviourSingleton<CharacterController>.instance.Revive();
            }
        });
    }
}

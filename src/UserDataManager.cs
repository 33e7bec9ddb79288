using UnityEngine;

/// <summary>
/// The player's progress, kept in PlayerPrefs.
/// </summary>
public class UserDataManager : Immortal<UserDataManager>
{
    const string kCurrentStage = "CurrentStage";

    int currentStage;

    public void Load()
    {
        currentStage = PlayerPrefs.GetInt(kCurrentStage, 0);
    }

    // A first run starts at stage 1.
    public void Init()
    {
        if (currentStage < 1)
        {
            currentStage = 1;
        }
    }

    public int GetCurrentStage()
    {
        return currentStage;
    }

    public void SetCurrentStage(int stageNo)
    {
        currentStage = stageNo;
        PlayerPrefs.SetInt(kCurrentStage, currentStage);
        PlayerPrefs.Save();
    }
}

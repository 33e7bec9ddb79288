/*
 * Returns Time.time as the game's time, with no scaling of its own.
 */
using UnityEngine;

public class TimeManager : MonoBehaviourSingleton<TimeManager>
{
    public float GetScaledGameTime()
    {
        return Time.time;
    }
}

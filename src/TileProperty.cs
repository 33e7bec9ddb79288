/*
 * Holds one tile's kind flags and repaints the tile from StageManager's materials. Awake copies
 * the start and walk flags as laid out. StepOut clears both flags and paints the die material, and
 * Reset restores them and picks the material by kind, testing start first. StepIn acts only on an
 * exit tile, telling the character singleton to exit.
 */
using UnityEngine;

/// <summary>
/// One tile of a stage. The kind is laid out in the stage; StepOut kills the tile until Reset.
/// </summary>
public class TileProperty : MonoBehaviour
{
    public bool StartTile;
    public bool WalkTile;
    public bool ExitTile;

    public int IndexX { get; private set; }
    public int IndexY { get; private set; }

    // Laid-out kind, kept for Reset.
    bool layoutStartTile;
    bool layoutWalkTile;

    void Awake()
    {
        layoutStartTile = StartTile;
        layoutWalkTile = WalkTile;
    }

    public void SetIndex(int x, int z)
    {
        IndexX = x;
        IndexY = z;
    }

    /// <summary>
    /// ExitTile is neither cleared by StepOut nor saved, so a stepped-off exit tile goes back to
    /// the exit material.
    /// </summary>
    public void Reset()
    {
        StartTile = layoutStartTile;
        WalkTile = layoutWalkTile;

        var stageManager = MonoBehaviourSingleton<StageManager>.instance;
        if (StartTile)
            GetComponent<Renderer>().material = stageManager.StartTile;
        else if (ExitTile)
            GetComponent<Renderer>().material = stageManager.ExitTile;
        else
            GetComponent<Renderer>().material = stageManager.WalkTile;
    }

    public void StepIn()
    {
        if (ExitTile)
        {
            MonoBehaviourSingleton<CharacterController>.instance.Exit();
        }
    }

    public void StepOut()
    {
        StartTile = false;
        WalkTile = false;
        GetComponent<Renderer>().material = MonoBehaviourSingleton<StageManager>.instance.DieTile;
    }
}

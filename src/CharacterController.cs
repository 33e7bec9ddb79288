/*
 * Moves the player figure tile by tile on the current stage and drives a state machine built on
 * its animation clips. A move request is accepted only in the stand state. The target tile is
 * checked, the figure turns, and a move or fall clip plays while the state becomes move, success
 * or fall. The OnAnimEnd event, which InitAnimtion adds to the clips, settles the state when a
 * clip ends. For this reason InitAnimtion must run once before Init and before any move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterController : MonoBehaviourSingleton<CharacterController> 
{
    public enum CharacterState
    {
        stand,
        move,
        fall,
        success,
        revive,
        exit,
    }

    /// <summary>
    /// Only OnAnimEnd brings the figure back to stand after a move or a revive. While any other
    /// state holds, move calls are ignored.
    /// </summary>
    CharacterState state;
    public CharacterState GetCurrentState
    {
        get { return state; }
    }

    Vector3 Pos;

    new Animation animation;

    /// <summary>
    /// prevTile is the tile just left, and currentTile is the tile the figure stands on or is
    /// heading to. CheckSuccess updates both only for a valid target.
    /// </summary>
    TileProperty prevTile;
    TileProperty currentTile;


    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// Adds an OnAnimEnd event at the end of each clip that lacks one. Clips that already carry one
    /// are left alone, so repeated calls add nothing.
    /// </summary>
    public void InitAnimtion()
    {
        animation = GetComponent<Animation>();
        foreach (AnimationState clipState in animation)
        {
            var clip = clipState.clip;
            bool _sameName = false;
            for (int i = 0; i < clip.events.Length; ++i)
            {
                if (clip.events[i].functionName == "OnAnimEnd")
                {
                    _sameName = true;
                }
            }

            if (!_sameName)
            {
                AnimationEvent _event = new AnimationEvent();
                _event.functionName = "OnAnimEnd";
                _event.time = clip.length;
                clip.AddEvent(_event);
            }
        }
    }

    /// <summary>
    /// The figure always faces yaw 0 on the start tile. The start clip plays when characterFall is
    /// true, and the idle clip plays otherwise.
    /// </summary>
    public void Init(bool characterFall)
    {
        currentTile = MonoBehaviourSingleton<StageManager>.instance.GetCurrentStage().GetStartTile();
        transform.eulerAngles = Vector3.zero;
        transform.position = currentTile.transform.position;
        if (characterFall)
        {
            animation.Play("Male_SetStart_01");
        }
        else
        {
            animation.Play("Male_Idle_01");
        }
        
        state = CharacterState.stand;

        MonoBehaviourSingleton<PlayCameraController>.instance.SetTargetEnable(true);
    }

    public void MoveUp()
    {
        if (state != CharacterState.stand)
            return;

        // Up is +1 on Y with yaw 0. Down, Left and Right use -1 Y, -1 X and +1 X, with yaw 180,
        // -90 and 90.
        var result = CheckSuccess(currentTile.IndexX, currentTile.IndexY + 1);
        if (result > 0)
        {
            StartCoroutine(RotateCharacter(0, 0.5f));
            animation.Play("Male_Move_01");

            if (result == 1)
            {
                state = CharacterState.move;
            }
            else if (result == 2)
            {
                state = CharacterState.success;
            }
        }
        else
        {
            StartCoroutine(RotateCharacter(0, 0.5f));
            // Speed and time are reset because Revive plays this clip backwards. Without the
            // reset, a later fall would run in reverse.
            AnimationState ani = animation["Male_Move_Fall_01"];
            ani.speed = 1f;
            ani.time = 0f;
            animation.Play("Male_Move_Fall_01");
            state = CharacterState.fall;
            // Die only shakes the camera. The game-over call comes later from OnAnimEnd, once the
            // fall clip ends.
            Die();
        }
    }

    public void MoveDown()
    {
        if (state != CharacterState.stand)
            return;

        var result = CheckSuccess(currentTile.IndexX, currentTile.IndexY-1);
        if (result > 0)
        {
            StartCoroutine(RotateCharacter(180, 0.5f));
            animation.Play("Male_Move_01");

            if (result == 1)
            {
                state = CharacterState.move;
            }
            else if (result == 2)
            {
                state = CharacterState.success;
            }
        }
        else
        {
            StartCoroutine(RotateCharacter(180, 0.5f));
            AnimationState ani = animation["Male_Move_Fall_01"];
            ani.speed = 1f;
            ani.time = 0f;
            animation.Play("Male_Move_Fall_01");
            state = CharacterState.fall;
            Die();
        }
    }

    public void MoveLeft()
    {
        if (state != CharacterState.stand)
            return;

        var result = CheckSuccess(currentTile.IndexX - 1, currentTile.IndexY);
        if (result > 0)
        {
            StartCoroutine(RotateCharacter(-90, 0.5f));
            animation.Play("Male_Move_01");

            if (result == 1)
            {
                state = CharacterState.move;
            }
            else if (result == 2)
            {
                state = CharacterState.success;
            }
        }
        else
        {
            StartCoroutine(RotateCharacter(-90, 0.5f));
            AnimationState ani = animation["Male_Move_Fall_01"];
            ani.speed = 1f;
            ani.time = 0f;
            animation.Play("Male_Move_Fall_01");
            state = CharacterState.fall;
            Die();
        }
    }

    public void MoveRight()
    {
        if (state != CharacterState.stand)
            return;

        var result = CheckSuccess(currentTile.IndexX + 1, currentTile.IndexY);
        if (result > 0)
        {
            StartCoroutine(RotateCharacter(90, 0.5f));
            animation.Play("Male_Move_01");

            if (result == 1)
            {
                state = CharacterState.move;
            }
            else if (result == 2)
            {
                state = CharacterState.success;
            }
        }
        else
        {
            StartCoroutine(RotateCharacter(90, 0.5f));
            AnimationState ani = animation["Male_Move_Fall_01"];
            ani.speed = 1f;
            ani.time = 0f;
            animation.Play("Male_Move_Fall_01");
            state = CharacterState.fall;
            Die();
        }
    }

    /// <summary>
    /// Returns 1 for a walk or start tile, 2 for the exit tile, and 0 for a missing tile or any
    /// other kind. Example: standing on (2,3) and moving up checks (2,4). If that is a walk tile,
    /// prevTile becomes (2,3), currentTile becomes (2,4), and 1 is returned. On 0 neither field
    /// changes.
    /// </summary>
    int CheckSuccess(int x, int y)
    {
        var tile = MonoBehaviourSingleton<StageManager>.instance.GetCurrentStage().GetTileInfo(x, y);
        if (tile != null)
        {
            if (tile.WalkTile || tile.StartTile)
            {
                prevTile = currentTile;
                currentTile = tile;
                return 1;
            }
            else if (tile.ExitTile)
            {
                prevTile = currentTile;
                currentTile = tile;
                return 2;
            }
        }
        return 0;
    }

    #region
    public void OnAnimStepIn()
    {
        currentTile.StepIn();
    }

    /// <summary>
    /// prevTile is null before the first move and after Respawn.
    /// </summary>
    public void OnAnimStepOut()
    {
        if (prevTile != null)
        {
            prevTile.StepOut();
        }
    }

    /// <summary>
    /// After a move, the figure snaps to the tile centre and can move again. After success it snaps
    /// but stays in success, so further moves are refused. A fall hands over to UIManager.OnDie,
    /// and a revive returns to stand. The stand and exit states do nothing here.
    /// </summary>
    public void OnAnimEnd()
    {
        if (state == CharacterState.move)
        {
            animation.Play("Male_Idle_01");
            transform.position = currentTile.transform.position;
            state = CharacterState.stand;
        }
        else if (state == CharacterState.success)
        {
            animation.Play("Male_Idle_01");
            transform.position = currentTile.transform.position;
        }
        else if(state == CharacterState.fall)
        {
            MonoBehaviourSingleton<UIManager>.instance.OnDie();
        }
        else if(state == CharacterState.revive)
        {
            state = CharacterState.stand;
        }
    }
    #endregion

    /// <summary>
    /// Turns toward the yaw rotate over waitTime seconds of TimeManager's scaled game time, and
    /// does nothing if the turn is under 1 degree. Example: a fullRotate of 90 over 0.5 s gives 180
    /// degrees per second, so a 0.1 s step adds 18 degrees. The last assignment snaps to the exact
    /// target, which removes any overshoot from the final step.
    /// </summary>
    IEnumerator RotateCharacter(float rotate, float waitTime)
    {
        float time = 0f;
        float checkTime = MonoBehaviourSingleton<TimeManager>.instance.GetScaledGameTime();
        var frontRotate = transform.eulerAngles;
        float fullRotate = CommonFunc.GetDegreeAbs(rotate - frontRotate.y);

        if (Mathf.Abs(fullRotate) < 1f)
            yield break;

        float rotateDelta = fullRotate / waitTime;

        do
        {
            yield return new WaitForSeconds(0.016666f);

            float diffTime = MonoBehaviourSingleton<TimeManager>.instance.GetScaledGameTime() - checkTime;

            checkTime = MonoBehaviourSingleton<TimeManager>.instance.GetScaledGameTime();

            time += diffTime;

            frontRotate.y += rotateDelta * diffTime;
            transform.eulerAngles = frontRotate;

        } while (time < waitTime);

        frontRotate.y = rotate;
        transform.eulerAngles = frontRotate;
    }


    #region FallAction

    public void Die()
    {
        MonoBehaviourSingleton<PlayCameraController>.instance.Shake();
    }

    /// <summary>
    /// Resets the stage and puts the figure back on the start tile. Clearing prevTile keeps a later
    /// step-out from touching a tile of the reset run.
    /// </summary>
    public void Respawn()
    {
        MonoBehaviourSingleton<StageManager>.instance.GetCurrentStage().Reset();
        currentTile = MonoBehaviourSingleton<StageManager>.instance.GetCurrentStage().GetStartTile();
        prevTile = null;
        transform.eulerAngles = Vector3.zero;
        transform.position = currentTile.transform.position;
        animation.Play("Male_SetStart_01");
        state = CharacterState.stand;
    }

    /// <summary>
    /// Plays the fall clip backwards from its last frame on currentTile. Because a failed
    /// CheckSuccess leaves currentTile unchanged, this is the tile the figure fell from. OnAnimEnd
    /// then returns the state to stand.
    /// </summary>
    public void Revive()
    {
        transform.position = currentTile.transform.position;
        AnimationState ani = animation["Male_Move_Fall_01"];
        ani.speed = -1f;
        ani.time = ani.length;
        animation.Play("Male_Move_Fall_01");
        state = CharacterState.revive;
    }
    #endregion

    /// <summary>
    /// Reports success at once. After one second the figure turns toward the door centre, plays the
    /// exit clip and opens the door. In the exit state, OnAnimEnd ignores the end of that clip.
    /// </summary>
    public void Exit()
    {
        MonoBehaviourSingleton<GameManager>.instance.StageSuccess();
        MonoBehaviourSingleton<PlayCameraController>.instance.SetTargetEnable(false);
        StartCoroutine(ShowWait(1, () => 
        {
            var dir = MonoBehaviourSingleton<StageManager>.instance.GetCurrentStage().doorCenter.transform.position - transform.position;
            state = CharacterState.exit;
            StartCoroutine(RotateCharacter(CommonFunc.GetDegree(dir), 0.5f));
            animation.Play("Male_Exit_01");
            MonoBehaviourSingleton<StageManager>.instance.GetCurrentStage().OpenDoor();
        }));    
    }

    public void ShowClearEffect()
    {
        // Uses the world origin when no stage is current.
        Vector3 doorPos = Vector3.zero;
        if (MonoBehaviourSingleton<StageManager>.instance.GetCurrentStage() != null)
        {
            doorPos = MonoBehaviourSingleton<StageManager>.instance.GetCurrentStage().doorCenter.transform.position;
        }

        MonoBehaviourSingleton<GameManager>.instance.ShowClearEffect(doorPos);
    }


    IEnumerator ShowWait(float time, System.Action callback)
    {
        yield return new WaitForSeconds(time);

        callback();
    }
}

/*
 * A coroutine wait that holds until a deadline, fixed at construction, passes. The deadline is
 * measured in real time when isReal is true and in scaled game time otherwise.
 */
using UnityEngine;

public class MazeWaitForSecond : CustomYieldInstruction
{
    private float waitTime;
    private bool isReal;
    public MazeWaitForSecond(bool isReal, float time)
    {
        this.isReal = isReal;
        if (isReal)
            waitTime = Time.realtimeSinceStartup + time;
        else
            waitTime = Time.time + time;
    }

    public override bool keepWaiting
    {
        get
        {
            return isReal ? Time.realtimeSinceStartup < waitTime : Time.time < waitTime;
        }
    }
}

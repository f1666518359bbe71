using UnityEngine;
using System.Collections.Generic;
using com.vector.NetworkData;

/// <summary>
/// Floating floor: shuttles moveStep cells toward moveArrow and back, resting at each end, and
/// keeps its widget's cell up to date so a role riding it follows along.
/// </summary>
public class MazeWoodFloor : MonoBehaviour
{
    // Directions the bot tries, in order, when stepping off (Up row+1, Right col+1, Down row-1, Left col-1).
    public List<MazeArrow> aiArrow = new List<MazeArrow>();
    public MazeArrow moveArrow = MazeArrow.Up;
    public int moveStep = 2;
    // Cells per second.
    public float mvSpeed = 1.0f;
    // Seconds spent docked at each end.
    public float restTime = 1.0f;

    private MazeGame game;
    private MazeWidget mw;
    private Vector3 originPos;
    private float progress;
    private float direct = 1;
    private float rest;

    void Start()
    {
        game = FindObjectOfType<MazeGame>();
        if (game != null)
            game.onInvokeUpdate += InvokeUpdate;
        mw = GetComponent<MazeWidget>();
        originPos = transform.position;
        rest = restTime;
    }

    void OnDestroy()
    {
        if (game != null)
        {
            game.onInvokeUpdate -= InvokeUpdate;
            game = null;
        }
    }

    public void Init(MazeWoodFloor source)
    {
        aiArrow = new List<MazeArrow>(source.aiArrow);
        moveArrow = source.moveArrow;
        moveStep = source.moveStep;
        mvSpeed = source.mvSpeed;
        restTime = source.restTime;
    }

    // Called every running frame.
    void InvokeUpdate()
    {
        if (moveStep <= 0)
            return;
        if (rest > 0)
        {
            rest -= Time.unscaledDeltaTime;
            return;
        }

        progress += direct * mvSpeed * Time.unscaledDeltaTime;
        if (progress >= moveStep || progress <= 0)
        {
            progress = Mathf.Clamp(progress, 0, moveStep);
            direct = -direct;
            rest = restTime;
        }

        Vector3 step = Vector3.zero;
        switch (moveArrow)
        {
            case MazeArrow.Up: step.z = MazeGame.SIZE; break;
            case MazeArrow.Right: step.x = MazeGame.SIZE; break;
            case MazeArrow.Down: step.z = -MazeGame.SIZE; break;
            case MazeArrow.Left: step.x = -MazeGame.SIZE; break;
        }
        transform.position = originPos + step * progress;
        game.mazeWay.UpdateMazeWidgetCell(mw);
    }
}

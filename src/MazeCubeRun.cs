/*
 * A rolling-cube maze obstacle using the same edge-pivot tipping as CubeMove, but driven by
 * MazeGame. It subscribes to onInvokeUpdate in Start and unsubscribes in OnDestroy. InvokeUpdate
 * starts rolling once the game is RUNNING and the widget's delayAnim has run out, and sets the
 * widget's isActive from the self role's visibility. Each tip tells mazeWay about the widget
 * twice: after the pivot shift and after the snap. Rolling uses unscaled time, and the cube waits
 * on its new cell while the game is not RUNNING.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MazeCubeRun : MonoBehaviour
{
    public delegate void AfterMove();

    public GameObject cubeGO;

    public List<MoveTarget> mtList = new List<MoveTarget>();

    private MazeGame game;

    private MazeWidget mw;

    public enum MoveArrow
    {
        Foward, Right, Back, Left
    }

    [System.Serializable]
    public class MoveTarget
    {
        public MoveArrow arrowType;

        public int totalStep = 10;

        public float mvSpeed = 90;
    }

    private bool isStarted;
    private int curStep = 0;

    private float cubeLength = 0;

    private Vector3 originPos;

    private int curIndex = 0;

    void Start()
    {
        game = FindObjectOfType<MazeGame>();
        game.onInvokeUpdate += InvokeUpdate;
        mw = GetComponent<MazeWidget>();
        originPos = transform.position;
        // The snapped height is fixed at 0.32, whatever height the object was placed at.
        originPos.y = 0.32f;
    }
    private void OnDestroy()
    {
        if (game != null)
        {
            game.onInvokeUpdate -= InvokeUpdate;
        }
    }
    //index 复用，需要用代码重设，不用Inspector,copy speed for just avoid to write mtList twice
    public void Init(MazeCubeRun origin)
    {
        // The list copy is new, but its MoveTarget objects are shared with the origin.
        mtList = new List<MoveTarget>(origin.mtList);
    }

    public void StartMove()
    {
        curStep = 0;
        if (cubeGO != null && mtList.Count > 0)
        {
            cubeLength = cubeGO.GetComponent<MeshFilter>().mesh.bounds.size.x;
            cubeGO.transform.eulerAngles = Vector3.zero;
            cubeGO.transform.localPosition = Vector3.zero;
            transform.eulerAngles = Vector3.zero;
            transform.position = originPos;
            StopCoroutine("NextStep");
            StartCoroutine("NextStep");
        }
    }


    public void InvokeUpdate()
    {
        // isStarted limits StartMove to the first update that meets the conditions.
        if (game != null && game.status == MazeGame.Status.RUNNING 
            && !isStarted && mw.delayAnim <= 0)
        {
            StartMove();
            isStarted = true;
        }

        if (game != null)
        {
            // Visibility is rechecked on every call from the self role's current point, so
            // selfRole must exist.
            if(mw.IsInVisible(game.selfRole.curPoint))
            {
                mw.isActive = true;
            }
            else
            {
                mw.isActive = false;
            }
        }
    }

    void UpdateMazeWidget()
    {
        game.mazeWay.UpdateMazeWidgetCell(mw);
    }

    IEnumerator NextStep()
    {
        curStep++;
        MoveTarget mt = mtList[curIndex];
        float spendDegree = 90;
        Vector3 offsetVec = Vector3.zero;
        // Cases 0..3 map Foward to +z, Right to +x, Back to -z and Left to -x.
        int arrowIndex = (int)mt.arrowType % 4;
        switch (arrowIndex)
        {
            case 0:
                offsetVec.z = cubeLength * 0.5f;
                break;
            case 1:
                offsetVec.x = cubeLength * 0.5f;
                break;
            case 2:
                offsetVec.z = -cubeLength * 0.5f;
                break;
            case 3:
                offsetVec.x = -cubeLength * 0.5f;
                break;
        }

        offsetVec.y = -cubeLength * 0.5f;
        originPos.x += offsetVec.x * 2;
        originPos.z += offsetVec.z * 2;
        Vector3 cubePos = cubeGO.transform.position;
        transform.position += offsetVec;
        cubeGO.transform.position = cubePos;

        // The maze is updated while the cube is mid-roll, so the widget's cell stays current
        // during the swing.
        UpdateMazeWidget();

        while (true)
        {
            // Unscaled time keeps the swing rate independent of Time.timeScale. Each step waits
            // realtime equal to the last frame's duration.
            float degree = mt.mvSpeed * Time.unscaledDeltaTime;
            offsetVec.y = 0;
            offsetVec = offsetVec.normalized;
            if (spendDegree > degree)
            {
                spendDegree -= degree;
                transform.rotation = Quaternion.AngleAxis(degree, Vector3.Cross(Vector3.up, offsetVec)) * transform.rotation;
                yield return new WaitForSecondsRealtime(Time.unscaledDeltaTime);
            }
            else
            {
                break;
            }
        }
        transform.rotation = Quaternion.AngleAxis(spendDegree, Vector3.Cross(Vector3.up, offsetVec)) * transform.rotation;
        //yeild return 0会等下一帧再继续而不是0s后，会停间隔一帧，导致这块坍塌时出现一帧空白
        cubeGO.transform.localPosition = Vector3.zero;
        transform.position = originPos;
        // The maze is updated again once the cube has snapped onto its new cell.
        UpdateMazeWidget();

        // The cube holds on its new cell until the game runs again, so the RUNNING check that
        // follows then holds.
        while (game.status != MazeGame.Status.RUNNING)
        {
            yield return new WaitForSecondsRealtime(Time.unscaledDeltaTime);
        }
        if (game.status == MazeGame.Status.RUNNING)
        {
            // A stone sound plays at the cube, with the parameter named after the current theme
            // index set to 1.
            FmodAudioPlayer fap = FmodAudioPlayer.CreateAudioPlayer("event:/Game/env/stone fx", gameObject, false, transform.position);
            fap.Create();
            fap.SetParameter(MazeGame.themeIndex.ToString(), 1);
        }
        // As in CubeMove, an entry runs totalStep + 1 tips before moving on.
        if (curStep > mt.totalStep)
        {
            cubeGO.transform.rotation = Quaternion.identity;
            curStep = 0;
            curIndex++;
            if (curIndex >= mtList.Count)
            {
                curIndex = 0;
            }
        }
        StartCoroutine("NextStep");
    }

}

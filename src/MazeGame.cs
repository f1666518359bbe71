/*
 * Runs one maze race as a Unity component, either alone or against a second role. Start reads two
 * tuning values, builds the maze and the roles, and then readies the game; StartGame begins the
 * race. While status is RUNNING, Update turns the buffered swipe into events through
 * AddSelfTarget, raycasts ahead to stop the role at walls, watches for a win and for lost
 * connections, and ticks the panels, roles and camera. Trigger and prop callbacks become MazeBlock
 * events that are added to selfRole and, outside single-player, also sent through pvpManage;
 * incoming PLAY_EVENT messages are replayed on p2Role. Delayed effects run as coroutines started
 * by string name, so each StopCoroutine and StartCoroutine pair must keep the same name.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using com.vector;
using com.vector.NetworkData;
using PVPSdk;
using Facebook.Unity;

public class MazeGame : MonoBehaviour
{
    /// <summary>
    /// Side length of one maze cell in world units. Update multiplies a row or column by it to
    /// place raycast origins, so column 3 gives x = 1.08 before the 0.06 offset.
    /// </summary>
    [HideInInspector]
    public const float SIZE = 0.36f;
    /// <summary>
    /// Static, so the value outlives this component. levelIndex selects LevelRes.levels in
    /// single-player and also forms the level string sent at Start.
    /// </summary>
    public static int themeIndex = 0;
    public static int levelIndex = 0;
    [HideInInspector]
    public static float mvSpeed = 3.2f;

    /// <summary>
    /// IDLE before the race and again once the finish panel opens, RUNNING while input and the race
    /// loop run, PAUSE while Time.timeScale is zero, and FINISH between GameOver and the finish
    /// panel.
    /// </summary>
    public enum Status
    {
        IDLE,
        RUNNING,
        PAUSE,
        FINISH
    }

    /// <summary>
    /// When false, every event the local role produces is also sent through pvpManage, and
    /// MazeWaitForSecond receives true as its first argument.
    /// </summary>
    public bool isSinglePlayer = true;
    [HideInInspector]
    public float timestamp = 0.0f;
    [HideInInspector]
    public Status status = Status.IDLE;

    /// <summary>
    /// Stops OnGesture from buffering a new direction. It is set after a float entry, or after a
    /// wall stop while an arrow was pending, and cleared when a touch ends or the race starts.
    /// </summary>
    [HideInInspector]
    public bool lockTouch = true;
    public ReadyPanel readyPanel;
    public GamePanel gamePanel;
    public FinishPanel finishPanel;

    public NetWorkManager pvpManage;
    public MazeDirector director;
    public MazeWay mazeWay;
    public GameObject roleGO;
    public TouchBase touchBase;

    public delegate void OnInvokeUpdate();
    public OnInvokeUpdate onInvokeUpdate;

    [HideInInspector]
    public MazeRole selfRole;
    [HideInInspector]
    public MazeRole p2Role;

    /// <summary>
    /// Latest swipe direction from OnGesture, waiting for Update to apply it; NULL means no input
    /// is pending.
    /// </summary>
    [HideInInspector]
    public TouchBase.ArrowType cacheArrow = TouchBase.ArrowType.NULL;

    /// <summary>
    /// Direction the role is following. Update retries it whenever the role is not moving, and
    /// resets it to NULL when AddSelfTarget reports no move.
    /// </summary>
    TouchBase.ArrowType curArrow = TouchBase.ArrowType.NULL;

    /// <summary>
    /// False while the role is dead, dazed, flashing or finished. OnRunToTarget turns it back on
    /// after a REBORN or VERTIGOOUT arrival.
    /// </summary>
    bool acceptEvent = false;
    /// <summary>
    /// True from a successful AddSelfTarget until the role reaches its block or Update's raycast
    /// finds a wall.
    /// </summary>
    bool inMove = false;
    /// <summary>
    /// Idle counter for the forward hint. It starts at 4.0, above the 3.6 threshold, so the hint
    /// can appear on the first idle frame of a race.
    /// </summary>
    private float waitMoveTips = 4.0f;

    /// <summary>
    /// Unscaled seconds in a row during which the peer looked disconnected; any frame that passes
    /// the check resets it to zero.
    /// </summary>
    private float lostConnectCount = 0.0f;
    private GameObject forwardTips = null;

    /// <summary>
    /// Compared against PVPGlobal.PingPongTime. Above this limit, Update shows the network warning
    /// and skips the frame.
    /// </summary>
    private int m_iPingLimit;
    /// <summary>
    /// A percentage from 0 to 100, compared with the host seed modulo 100 to decide whether a
    /// stalled match goes on against a bot.
    /// </summary>
    private int m_iProbabilityAI;

    /// <summary>
    /// Looked up only in guide mode; Update freezes the whole frame while its stopTheGame flag is
    /// set.
    /// </summary>
    private MazeGuide m_pMazeGuide;

    // Use this for initialization
    void Start ()
    {
        // Start reads the limit as an integer string from the native layer. A parse failure falls
        // back to 500, zero also becomes 500, and anything under 100 is raised to 100, so 40
        // becomes 100.
        try
        {
            m_iPingLimit = int.Parse(VectorNative.invokeNative(128, "{\"key\":\"ping_limit\"}"));
            if (m_iPingLimit == 0)
                m_iPingLimit = 500;

            if (m_iPingLimit < 100)
                m_iPingLimit = 100;
        }
        catch (Exception)
        {
            m_iPingLimit = 500;
        }

        try
        {
            // Clamped to 0..100, so 150 becomes 100 and -3 becomes 0. A parse failure uses 70.
            m_iProbabilityAI = int.Parse(VectorNative.invokeNative(128, "{\"key\":\"probability_ai\"}"));
            if (m_iProbabilityAI > 100)
                m_iProbabilityAI = 100;

            if (m_iProbabilityAI < 0)
                m_iProbabilityAI = 0;
        }
        catch (Exception)
        {
            m_iProbabilityAI = 70;
        }

        NetWorkUtil.Log(string.Format("Ping Limit: {0}", m_iPingLimit));

        if (NetWorkManager.IsGameGuide)
        {
            m_pMazeGuide = FindObjectOfType<MazeGuide>();
        }

        status = Status.IDLE;
        this.finishPanel.gameObject.SetActive(false);
        this.readyPanel.gameObject.SetActive(true);

        // In single-player the maze seed is a local random draw, and the lone role is created as
        // host, so it starts at the first reborn point.
        if (this.isSinglePlayer)
        {
            
            MetaUnity.invokeMeta(4098, string.Format("level{0}", levelIndex));

            // The generator is seeded from a new GUID hash plus the last six digits of the tick
            // count divided by 100, a term from 0 to 9999, so each run draws a different maze
            // seed.
            UnityEngine.Random.InitState(Mathf.Abs(Guid.NewGuid().GetHashCode()) + (int)(DateTime.Now.Ticks % 1000000 / 100));
            this.mazeWay.CreateEnv(UnityEngine.Random.Range(0, 999999999), MazeGame.themeIndex, LevelRes.levels[levelIndex].segs);
            CreateRole(true, GameUser.Instance().CurUseRole, GameUser.Instance().name);
            this.ReadyGame();
        }
        else
        {
            // The string sent to MetaUnity depends on which menu panel started the match.
            if(UIManager.showPanel ==  "matchingPanel")
                MetaUnity.invokeMeta(4097, "world_match");
            else if(UIManager.showPanel == "wifiPanel")
                MetaUnity.invokeMeta(4097, "wifi_play");
            else if(UIManager.showPanel == "friendsPanel")
                MetaUnity.invokeMeta(4097, "friend_play");
            

            // Unlike single-player, the maze is built from NetWorkManager.m_iHosterRandSeed
            // instead of a local draw; the reseed only affects later local random calls.
            UnityEngine.Random.InitState(Mathf.Abs(Guid.NewGuid().GetHashCode()) + (int)(DateTime.Now.Ticks % 1000000 / 100));
            this.mazeWay.CreateEnv(NetWorkManager.m_iHosterRandSeed, NetWorkManager.averagePlayTimes, MazeGame.themeIndex, NetWorkManager.IsGameGuide);
            // Players are picked by the host flag: the host takes slot 0 for itself and slot 1 for
            // the opponent, and a guest takes the reverse.
            this.CreateRole(GameUser.Instance().name, NetWorkManager.IsPlayerHost ? NetWorkManager.s_aPlayers[0].rolePath : NetWorkManager.s_aPlayers[1].rolePath, NetWorkManager.IsPlayerHost ? NetWorkManager.s_aPlayers[1].name : NetWorkManager.s_aPlayers[0].name, NetWorkManager.IsPlayerHost ? NetWorkManager.s_aPlayers[1].rolePath : NetWorkManager.s_aPlayers[0].rolePath);
            this.pvpManage.ReadyGame();
        }
    }

    /// <summary>
    /// Releases the maze and the roles. p2Role is not created in single-player, which is why only
    /// it is null-checked.
    /// </summary>
    void OnDestroy()
    {
        status = Status.IDLE;

        this.mazeWay.CleanSelf();
        selfRole.CleanSelf();
        if (p2Role != null)
            p2Role.CleanSelf();
    }

    /// <summary>
    /// Hides the ready panel's waiting object and starts ReadyPanel by name, so StopAllCoroutines
    /// in GameOver can cancel it.
    /// </summary>
    public void ReadyGame()
    {
        readyPanel.SwitchWaitGO(false);
        StartCoroutine("ReadyPanel");
    }

    /// <summary>
    /// Waits half a second, plus one end-of-frame, before asking the ready panel to run its
    /// sequence.
    /// </summary>
    IEnumerator ReadyPanel()
    {
        yield return new MazeWaitForSecond(!isSinglePlayer, 0.5f);
        yield return new WaitForEndOfFrame();
        readyPanel.Ready();
    }

    public void StartGame()
    {
        StartCoroutine("BeginRace");
    }

    /// <summary>
    /// Both roles drop in while input stays locked for 0.54 s as the game panel appears. Status
    /// then turns RUNNING, timestamp and both arrows are reset, and input opens one frame later,
    /// after the touch callbacks are registered.
    /// </summary>
    IEnumerator BeginRace()
    {
        this.selfRole.DropRole();
        if (this.p2Role != null)
            this.p2Role.DropRole();

        this.lockTouch = true;
        this.acceptEvent = false;
        gamePanel.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.54f);

        status = Status.RUNNING;
        timestamp = 0.0f;
        cacheArrow = TouchBase.ArrowType.NULL;
        curArrow = TouchBase.ArrowType.NULL;

        yield return new WaitForEndOfFrame();
        acceptEvent = true;
        lockTouch = false;

        touchBase.RegistArrowTapFunc(OnGesture);
        touchBase.RegistTouchFunc(OnTouched);
    }

    /// <summary>
    /// Only a running race can pause. The false return tells the caller that nothing changed.
    /// </summary>
    public bool OnPause()
    {
        if (status == Status.RUNNING)
        {
            Time.timeScale = 0.0f;
            status = Status.PAUSE;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Restores the time scale and sets RUNNING whatever the current status is.
    /// </summary>
    public bool OnResume()
    {
        Time.timeScale = 1.0f;
        status = Status.RUNNING;

        return true;
    }

    /// <summary>
    /// With immediately set, the finish panel opens at once instead of after the 1.64 s crown animation.
    /// </summary>
    public void GameOver(bool immediately = false)
    {
        status = Status.FINISH;
        // Input stops first, so no move event is produced while the crown animation plays.
        ShutDownEvent();
        this.SwitchMoveTips(false);

        this.mazeWay.target.SwitchAnimState(1);
        this.mazeWay.target.StopParticleSystem();

        // The crown is reparented onto whichever role has won, and the camera moves there. If
        // neither role has won, the crown stays where it is.
        if (this.selfRole.isWin)
        {
            FmodAudioSystem.PlayOneShot("event:/UI/获取皇冠");
            this.mazeWay.target.ChangeParent(selfRole.gameObject, Vector3.zero);
            this.director.MovetoTarget(selfRole.transform.localPosition);
        }
        else if (p2Role != null && p2Role.isWin)
        {
            FmodAudioSystem.PlayOneShot("event:/UI/获取皇冠");
            this.mazeWay.target.ChangeParent(p2Role.gameObject, Vector3.zero);
            this.director.MovetoTarget(p2Role.transform.localPosition);
        }

        // Cancels any pending reborn, vertigo, flash or ready coroutine before the finish wait
        // starts.
        StopAllCoroutines();
        StartCoroutine(ShowFinished(immediately));
    }

    /// <summary>
    /// After the wait, status goes to IDLE, not FINISH. From then on Update keeps the crown on the
    /// winner only while the finish panel or its guide object is shown.
    /// </summary>
    IEnumerator ShowFinished(bool immediately)
    {
        yield return new MazeWaitForSecond(!isSinglePlayer, immediately ? 0.0f : 1.64f);

        this.status = Status.IDLE;
        finishPanel.EventOnFinished();
    }

    /// <summary>
    /// Clears both arrows as well as acceptEvent, so a swipe buffered before a death or a prop is
    /// not replayed afterwards.
    /// </summary>
    void ShutDownEvent()
    {
        this.acceptEvent = false;
        this.cacheArrow = TouchBase.ArrowType.NULL;
        this.curArrow = TouchBase.ArrowType.NULL;
    }

    /// <summary>
    /// Turns an invoked prop effect on the local role into an event at its current cell. Bomb,
    /// vertigo and flash also cut input and restart the coroutine that ends the effect, stopping
    /// any earlier run first so only one is pending.
    /// </summary>
    public void ResponseProps(GameObject go, MazeRoleEvent roleEvent)
    {
        MazeBlock targetPoint = null;
        if (roleEvent == MazeRoleEvent.INVOKE_BOMB)
        {
            targetPoint = new MazeBlock(this.selfRole.curPoint.Copy(), MazeRoleEvent.BOMB, this.timestamp);
            this.ShutDownEvent();

            StopCoroutine("RebornSelfRole");
            StartCoroutine("RebornSelfRole");
        }
        else if (roleEvent == MazeRoleEvent.INVOKE_SLOWSPEED)
        {
            targetPoint = new MazeBlock(this.selfRole.curPoint.Copy(), MazeRoleEvent.SLOWSPEED, this.timestamp);
        }
        else if (roleEvent == MazeRoleEvent.INVOKE_VERTIGO)
        {
            targetPoint = new MazeBlock(selfRole.curPoint.Copy(), MazeRoleEvent.VERTIGOIN, this.timestamp);
            this.ShutDownEvent();

            StopCoroutine("VertigoOutSelfRole");
            StartCoroutine("VertigoOutSelfRole");
        }
        else if (roleEvent == MazeRoleEvent.INVOKE_FLASH)
        {
            targetPoint = new MazeBlock(selfRole.curPoint.Copy(), MazeRoleEvent.FLASHIN, this.timestamp);
            this.ShutDownEvent();

            StopCoroutine("FlashOutSelfRole");
            StartCoroutine("FlashOutSelfRole", go.name);
        }

        // Any other roleEvent leaves targetPoint null, so nothing is added or sent.
        if (targetPoint != null)
        {
            this.selfRole.AddEvent(targetPoint);
            if (!this.isSinglePlayer)
                this.pvpManage.SendNetMessage(targetPoint.BuildMazeEvent());
        }
    }

    /// <summary>
    /// Only PLAY_EVENT messages are replayed, on the opponent role; other types are ignored here.
    /// </summary>
    public void OnReceiveMessage(MazeEvent newMsg)
    {
        if (newMsg.type == MazeEventType.PLAY_EVENT)
        {
            MazeBlock targetPoint = MazeBlock.BuildMazeBlock(newMsg);
            p2Role.AddEvent(targetPoint);
        }
    }

    /// <summary>
    /// After 3.6 s a VERTIGOOUT event is queued. When the role reaches it, OnRunToTarget restores
    /// input and zooms the camera out.
    /// </summary>
    IEnumerator VertigoOutSelfRole()
    {
        director.ZoomIn();
        yield return new MazeWaitForSecond(!isSinglePlayer, 3.6f);

        MazeBlock targetPoint = new MazeBlock(this.selfRole.curPoint, MazeRoleEvent.VERTIGOOUT, this.timestamp);
        this.selfRole.AddEvent(targetPoint);
        if (!this.isSinglePlayer)
            this.pvpManage.SendNetMessage(targetPoint.BuildMazeEvent());
    }

    /// <summary>
    /// After 1.32 s the role lands on the named widget's cell, or stays on its own cell when that
    /// object has no MazeWidget. The landing is a REBORN facing up and tagged activeFlash, so
    /// OnRunToTarget re-enables input on arrival.
    /// </summary>
    IEnumerator FlashOutSelfRole(string widgetName)
    {
        director.ZoomIn();
        yield return new MazeWaitForSecond(!isSinglePlayer, 1.32f);

        MazeWidget mw = GameObject.Find(widgetName).GetComponent<MazeWidget>();
        MazePos pos = this.selfRole.curPoint.Copy();
        if (mw != null)
        {
            pos = mw.m_Pos.Copy();
        }

        MazeBlock targetPoint = new MazeBlock(pos, MazeRoleEvent.REBORN, this.timestamp);
        targetPoint.arrow = MazeArrow.Up;
        targetPoint.extraStr = "activeFlash";
        this.selfRole.AddEvent(targetPoint);

        if (!this.isSinglePlayer)
            this.pvpManage.SendNetMessage(targetPoint.BuildMazeEvent());
    }

    /// <summary>
    /// Sets status to IDLE and replaces any existing local role; a host starts at reborns[0] and a
    /// guest at reborns[1]. The trigger component and the arrival callback link the role back to
    /// OnTriggerHappen and OnRunToTarget.
    /// </summary>
    public void CreateRole(bool isHost, string rolePath, string selfName)
    {
        status = Status.IDLE;

        if (this.selfRole != null)
            this.selfRole.CleanSelf();

        this.selfRole = MazeRole.CreateRole(this, rolePath, selfName, true, isHost ? mazeWay.reborns[0].Copy() : mazeWay.reborns[1].Copy());
        this.selfRole.gameObject.AddComponent<MazeRoleTrigger>().onTriggerHappen = this.OnTriggerHappen;
        this.selfRole.onRunToTarget = this.OnRunToTarget;
    }

    /// <summary>
    /// Creates the local role first, then the opponent at the other side's reborn point, or at
    /// reborns[2] in guide mode.
    /// </summary>
    public void CreateRole(string selfName, string p1RolePath, string p2Name, string p2RolePath)
    {
        CreateRole(NetWorkManager.IsPlayerHost, p1RolePath, selfName);

        if (this.p2Role != null)
            this.p2Role.CleanSelf();

        if (NetWorkManager.IsGameGuide)
        {
            this.p2Role = MazeRole.CreateRole(this, p2RolePath, p2Name, false, mazeWay.reborns[2].Copy());
        }
        else
        {
            this.p2Role = MazeRole.CreateRole(this, p2RolePath, p2Name, false, NetWorkManager.IsPlayerHost ? mazeWay.reborns[1].Copy() : mazeWay.reborns[0].Copy());
        }
    }

    /// <summary>
    /// An emoji travels as an EMOJI event: extraInt holds the emoji number and extraStr the current
    /// emoji theme.
    /// </summary>
    public void PublicEmoji(int emoji)
    {
        MazeBlock emojiBlock =  new MazeBlock(this.selfRole.curPoint.Copy(), MazeRoleEvent.EMOJI, this.timestamp);
        emojiBlock.extraInt = emoji;
        emojiBlock.extraStr = GameUser.Instance().curEmojiTheme.ToString();
        this.selfRole.AddEvent(emojiBlock);
        if (!isSinglePlayer)
            pvpManage.SendNetMessage(emojiBlock.BuildMazeEvent());
    }

    /// <summary>
    /// Called when the local role reaches a queued block. Every arrival ends inMove, but only
    /// REBORN and VERTIGOOUT restore input, clear the buffered arrows and zoom out.
    /// </summary>
    void OnRunToTarget(MazeBlock block)
    {
        inMove = false;
        if (block.roleEvent == MazeRoleEvent.REBORN || block.roleEvent == MazeRoleEvent.VERTIGOOUT)
        {
            acceptEvent = true;
            cacheArrow = TouchBase.ArrowType.NULL;
            curArrow = TouchBase.ArrowType.NULL;

            director.ZoomOut();
        }
    }

    /// <summary>
    /// Finds a floating floor for a move toward (row, col). Off a float it just asks the target
    /// cell. While riding a float, a plain move into the target cell takes priority and null is
    /// returned; otherwise it searches for another FLOOR_FLOAT that accepts the role's position.
    /// </summary>
    MazeWidget deepFindFloatFlr(int row, int col)
    {
        if (selfRole.trusteeshipTarget == null)
        {
            MazeCell floatCell = this.mazeWay.GetCell(row, col);
            if (floatCell != null)
            {
                return floatCell.TriggerFloat();
            }
            return null;
        }

        MazeCell tarCell = mazeWay.GetCell(row, col);

        if (tarCell != null && tarCell.TriggerMove(false))
            return null;

        List<MazePos> poss = new List<MazePos>();
        poss.Add(selfRole.curPoint);
        // A move within the same row is horizontal, so the flanking cells are the rows above and
        // below the target; a vertical move uses the columns beside it. Moving right from (2,3)
        // checks (2,3), (3,4), (1,4), then (2,4).
        if (row == selfRole.curPoint.m_Row)
        {
            poss.Add(new MazePos(row + 1, col));
            poss.Add(new MazePos(row - 1, col));
        }
        else
        {
            poss.Add(new MazePos(row, col + 1));
            poss.Add(new MazePos(row, col - 1));
        }
        poss.Add(new MazePos(row, col));

        for (int i = 0; i < poss.Count; i++)
        {
            MazePos pos = poss[i];
            MazeCell floatCell = this.mazeWay.GetCell(pos.m_Row, pos.m_Col);
            if (floatCell != null)
            {
                for (int j = 0; j < floatCell.widgets.Count; j++)
                {
                    MazeWidget tarFloat = floatCell.widgets[j];
                    if (tarFloat != selfRole.trusteeshipTarget && tarFloat.type == MazeWidget.Type.FLOOR_FLOAT &&  tarFloat.TriggerChange(selfRole.transform.localPosition))
                        return tarFloat;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Turns a direction into the next event for the local role and returns whether it starts a
    /// real move. Up raises the row, Right raises the column, and Down and Left lower them; NULL
    /// returns false at once.
    /// </summary>
    bool AddSelfTarget(TouchBase.ArrowType arrowType)
    {
        int row = this.selfRole.curPoint.m_Row;
        int col = this.selfRole.curPoint.m_Col;
        bool isMove = false;

        switch (arrowType)
        {
            case TouchBase.ArrowType.Up:
                row++;
                break;
            case TouchBase.ArrowType.Right:
                col++;
                break;
            case TouchBase.ArrowType.Down:
                row--;
                break;
            case TouchBase.ArrowType.Left:
                col--;
                break;
            default:
                return isMove;
        }

        MazeCell tarCell = this.mazeWay.GetCell(row, col);
        MazeBlock targetPoint = null;

        MazeWidget trusFlr = deepFindFloatFlr(row, col);

        // Blocked: neither a float nor a walkable cell lies ahead, so the role only turns in place
        // with a MOVE event at its current cell.
        if (trusFlr == null && (tarCell == null || !tarCell.TriggerMove(true)))
        {
            // ArrowType is the MazeArrow value plus one, as the cast below shows. A blocked turn that
            // repeats the role's last facing is dropped rather than sent again.
            if (selfRole.cacheArrow == (int)arrowType - 1)
                return false;
            targetPoint = new MazeBlock(this.selfRole.curPoint.Copy(), MazeRoleEvent.MOVE, this.timestamp);
            isMove = false;
        }
        else
        {
            isMove = true;
            if (trusFlr != null)
            {

                // Entering a float needs TriggerIn to accept the role's position, unless the role
                // already rides one; a refusal returns false with nothing emitted. An entry locks
                // touch and clears the arrows until the finger lifts.
                if (selfRole.trusteeshipTarget != null || (trusFlr.TriggerIn(selfRole.transform.localPosition) && selfRole.trusteeshipTarget == null))
                {
                    targetPoint = new MazeBlock(new MazePos(row, col), MazeRoleEvent.TrusteeshipIn, this.timestamp);
                    targetPoint.extraStr = trusFlr.name;
                    lockTouch = true;
                    curArrow = TouchBase.ArrowType.NULL;
                    cacheArrow = TouchBase.ArrowType.NULL;
                }
                else
                    return false;
            }
            else if (selfRole.trusteeshipTarget != null)
            {
                // Stepping off a float needs TriggerOut to accept the position of the target
                // cell's first widget; otherwise the role only turns in place.
                if (selfRole.trusteeshipTarget.TriggerOut(tarCell.widgets[0].transform.position))
                    targetPoint = new MazeBlock(new MazePos(row, col), MazeRoleEvent.TrusteeshipOut, this.timestamp);
                else
                {
                    targetPoint = new MazeBlock(this.selfRole.curPoint.Copy(), MazeRoleEvent.MOVE, this.timestamp);
                    isMove = false;
                }
            }
            else
            {
                targetPoint = new MazeBlock(new MazePos(row, col), MazeRoleEvent.MOVE, this.timestamp);
            }
        }

        // Every path that reaches here has built targetPoint. The arrow is stored in MazeArrow
        // form by subtracting one, and the same event goes to selfRole and, in multiplayer, over
        // the network.
        targetPoint.arrow = (MazeArrow)((int)arrowType - 1);
        this.selfRole.AddEvent(targetPoint);
        if (!isSinglePlayer)
            this.pvpManage.SendNetMessage(targetPoint.BuildMazeEvent());

        return isMove;
    }

    /// <summary>
    /// Runs after a death or a bomb. The game panel consumes a death after 1.5 s, and 0.1 s later a
    /// reborn point is chosen from the current cell and the host flag. Its particles play if that
    /// cell has a reborn widget, and a REBORN facing up is queued.
    /// </summary>
    IEnumerator RebornSelfRole()
    {
        director.ZoomIn();
        yield return new MazeWaitForSecond(!isSinglePlayer, 1.5f);

        gamePanel.ConsumeDead();
        yield return new MazeWaitForSecond(!isSinglePlayer, 0.1f);

        MazePos rebornPos = this.mazeWay.FindReborn(this.selfRole.curPoint, NetWorkManager.IsPlayerHost);

        MazeReborn reborn = this.mazeWay.GetCell(rebornPos.m_Row, rebornPos.m_Col).TriggerReborn();
        if (reborn != null)
            reborn.GetComponent<MazeWidget>().PlayParticleSystem();

        MazeBlock targetPoint = new MazeBlock(rebornPos, MazeRoleEvent.REBORN, this.timestamp);
        targetPoint.arrow = MazeArrow.Up;
        this.selfRole.AddEvent(targetPoint);
        if (!isSinglePlayer)
            this.pvpManage.SendNetMessage(targetPoint.BuildMazeEvent());

        // The first-death achievement is written only outside guide mode and single-player.
        if (!NetWorkManager.IsGameGuide && !isSinglePlayer)
            AchieveSystem.WriteAchieve("FstDown");
    }

    /// <summary>
    /// Turns physics triggers on the local role into events and does nothing unless RUNNING. Slow
    /// and fast floors set a speed scale on ENTER and restore 1.0 on EXIT. On STAY they reapply the
    /// scale only when the current one is on the wrong side, so STAY on a slow floor at scale 1.0
    /// sends 0.42 again.
    /// </summary>
    void OnTriggerHappen(MazeRoleTrigger.TriggerEvent eventType, MazeWidget widget)
    {
        if (status != Status.RUNNING)
            return;

        MazeBlock targetPoint = null;

        if (widget.type == MazeWidget.Type.FLOOR_SLOW)
        {
            MazePos pos = this.selfRole.curPoint;

            if (eventType == MazeRoleTrigger.TriggerEvent.ENTER)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.SPEEDMODFILY, this.timestamp);
                targetPoint.extraFloat = 0.42f;
            }
            else if (eventType == MazeRoleTrigger.TriggerEvent.EXIT)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.SPEEDMODFILY, this.timestamp);
                targetPoint.extraFloat = 1.0f;
            }
            else if (eventType == MazeRoleTrigger.TriggerEvent.STAY && selfRole.speedScale >= 1.0f)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.SPEEDMODFILY, this.timestamp);
                targetPoint.extraFloat = 0.42f;
            }
        }
        else if (widget.type == MazeWidget.Type.FLOOR_FAST)
        {
            MazePos pos = this.selfRole.curPoint;

            if (eventType == MazeRoleTrigger.TriggerEvent.ENTER)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.SPEEDMODFILY, this.timestamp);
                targetPoint.extraFloat = 1.5f;
            }
            else if (eventType == MazeRoleTrigger.TriggerEvent.EXIT)
            {
                // Leaving a fast floor queues INVOKE_FASTSPEED before the reset to 1.0, so the two
                // events arrive in that order.
                MazeBlock fastSpeedBlock = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.INVOKE_FASTSPEED, this.timestamp);
                selfRole.AddEvent(fastSpeedBlock);
                if (!isSinglePlayer)
                    pvpManage.SendNetMessage(fastSpeedBlock.BuildMazeEvent());

                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.SPEEDMODFILY, this.timestamp);
                targetPoint.extraFloat = 1.0f;
            }
            else if (eventType == MazeRoleTrigger.TriggerEvent.STAY && selfRole.speedScale <= 1.0f)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.SPEEDMODFILY, this.timestamp);
                targetPoint.extraFloat = 1.5f;
            }
        }
        else if (eventType == MazeRoleTrigger.TriggerEvent.ENTER)
        {
            // Every other widget acts only on ENTER. Gold and props pass the widget name in
            // extraStr, the target gives WIN facing down, and any type not listed counts as a
            // hazard that kills the role and restarts RebornSelfRole.
            MazePos pos = this.selfRole.curPoint;

            if (widget.type == MazeWidget.Type.GOLD)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.GOLD, this.timestamp);
                targetPoint.extraStr = widget.name;
            }
            else if (widget.type == MazeWidget.Type.PROPS_BOMB)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.INVOKE_BOMB, this.timestamp);
                targetPoint.extraStr = widget.name;

                // The prop-use achievement is written for bomb, slow, fast, vertigo and flash but
                // not help, and only outside guide mode and single-player.
                if (!NetWorkManager.IsGameGuide && !isSinglePlayer)
                    AchieveSystem.WriteAchieve("FstUseProp");
            }
            else if (widget.type == MazeWidget.Type.PROPS_SLOW)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.INVOKE_SLOWSPEED, this.timestamp);
                targetPoint.extraStr = widget.name;

                if (!NetWorkManager.IsGameGuide && !isSinglePlayer)
                    AchieveSystem.WriteAchieve("FstUseProp");
            }
            else if (widget.type == MazeWidget.Type.PROPS_FAST)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.INVOKE_FASTSPEED, this.timestamp);
                targetPoint.extraStr = widget.name;

                if (!NetWorkManager.IsGameGuide && !isSinglePlayer)
                    AchieveSystem.WriteAchieve("FstUseProp");
            }
            else if (widget.type == MazeWidget.Type.PROPS_HELP)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.INVOKE_HELP, this.timestamp);
                targetPoint.extraStr = widget.name;
            }
            else if (widget.type == MazeWidget.Type.PROPS_VERTIGO)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.INVOKE_VERTIGO, this.timestamp);
                targetPoint.extraStr = widget.name;

                if (!NetWorkManager.IsGameGuide && !isSinglePlayer)
                    AchieveSystem.WriteAchieve("FstUseProp");
            }
            else if (widget.type == MazeWidget.Type.PROPS_FLASH)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.INVOKE_FLASH, this.timestamp);
                targetPoint.extraStr = widget.name;

                if (!NetWorkManager.IsGameGuide && !isSinglePlayer)
                    AchieveSystem.WriteAchieve("FstUseProp");
            }
            else if (widget.type == MazeWidget.Type.Target)
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.WIN, this.timestamp);
                targetPoint.arrow = MazeArrow.Down;
                // Input is cut at once, so no move follows the winning step; Update calls GameOver
                // once a role reports isWin.
                this.ShutDownEvent();
            }
            else
            {
                targetPoint = new MazeBlock(new MazePos(pos.m_Row, pos.m_Col), MazeRoleEvent.DIE, this.timestamp);
                targetPoint.extraStr = widget.loadPath;
                this.ShutDownEvent();

                StopCoroutine("RebornSelfRole");
                StartCoroutine("RebornSelfRole");
            }
        }

        if (targetPoint != null)
        {
            this.selfRole.AddEvent(targetPoint);
            if (!isSinglePlayer)
                this.pvpManage.SendNetMessage(targetPoint.BuildMazeEvent());
        }
    }

    /// <summary>
    /// Only buffers the direction for Update to apply. In the editor a TouchFinished gesture is
    /// ignored.
    /// </summary>
    void OnGesture(TouchBase.TouchBaseType touchType, TouchBase.ArrowType arrowType, Vector3 touchPos)
    {
        if (status != Status.RUNNING || !acceptEvent || lockTouch || (Application.isEditor && touchType == TouchBase.TouchBaseType.TouchFinished))
            return;

        cacheArrow = arrowType;
    }

    /// <summary>
    /// Lifting the finger clears the buffered direction and unlocks touch, which ends a lock set by
    /// a wall stop or a float entry.
    /// </summary>
    void OnTouched(int index, TouchBase.TouchBaseType touchType, Vector3 touchPos)
    {
        if (status != Status.RUNNING || !acceptEvent)
            return;

        if (touchType == TouchBase.TouchBaseType.TouchFinished)
        {
            cacheArrow = TouchBase.ArrowType.NULL;
            lockTouch = false;
        }
    }

    /// <summary>
    /// Loads the hint prefab on the first call and parents it to the maze. It shows only while
    /// RUNNING, at height 1.2, one unit left of the role and 0.5 ahead, and it is not moved while
    /// already visible.
    /// </summary>
    public void SwitchMoveTips(bool isTips)
    {
        if (forwardTips == null)
        {
            forwardTips = Instantiate(Resources.Load("prefabs/ui/forwardTips")) as GameObject;
            forwardTips.transform.parent = this.mazeWay.transform;
            forwardTips.SetActive(false);
        }

        if (isTips && status == Status.RUNNING)
        {
            if (!forwardTips.activeSelf)
            {
                Vector3 pos = forwardTips.transform.position;
                pos.y = 1.2f;
                pos.x = this.selfRole.transform.position.x - 1;
                pos.z = this.selfRole.transform.position.z + 0.5f;
                forwardTips.transform.position = pos;
                forwardTips.SetActive(true);
            }
        }
        else if (forwardTips.activeSelf)
            forwardTips.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame runs in this order: the guide and ping gates, the race loop while RUNNING,
        // role and camera ticks, then crown placement. A guide freeze skips the entire frame,
        // camera and roles included.
        if (NetWorkManager.IsGameGuide && m_pMazeGuide != null && m_pMazeGuide.stopTheGame)
        {
            return;
        }

        // In online matches (not guide, not local, not single-player), a ping above m_iPingLimit
        // shows the warning and skips the frame, so race time and both roles stop advancing.
        if (!NetWorkManager.IsGameGuide && !NetWorkManager.IsGameLocal && !isSinglePlayer && PVPGlobal.PingPongTime > m_iPingLimit)
        {
            if (gamePanel.netWaringSprite != null)
                gamePanel.netWaringSprite.SetActive(true);
            return;
        }
        else
        {
            if (gamePanel.netWaringSprite != null)
                gamePanel.netWaringSprite.SetActive(false);
        }

        if (status == Status.RUNNING)
        {
            if (selfRole.isWin || (p2Role != null && p2Role.isWin))
            {
                GameOver();
                return;
            }
            else if ((NetWorkManager.IsGameLocal && !NetWorkManager.IsP2Connected) || (!isSinglePlayer && !NetWorkManager.IsGameGuide && !NetWorkManager.IsGameLocal && !NetWorkUtil.IsConnectInternet()))
            {
                // Local play needs the second player connected, and online play needs an internet
                // connection. Failing either ends the race through OnLostConnect.
                gamePanel.OnLostConnect();
                return;
            }
            // 匹配到但他没连接成功（自己logic层记录了的状态也要算作假）或gamemanger层连接状态异常
            else if (!isSinglePlayer && !NetWorkManager.IsGameBot && !NetWorkManager.IsGameLocal && (!NetWorkManager.IsP2Connected || !NetWorkManager.IsConnectPVP))
            {
                // After 10 s without the peer, the room is left and the host seed picks the
                // fallback. If the seed's absolute value modulo 100 is at most m_iProbabilityAI,
                // the race goes on against a bot; seed 12345 gives 45, which the default 70
                // allows. Friend matches always end instead.
                lostConnectCount += Time.unscaledDeltaTime;
                if (lostConnectCount >= 10.0f)
                {
                    if (PVPGlobal.isInRoom)
                        PVPGlobal.room.OpLeaveRoom();

                    if (Mathf.Abs(NetWorkManager.m_iHosterRandSeed) % 100 <= m_iProbabilityAI && UIManager.showPanel != "friendsPanel")
                    {
                        pvpManage.InsertLuckyEgg();
                    }
                    else
                    {
                        gamePanel.OnLostConnect();
                        return;
                    }
                }
            }
            else
            {
                lostConnectCount = 0.0f;
            }

            // Race time and both update ticks advance only while RUNNING.
            timestamp += Time.unscaledDeltaTime;
            gamePanel.InvokeUpdate();
            touchBase.InvokeUpdate();

            // While moving, two rays offset 0.06 on both axes are cast toward cachePoint on the
            // environment layer, reaching 1.2 cells (0.432 units). A hit on a cell whose
            // TriggerProps is false stops the role: a MOVE in place is sent, and any pending arrow
            // is dropped with touch locked until release.
            if (acceptEvent && inMove && !this.selfRole.curPoint.Equal(this.selfRole.cachePoint))
            {
                float offset = 0.06f;
                int nextCol = this.selfRole.cachePoint.m_Col;
                int nextRow = this.selfRole.cachePoint.m_Row;
                // The column maps to x and the row to z, so cell (2,3) puts the first ray's origin
                // at (1.02, 0.28, 0.66).
                Vector3 currentPoint1 = new Vector3(this.selfRole.curPoint.m_Col * SIZE - offset, 0.28f, this.selfRole.curPoint.m_Row * SIZE - offset);
                Vector3 targetPoint1 = new Vector3(nextCol * SIZE - offset, 0.28f, nextRow * SIZE - offset);

                Vector3 currentPoint2 = new Vector3(this.selfRole.curPoint.m_Col * SIZE + offset, 0.28f, this.selfRole.curPoint.m_Row * SIZE + offset);
                Vector3 targetPoint2 = new Vector3(nextCol * SIZE + offset, 0.28f, nextRow * SIZE + offset);

                RaycastHit hitInfo;
                Physics.Raycast(currentPoint1, (targetPoint1 - currentPoint1).normalized, out hitInfo, SIZE * 1.2f, 1 << LayerMask.NameToLayer("environment"));

                RaycastHit hitInfo1;
                Physics.Raycast(currentPoint2, (targetPoint2 - currentPoint2).normalized, out hitInfo1, SIZE * 1.2f, 1 << LayerMask.NameToLayer("environment"));

                MazeWidget tarWidget = null;

                if (hitInfo.collider != null)
                    tarWidget = hitInfo.collider.gameObject.GetComponentInParent<MazeWidget>();
                else if (hitInfo1.collider != null)
                    tarWidget = hitInfo1.collider.gameObject.GetComponentInParent<MazeWidget>();

                MazeCell cell = null;
                if (tarWidget != null)
                    cell = this.mazeWay.GetCell(tarWidget.m_Pos.m_Row, tarWidget.m_Pos.m_Col);

                if ((hitInfo.collider != null || hitInfo1.collider != null) && !cell.TriggerProps())
                {
                    MazeBlock targetPoint = new MazeBlock(this.selfRole.curPoint.Copy(), MazeRoleEvent.MOVE, this.timestamp);
                    targetPoint.arrow = (MazeArrow)this.selfRole.cacheArrow;
                    this.selfRole.AddEvent(targetPoint);
                    if (!isSinglePlayer)
                        this.pvpManage.SendNetMessage(targetPoint.BuildMazeEvent());

                    inMove = false;
                    curArrow = TouchBase.ArrowType.NULL;
                    if (cacheArrow != TouchBase.ArrowType.NULL)
                    {
                        cacheArrow = TouchBase.ArrowType.NULL;
                        lockTouch = true;
                    }
                }

            }

            // A direction runs when the role is idle and still holds one, or when a buffered swipe
            // differs from the current direction, in which case the swipe wins. If AddSelfTarget
            // reports no move the direction is dropped; otherwise inMove starts.
            if ((!inMove && curArrow != TouchBase.ArrowType.NULL) || (cacheArrow != TouchBase.ArrowType.NULL && curArrow != cacheArrow))
            {
                curArrow = (cacheArrow != TouchBase.ArrowType.NULL && curArrow != cacheArrow) ? cacheArrow : curArrow;
                if (!this.AddSelfTarget(curArrow))
                    curArrow = TouchBase.ArrowType.NULL;
                else
                    inMove = true;
            }

            // The hint counts idle time only in non-guide play, with no direction, no float ride,
            // and the role below the target's row. After 3.6 s the hint is shown; any direction
            // hides it and resets the count.
            if (curArrow == TouchBase.ArrowType.NULL && !NetWorkManager.IsGameGuide && this.selfRole.curPoint.m_Row < this.mazeWay.target.m_Pos.m_Row && this.selfRole.trusteeshipTarget == null)
            {
                waitMoveTips += Time.unscaledDeltaTime;
                if (waitMoveTips > 3.6)
                    SwitchMoveTips(true);
            }
            else
            {
                waitMoveTips = 0.0f;
                SwitchMoveTips(false);
            }

            // Called every running frame with the role's current cell.
            this.mazeWay.ActiveReborn(this.selfRole.curPoint);

            if (onInvokeUpdate != null)
            {
                this.onInvokeUpdate();
            }
        }

        // The camera and the roles update in every status that reaches this point, so animations
        // go on after the race ends.
        this.director.InvokeUpdate();
        if (this.selfRole != null)
            this.selfRole.InvokeUpdate();

        if (this.p2Role != null)
        {
            this.p2Role.InvokeUpdate();
            // In bot matches LuckyEgg is ticked alongside the opponent role.
            if (NetWorkManager.IsGameBot)
            {
                LuckyEgg.instance.InvokeUpdate();
            }
        }

        // After the race the crown follows the winner. During FINISH it sits above the winner's
        // body at bodyHeight minus 0.32. Once IDLE with the finish panel or its guide shown, the
        // winner is found as the crown's parent role and the offset becomes 0.42.
        if (status == Status.FINISH || status == Status.IDLE)
        {
            if (mazeWay != null && mazeWay.target != null)
            {
                if (status == Status.FINISH)
                {
                    Vector3 targetPos = mazeWay.target.transform.localPosition;
                    if (selfRole.isWin)
                    {
                        targetPos = selfRole.bodyGo.transform.localPosition;
                        targetPos.y = selfRole.bodyGo.transform.localPosition.y + selfRole.bodyHeight - 0.32f;
                    }
                    else if (p2Role != null && p2Role.isWin)
                    {
                        targetPos = p2Role.bodyGo.transform.localPosition;
                        targetPos.y = p2Role.bodyGo.transform.localPosition.y + p2Role.bodyHeight - 0.32f;
                    }
                    mazeWay.target.transform.localPosition = targetPos;
                }
                else if (status == Status.IDLE)
                {
                    if (finishPanel.gameObject.activeSelf || (finishPanel.finishGuideGO != null && finishPanel.finishGuideGO.gameObject.activeSelf))
                    {
                        Vector3 targetPos = mazeWay.target.transform.localPosition;
                        if (selfRole.isWin || (p2Role != null && p2Role.isWin))
                        {
                            MazeRole winner = mazeWay.target.GetComponentInParent<MazeRole>();
                            targetPos = winner.bodyGo.transform.localPosition;
                            targetPos.y = winner.bodyGo.transform.localPosition.y + winner.bodyHeight - 0.42f;
                        }
                        mazeWay.target.transform.localPosition = targetPos;
                    }
                }
                // The crown's own update runs whenever status is FINISH or IDLE, including before
                // a race starts.
                mazeWay.target.InvokeUpdate(true);
            }
        }
    }
}

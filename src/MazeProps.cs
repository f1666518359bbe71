/*
 * Controls a pickup prop in the maze. Catched starts a timed coroutine that either sets a respawn
 * delay by type or drops the prop onto the catching role and has the game apply it. InvokeUpdate,
 * fed by the game's shared update event, spins the glow, counts down the respawn delay in
 * multiplayer, and moves the prop along a curve while the animator reads the fly state. Respawn
 * restores the parent and position cached in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.vector.NetworkData;

public class MazeProps : MonoBehaviour
{
    const int PROP_HIDE = 0;
    const int PROP_IN = 1;
    const int PROP_OUT = 2;
    const int PROP_DOWN = 3;
    const int PROP_FLY = 4;

    public GameObject bkgEffect;
    public BoxCollider boxCollider;

	[HideInInspector] public Vector3 cachePosition;
    [HideInInspector] public float moveCostTime = 1.0f;
	private Transform cacheParent;

	private bool isTrigger;
	private Animator animator;
	private MazeRole targetRole;
	private MazeGame game;
	private MazeWidget mw;
	private MazeRoleEvent cacheEvent;

	private float delayPropTime;
	private float bezierTime;

	private MazePos point;

    void Start()
	{
		cacheParent = transform.parent;
		cachePosition = transform.position;
		mw = GetComponent<MazeWidget>();
		animator = GetComponentInChildren<Animator>();
		game = FindObjectOfType<MazeGame>();
        game.onInvokeUpdate += InvokeUpdate;
        if (NetWorkManager.IsGameGuide)
        {
            animator.SetInteger("AnimState", PROP_IN);
        }
        else
            animator.SetInteger("AnimState", PROP_HIDE);

        int averagePlayTimes = NetWorkManager.averagePlayTimes;                   // server计数
        averagePlayTimes = averagePlayTimes > 10 ? 10 : averagePlayTimes;
        // Props in higher rows appear later: with row 10, maxRow 40 and an average of 5, 10*0.3 +
        // 0.25^1.5*(100-10) = 3 + 0.125*90 = 14.25 seconds. Capping the average at 10 keeps the
        // factor at 80 or more.
        delayPropTime = mw.m_Pos.m_Row * 0.3f +
            Mathf.Pow(mw.m_Pos.m_Row * 1.0f / game.mazeWay.maxRow, 1.5f) * (100 - 2 * averagePlayTimes);

		// Cells whose row plus column is a multiple of 3 get an endless delay, so in multiplayer
		// their prop never appears by the timer.
		if ((mw.m_Pos.m_Col + mw.m_Pos.m_Row) % 3 == 0)
		{
			delayPropTime = float.MaxValue;
		}
	}

	void OnDestroy()
	{
		if (game != null)
		{
			game.onInvokeUpdate -= InvokeUpdate;
			game = null;
		}
	}

	public float CalcCostTime(float distance)
	{
        return 1.85f;
	}

    public void Catched(GameObject catchGO, MazeRole targetRole, MazeRoleEvent cacheEvent, bool isTrigger, MazePos pos = null)
    {
        if (!boxCollider.enabled)
            return;

        // The effect and collider are turned off before the null check, so a call with a missing
        // role or object still uses up the prop.
        if (bkgEffect != null)
            bkgEffect.SetActive(false);
        boxCollider.enabled = false;
        if (targetRole == null || catchGO == null)
            return;

		FmodAudioPlayer.CreateAudioPlayer("event:/Game/role/getups 捡道具", gameObject, false, transform.position);

        this.targetRole = targetRole;
		animator.SetInteger("AnimState", PROP_OUT);
		this.cacheEvent = cacheEvent;
		this.isTrigger = isTrigger;
        bezierTime = 0;
		// CalcCostTime returns a fixed 1.85 seconds, so the squared distance passed in has no
		// effect on the flight time.
		moveCostTime = CalcCostTime((targetRole.transform.position - transform.position).sqrMagnitude);
        point = pos;
        // Stopping by name first means a second catch restarts the sequence instead of running two
        // at once; this pairs with the string-based start.
        StopCoroutine("publicAnim");
        StartCoroutine("publicAnim");
    }

    private IEnumerator publicAnim()
    {
        yield return new MazeWaitForSecond(!game.isSinglePlayer, 0.15f);
        // Fast and help props only set their respawn delay here (35 and 5 seconds) and do not call
        // ResponseProps in this coroutine.
        if (mw.type == MazeWidget.Type.PROPS_FAST)
        {
            delayPropTime = 35.0f;
        }
        else if (mw.type == MazeWidget.Type.PROPS_HELP)
        {
            delayPropTime = 5.0f;
            if (NetWorkManager.IsGameGuide)
            {
                MazeGuide lGuide = FindObjectOfType<MazeGuide>();
                if (lGuide != null && point != null)
                {
                    lGuide.ShowHelp(point);
                }
            }
        }
        else
        {
			FmodAudioPlayer.CreateAudioPlayer("event:/Game/role/道具旋转", gameObject, false, transform.position);
            yield return new MazeWaitForSecond(!game.isSinglePlayer, 0.75f);
            // Parenting to the role and zeroing local x and z keeps the prop directly above the
            // role at its current height while it drops.
            transform.parent = targetRole.transform;
            Vector3 lpos = transform.localPosition;
            lpos.x = lpos.z = 0.0f;
            transform.localPosition = lpos;
            animator.SetInteger("AnimState", PROP_DOWN);
            FmodAudioPlayer.CreateAudioPlayer("event:/Game/role/道具飞过砸中", gameObject, false, transform.position);
            yield return new MazeWaitForSecond(!game.isSinglePlayer, 0.85f);
            if (isTrigger && game.status == MazeGame.Status.RUNNING)
                game.ResponseProps(gameObject, cacheEvent);

            animator.SetInteger("AnimState", PROP_HIDE);

            // Flash props keep whatever countdown remains instead of the 35-second reset.
            if (mw.type != MazeWidget.Type.PROPS_FLASH)
            {
                delayPropTime = 35.0f;
            }
		}
    }

	/// <summary>
	/// Bernstein form of a cubic Bezier: t = 0 gives p0, t = 1 gives p3, and t = 0.5 gives (p0 +
	/// 3p1 + 3p2 + p3) / 8.
	/// </summary>
	private Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		float u = 1 - t;
		float tt = t * t;
		float uu = u * u;
		float uuu = uu * u;
		float ttt = tt * t;

		Vector3 p = uuu * p0;
		p += 3 * uu * t * p1;
		p += 3 * u * tt * p2;
		p += ttt * p3;

		return p;
	}

	public void InvokeUpdate()
	{

		if (bkgEffect != null && bkgEffect.activeSelf)
		{
			bkgEffect.transform.rotation = game.director.mianCamera.transform.rotation;
			bkgEffect.transform.rotation = Quaternion.AngleAxis(-Time.time * 40, game.director.mianCamera.transform.forward) * 
                bkgEffect.transform.rotation;
		}

		//接口调用都会有问题，还是本地计时吧
        if (!game.isSinglePlayer && delayPropTime > 0)
        {
            delayPropTime -= Time.unscaledDeltaTime;
            if (delayPropTime <= 0)
            {
                boxCollider.enabled = true;
                targetRole = null;
                transform.parent = cacheParent;
                transform.position = cachePosition;
                transform.eulerAngles = Vector3.zero;
                animator.SetInteger("AnimState", PROP_IN);
                if (bkgEffect != null)
                    bkgEffect.SetActive(true);

                FmodAudioPlayer.CreateAudioPlayer("event:/Game/env/生成道具", gameObject, false, transform.position);
            }
        }
        // Advances the animator by hand whenever a role is set and IsInVisible is false for the
        // local role's cell.
        if (targetRole != null && !mw.IsInVisible(game.selfRole.curPoint))
            animator.Update(Time.unscaledDeltaTime);

        if (animator.GetInteger("AnimState") == PROP_FLY)            // anim point
		{
            // The curve runs from the spawn point to the role, with both inner control points at
            // those positions but raised to a height of 2.
            Vector3 controlStart = cachePosition;
			Vector3 controlEnd = targetRole.transform.position;

			Vector3 start = controlStart;
			start.y = 2.0f;
			Vector3 end = controlEnd;
			end.y = 2.0f;

            // Progress grows by frame time over moveCostTime and is clamped at 1, so with 1.85 s
            // the flight lasts 1.85 s; the spin below adds 180 degrees over that span about the
            // horizontal axis across the direction to the role.
            bezierTime += Time.unscaledDeltaTime / moveCostTime;
            bezierTime = (bezierTime >= 1.0f) ? 1.0f : bezierTime;
            transform.position = CalculateCubicBezierPoint(bezierTime, controlStart, start, end, controlEnd);
            transform.rotation *= Quaternion.AngleAxis(Time.unscaledDeltaTime / moveCostTime * 180.0f, 
                Vector3.Cross(Vector3.up, (controlEnd - transform.position).normalized));
            if (bezierTime >= 1.0f)//flyout state off
            {
                if (isTrigger && game.status == MazeGame.Status.RUNNING)
                    game.ResponseProps(gameObject, cacheEvent);
                animator.SetInteger("AnimState", PROP_HIDE);

                if (mw.type != MazeWidget.Type.PROPS_FLASH)
                {
                    delayPropTime = 35.0f;
                }
			}
		}
	}
}

/*
 * Drives the rig that carries the main camera over a maze. The rig either follows the self role or
 * glides to a requested target, and CorrectionPosition clamps every goal to the maze rectangle.
 * The field of view eases toward a zoom level. The class also floats emoji prefabs above both
 * roles on the game panel, shows an edge flag when the other role is off screen, and plays a
 * snapshot camera clip of that role. Start must run first, because it finds the MazeGame that the
 * other methods read, and Update and InvokeUpdate share one SmoothDamp velocity.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MazeDirector : MonoBehaviour
{
    public enum CameraMode
    {
        LookDown = 0,
        Strabismus = 1
    }

    public Camera mianCamera;
    public Camera snapshotCamera;
    public Camera uiCamera;
    public GameObject gamePanel;
    public MiniMapPanel panel;
    public P2Flag p2Flag;

    // camera
    private CameraMode mode;
    private Vector3 velocity = Vector3.zero;

    // 游戏
    private MazeGame game;

    // 镜头移动
    private bool needMvToTarget = false;
    private Vector3 cacheTarget;

    // emoji
    private GameObject selfEmoji;
    /// <summary>
    /// Seconds left before the self emoji starts its exit animation; the count runs on to -1 before
    /// the emoji is destroyed.
    /// </summary>
    private float selfEmojiKeptT;
    private GameObject p2Emoji;
    private float p2EmojiKeptT;

    // 缩放
    private float targetField = 32.0f;

    void Start()
    {
        game = FindObjectOfType<MazeGame>();

        SetMode(CameraMode.Strabismus);

        if (snapshotCamera != null)
        {
            snapshotCamera.gameObject.SetActive(false);
        }

        if (panel != null)
        {
            panel.gameObject.SetActive(false);
        }

        // The background colour comes from the theme table, indexed by the static
        // MazeGame.themeIndex, and is applied to both cameras.
        mianCamera.backgroundColor = GameRes.themeBkgColor[MazeGame.themeIndex];
        if (snapshotCamera != null)
            snapshotCamera.backgroundColor = GameRes.themeBkgColor[MazeGame.themeIndex];

        // 添加皮肤环境
        GameObject go = Instantiate(Resources.Load(string.Format("{0}{1}/{2}", "prefabs/env", MazeGame.themeIndex, "AddEnv"))) as GameObject;
        // The environment prefab path is built from the theme, so theme 2 loads
        // prefabs/env2/AddEnv; it is placed at this rig's origin with zero world rotation.
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.eulerAngles = Vector3.zero;
        Light light = go.GetComponentInChildren<Light>();
        // At quality level 7, shadows are turned off on the first Light found in the environment's
        // hierarchy.
        if (QualitySettings.GetQualityLevel() == 7)
        {
            light.shadows = LightShadows.None;
        }
    }

    /// <summary>
    /// LookDown sits straight behind and above the rig at a 60° pitch; Strabismus shifts right and
    /// yaws -30°, the same angles the snapshot camera uses.
    /// </summary>
    public void SetMode(CameraMode mode)
    {
        this.mode = mode;
        if (mode == CameraMode.LookDown)
        {
            mianCamera.transform.localPosition = new Vector3(0.0f, 10.0f, -6.0f);
            mianCamera.transform.localEulerAngles = new Vector3(60.0f, 0.0f, 0.0f);
        }
        else if (mode == CameraMode.Strabismus)
        {
            mianCamera.transform.localPosition = new Vector3(3.6f, 8.0f, -6.4f);
            mianCamera.transform.localEulerAngles = new Vector3(45.0f, -30.0f, 0.0f);
        }
    }

    /*
     * 根据底图范围和zoom大小，设置位置安全区
     */
    public Vector3 CorrectionPosition(Vector3 inPos)
    {
        // The rect's y axis is compared against world z throughout this method.
        var rect = game.mazeWay.rect;
        if (mode == CameraMode.LookDown)
        {
            // LookDown pins x to the maze centre, so only z follows the input.
            inPos.x = rect.center.x;

            float minDis = 2.4f;
            // z is hard-clamped 2.4 inside the rect's lower and upper edges, so yMin 0 turns z 1
            // into 2.4; if the rect is shorter than 4.8, the upper clamp wins.
            inPos.z = inPos.z < rect.yMin + minDis ? rect.yMin + minDis : inPos.z;
            inPos.z = inPos.z > rect.yMax - minDis ? rect.yMax - minDis : inPos.z;
        }
        else if (mode == CameraMode.Strabismus)
        {
            // x is soft-clamped: past a 1-unit margin only 30% of the overshoot is kept, so xMin 0
            // and x -2 give 1 + (-3 × 0.3) = 0.1.
            inPos.x = inPos.x < rect.xMin + 1.0f ? rect.xMin + 1.0f + (inPos.x - rect.xMin - 1.0f) * 0.3f : inPos.x;
            inPos.x = inPos.x > rect.xMax - 1.0f ? rect.xMax - 1.0f + (inPos.x - rect.xMax + 1.0f) * 0.3f : inPos.x;
            float minDis = 2.4f;
            inPos.z = inPos.z < rect.yMin + minDis ? rect.yMin + minDis : inPos.z;
            inPos.z = inPos.z > rect.yMax - minDis ? rect.yMax - minDis : inPos.z;
        }

        inPos.y = 0.0f;
        return inPos;
    }

    /// <summary>
    /// Only records the corrected goal; Update performs the glide over later frames.
    /// </summary>
    public void MovetoTarget(Vector3 target)
    {
        cacheTarget = CorrectionPosition(target);
        needMvToTarget = true;
    }

    public void PlaySnapshot(float delayTim = 0.3f)
    {
        // Stopping by name first makes a repeated call restart the clip rather than run two at
        // once; this works because the coroutine is also started by name.
        StopCoroutine("ActiveSnapshot");
        StartCoroutine("ActiveSnapshot", delayTim);
    }

    IEnumerator ActiveSnapshot(float delayTim)
    {
        yield return new MazeWaitForSecond(!game.isSinglePlayer, delayTim);
        panel.Play();
        snapshotCamera.gameObject.SetActive(true);
        // The clip length is read from the layer-0 state of the panel Animator right after Play.
        float len = panel.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
        float tim = 0.0f;
        // For that many unscaled seconds, each frame places the snapshot camera at offset (1,
        // 2.12, -1.8) from the other role.
        while (tim < len)
        {
            var v = game.p2Role.transform.localPosition;
            snapshotCamera.gameObject.transform.position = new Vector3(v.x + 1.0f, v.y + 2.12f, v.z - 1.8f);
            snapshotCamera.gameObject.transform.eulerAngles = new Vector3(45.0f, -30.0f, 0.0f);
            yield return new WaitForEndOfFrame();
            tim += Time.unscaledDeltaTime;
        }

        snapshotCamera.gameObject.SetActive(false);
        panel.Stop();
    }

    /// <summary>
    /// ZoomIn and ZoomOut only set the target; InvokeUpdate eases the field of view toward 28 or
    /// 32.
    /// </summary>
    public void ZoomIn()
    {
        targetField = 28.0f;
    }

    public void ZoomOut()
    {
        targetField = 32.0f;
    }

    /// <summary>
    /// Replaces any emoji already shown for that side, parents the new one to the game panel
    /// keeping its local layout, and gives it 2.4 seconds before its exit animation.
    /// </summary>
    public void publicEmoji(bool isSelf, string emojiPath)
    {
        if (isSelf)
        {
            if (selfEmoji != null)
            {
                DestroyObject(selfEmoji);
            }

            selfEmoji = Instantiate(Resources.Load(emojiPath)) as GameObject;
            selfEmoji.transform.SetParent(gamePanel.transform, false);
            selfEmoji.GetComponent<RectTransform>().position = Vector3.zero;
            selfEmojiKeptT = 2.4f;
        }
        else
        {
            if (p2Emoji != null)
            {
                DestroyObject(p2Emoji);
            }

            p2Emoji = Instantiate(Resources.Load(emojiPath)) as GameObject;
            p2Emoji.transform.SetParent(gamePanel.transform, false);
            p2Emoji.GetComponent<RectTransform>().position = Vector3.zero;
            p2EmojiKeptT = 2.4f;
        }
    }

    void Update()
    {
        if (needMvToTarget)
        {
            // Uses a 0.36 s smooth time and snaps onto the target once within about 0.32 units
            // (squared distance 0.1), which ends the move.
            transform.position = Vector3.SmoothDamp(transform.position, cacheTarget, ref velocity, 0.36f);
            if ((transform.position - cacheTarget).sqrMagnitude <= 0.1f)
            {
                needMvToTarget = false;
                transform.position = cacheTarget;
            }
        }
    }

    public void InvokeUpdate()
    {
        // 镜头跟随自己的角色
        if (game.status == MazeGame.Status.RUNNING)
        {
            Vector3 newPos = CorrectionPosition(game.selfRole.transform.localPosition);
            transform.position = Vector3.SmoothDamp(transform.position, newPos, ref velocity, 0.36f);
        }

        // 屏幕大小
        var size = gamePanel.GetComponent<RectTransform>().rect.size;

        // 更新自己emoji的位置
        if (selfEmoji != null)
        {
            var mePos = game.selfRole.bodyGo.transform.position;
            mePos.y += 0.76f;
            // Viewport coordinates in the 0–1 range are scaled by the panel size, so (0.5, 0.25)
            // on a 1280×720 panel gives (640, 180); the 0.76 raise lifts the emoji above the body.
            mePos = mianCamera.WorldToViewportPoint(mePos);
            mePos.x *= size.x;
            mePos.y *= size.y;
            mePos.z = 0.0f;
            selfEmoji.GetComponent<RectTransform>().anchoredPosition = mePos;

            // The timer counts unscaled time: at 0 the Animator gets AnimState 1, and a second
            // later, at -1, the emoji is destroyed.
            selfEmojiKeptT -= Time.unscaledDeltaTime;
            if (selfEmojiKeptT <= 0)
            {
                selfEmoji.GetComponent<Animator>().SetInteger("AnimState", 1);
                if (selfEmojiKeptT <= -1)
                {
                    DestroyObject(selfEmoji);
                    selfEmoji = null;
                }
            }
        }

        /// 更新敌人emoji的位置
        if (game.p2Role != null)
        {
            var p2Pos = game.p2Role.bodyGo.transform.position;
            var mePos = game.selfRole.bodyGo.transform.position;
            // 敌人与自己太远
            var disVector = mePos - p2Pos;
            // Beyond 10 units the probe point is pulled toward self to exactly 10 units; at
            // distance 25 the lerp factor is 0.4.
            if (disVector.magnitude > 10)
            {
                p2Pos = Vector3.Lerp(mePos, p2Pos, 10 / disVector.magnitude);
            }

            p2Pos = mianCamera.WorldToViewportPoint(p2Pos);

            // A strict 0–1 test on the probe point's viewport position decides whether the other
            // role counts as on screen.
            if (p2Pos.x > 0 && p2Pos.y > 0 && p2Pos.x < 1 && p2Pos.y < 1)
            {
                /** 在镜头范围内 **/
                p2Pos = game.p2Role.bodyGo.transform.position;
                // On screen, the emoji is placed above the real body rather than the probe point,
                // its background is 130 wide, and the flag is hidden.
                p2Pos.y += 0.76f;
                p2Pos = mianCamera.WorldToViewportPoint(p2Pos);
                p2Pos.x *= size.x;
                p2Pos.y *= size.y;
                p2Pos.z = 0.0f;

                if (p2Emoji != null)
                {
                    var emoji = p2Emoji.GetComponent<MazeEmoji>();
                    if (emoji.bkgImg != null)
                    {
                        // 设置背景的背景大小
                        var bkgRect = emoji.bkgImg.GetComponent<RectTransform>();
                        var v = bkgRect.sizeDelta;
                        v.x = 130.0f;
                        bkgRect.sizeDelta = v;
                    }
                }

                p2Flag.Hide();
            }
            else
            {
                // Off screen, the probe's viewport position, with z zeroed, goes to the flag by
                // ref, so any change Show makes also moves the emoji; the background narrows to
                // 100.
                p2Pos.z = 0.0f;
                if (p2Emoji != null)
                {
                    var emoji = p2Emoji.GetComponent<MazeEmoji>();
                    if (emoji.bkgImg != null)
                    {
                        // 设置背景的背景大小
                        var bkgRect = emoji.bkgImg.GetComponent<RectTransform>();
                        var v = bkgRect.sizeDelta;
                        v.x = 100.0f;
                        bkgRect.sizeDelta = v;
                    }
                }

                // The distance passed is the grid-cell Manhattan distance, |Δrow| + |Δcol|, so
                // being 3 rows and 4 columns apart gives 7.
                p2Flag.Show(ref p2Pos, game.p2Role.rolePath,
                    Mathf.Abs(game.selfRole.curPoint.m_Row - game.p2Role.curPoint.m_Row) +
                    Mathf.Abs(game.selfRole.curPoint.m_Col - game.p2Role.curPoint.m_Col),
                    size, p2Emoji != null);
            }

            if (p2Emoji != null)
            {
                p2EmojiKeptT -= Time.unscaledDeltaTime;
                p2Emoji.GetComponent<RectTransform>().anchoredPosition = p2Pos;
                if (p2EmojiKeptT <= 0)
                {
                    var ani = p2Emoji.GetComponent<Animator>();
                    // The exit trigger is set only on an initialized Animator; destruction at -1
                    // happens either way.
                    if (ani.isInitialized)
                    {
                        ani.SetInteger("AnimState", 1);
                    }

                    if (p2EmojiKeptT <= -1)
                    {
                        DestroyObject(p2Emoji);
                        p2Emoji = null;
                    }
                }
            }
        }

        // 缩放镜头处理
        if (mianCamera.fieldOfView != targetField)
        {
            // The field of view moves 32 degrees per unscaled second and snaps once the gap is
            // within one step, so going from 32 to 28 takes 0.125 s.
            var dif = targetField - mianCamera.fieldOfView;
            var mv = Time.unscaledDeltaTime * 32.0f;
            if (Mathf.Abs(dif) > mv)
            {
                mianCamera.fieldOfView += dif > 0 ? mv : -mv;
            }
            else
            {
                mianCamera.fieldOfView = targetField;
            }
        }
    }
}

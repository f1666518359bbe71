using UnityEngine;

/// <summary>
/// One piece of the maze on a cell: floor, wall, trap, prop, coin, floating floor, sentry or the
/// target. A segment prefab holds its widgets at their cells; ReplaceTheme swaps each for the
/// widget of the chosen theme at the same place, numbered by its global row.
/// </summary>
public class MazeWidget : MonoBehaviour
{
    public enum Type
    {
        FLOOR,          // plain floor or scenery: walkable, no effect
        WALL_STATIC,    // blocks its cell
        FLOOR_FLOAT,    // floating floor (MazeWoodFloor) that carries the role
        FLOOR_SLOW,
        FLOOR_FAST,
        TRAP,           // spikeweed, fire floor...: kills while its animation is inside hurtRange
        PROPS_SLOW,
        PROPS_VERTIGO,
        PROPS_BOMB,
        PROPS_FLASH,
        PROPS_FAST,
        PROPS_HELP,
        GOLD,
        Sentry,
        Target
    }

    // Distance within which a floating floor counts as docked next to a place.
    const float DOCK_RANGE = 0.1f;
    // Rows behind and ahead of the player that are on screen.
    const int VIEW_BACK = 5;
    const int VIEW_FRONT = 12;

    public Type type;
    public string loadPath;
    public MazePos m_Pos = new MazePos(0, 0);
    public bool isActive;
    public bool aiFloatIn;
    public bool isReBorn;
    // Running time before the widget's animation starts (MazeCubeRun waits for it); no prefab here sets one.
    public float delayAnim;
    // Normalized animation time window (x..y of each loop) in which a trap hurts.
    public Vector2 hurtRange = new Vector2(0f, 1f);
    public Animator animator;
    // Underside shown at the edges of the track.
    public GameObject bottom;

    private MazeGame game;
    private Collider[] trapColliders;

    void Awake()
    {
        if (animator == null)
            animator = GetComponentInChildren<Animator>();
    }

    void Start()
    {
        game = FindObjectOfType<MazeGame>();
        if (type == Type.TRAP)
        {
            trapColliders = GetComponentsInChildren<Collider>(true);
            UpdateTrap();
            if (game != null)
                game.onInvokeUpdate += UpdateTrap;
        }
    }

    void OnDestroy()
    {
        if (game != null)
        {
            game.onInvokeUpdate -= UpdateTrap;
            game = null;
        }
    }

    // A trap is active, and its colliders can hit, only inside hurtRange of its animation loop. Called every
    // running frame.
    void UpdateTrap()
    {
        bool hurt = true;
        if (animator != null)
        {
            float t = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            t -= Mathf.FloorToInt(t);
            hurt = t >= hurtRange.x && t < hurtRange.y;
        }
        isActive = hurt;
        for (int i = 0; i < trapColliders.Length; i++)
            trapColliders[i].enabled = hurt;
    }

    /// <summary>
    /// True when the widget's row is on screen for a player at playerCell.
    /// </summary>
    public bool IsInVisible(MazePos playerCell)
    {
        int row = Mathf.FloorToInt((transform.position.z + MazeGame.SIZE / 2) / MazeGame.SIZE);
        return row >= playerCell.m_Row - VIEW_BACK && row <= playerCell.m_Row + VIEW_FRONT;
    }

    /// <summary>
    /// Floating floor: a role standing at roleLocalPos can board it now (docked beside it).
    /// </summary>
    public bool TriggerIn(Vector3 roleLocalPos)
    {
        return IsNextTo(roleLocalPos);
    }

    /// <summary>
    /// Floating floor: the role on it can step off to the place at worldPos now.
    /// </summary>
    public bool TriggerOut(Vector3 worldPos)
    {
        return IsNextTo(worldPos);
    }

    /// <summary>
    /// Floating floor: a role riding another floor at roleLocalPos can reach this one now.
    /// </summary>
    public bool TriggerChange(Vector3 roleLocalPos)
    {
        Vector3 pos = transform.position;
        return new Vector2(pos.x - roleLocalPos.x, pos.z - roleLocalPos.z).magnitude <= MazeGame.SIZE + DOCK_RANGE;
    }

    // One cell away from pos along a row or a column.
    bool IsNextTo(Vector3 pos)
    {
        float dx = Mathf.Abs(transform.position.x - pos.x);
        float dz = Mathf.Abs(transform.position.z - pos.z);
        return (dx < DOCK_RANGE && Mathf.Abs(dz - MazeGame.SIZE) < DOCK_RANGE) ||
            (dz < DOCK_RANGE && Mathf.Abs(dx - MazeGame.SIZE) < DOCK_RANGE);
    }

    /// <summary>
    /// Moves the widget under newParent at localPos (the crown onto the winner).
    /// </summary>
    public void ChangeParent(GameObject newParent, Vector3 localPos)
    {
        transform.parent = newParent.transform;
        transform.localPosition = localPos;
    }

    public void SwitchAnimState(int state)
    {
        if (animator != null)
            animator.SetInteger("AnimState", state);
    }

    public void StopParticleSystem()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            ps.Stop();
    }

    public void PlayParticleSystem()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            ps.Play();
    }

    /// <summary>
    /// The animator is ticked here on unscaled time instead of by the engine (the game passes manual true).
    /// </summary>
    public void InvokeUpdate(bool manual)
    {
        if (animator == null)
            return;
        animator.enabled = false;
        animator.Update(Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Sets the widget's cell and prefab name; unless keepPlace, moves it onto that cell of seg.
    /// </summary>
    public void Init(MazePos pos, string loadPath, bool keepPlace, MazeSegment seg)
    {
        m_Pos = pos;
        this.loadPath = loadPath;
        // The name is the widget's network id, the same on both devices.
        name = string.Format("{0}_{1}_{2}", loadPath, pos.m_Row, pos.m_Col);
        if (!keepPlace)
        {
            transform.parent = seg.transform;
            Vector3 lpos = transform.localPosition;
            lpos.x = (pos.m_Col - seg.m_Col / 2f) * MazeGame.SIZE + MazeGame.SIZE / 2;
            lpos.z = (pos.m_Row - seg.m_Row / 2f) * MazeGame.SIZE + MazeGame.SIZE / 2;
            transform.localPosition = lpos;
        }
    }

    /// <summary>
    /// Makes this a bare copy of source inside seg, at the same local place.
    /// </summary>
    public void Init(MazeWidget source, MazeSegment seg)
    {
        transform.parent = seg.transform;
        transform.localPosition = source.transform.localPosition;
        transform.localRotation = source.transform.localRotation;
        transform.localScale = source.transform.localScale;
        name = source.name;
        type = source.type;
        loadPath = source.loadPath;
        m_Pos = source.m_Pos.Copy();
        isActive = source.isActive;
        aiFloatIn = source.aiFloatIn;
        isReBorn = source.isReBorn;
        hurtRange = source.hurtRange;
    }

    public bool IsContainIn(int row, int col)
    {
        return row == m_Pos.m_Row && col == m_Pos.m_Col;
    }

    /// <summary>
    /// Places the theme's version of this widget at the same spot, with its row counted from
    /// startRow. Plain walls and floors go under mazeStaticRoot (their meshes are combined), the
    /// rest beside the segment.
    /// </summary>
    public MazeWidget ReplaceTheme(int theme, int startRow, MazeSegment seg, GameObject mazeStaticRoot)
    {
        GameObject go = Instantiate(Resources.Load(string.Format("{0}{1}/{2}", "prefabs/env", theme, loadPath))) as GameObject;
        MazeWidget mw = go.GetComponent<MazeWidget>();
        go.transform.parent = (mazeStaticRoot != null && mw.IsStatic()) ? mazeStaticRoot.transform : seg.transform.parent;
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;
        go.transform.localScale = transform.localScale;
        mw.aiFloatIn = aiFloatIn;
        mw.Init(new MazePos(m_Pos.m_Row + startRow, m_Pos.m_Col), loadPath, true, seg);

        MazeWoodFloor wood = GetComponent<MazeWoodFloor>();
        MazeWoodFloor newWood = go.GetComponent<MazeWoodFloor>();
        if (wood != null && newWood != null)
            newWood.Init(wood);
        MazeCubeRun cube = GetComponent<MazeCubeRun>();
        MazeCubeRun newCube = go.GetComponent<MazeCubeRun>();
        if (cube != null && newCube != null)
            newCube.Init(cube);
        return mw;
    }

    // Nothing on it moves or animates, so its mesh may be combined and hidden.
    bool IsStatic()
    {
        return (type == Type.WALL_STATIC || type == Type.FLOOR) && animator == null && !isReBorn &&
            GetComponents<MonoBehaviour>().Length == 1;
    }

    public void EnableBottom(bool enable)
    {
        if (bottom != null)
            bottom.SetActive(enable);
    }
}

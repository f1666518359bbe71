/*
 * Builds the playable maze from segment prefabs and answers grid queries on it. CreateEnv either
 * picks an ordered list of segment ids by seeded draws or takes a given list. LoadEnv stacks those
 * segments along z and has each one re-theme its widgets and read them into cells. It then
 * surrounds the maze with decoration segments and merges each static group's meshes. The reborn
 * searches, GetCell, the props scan and UpdateMazeWidgetCell all share cells, reborns, maxRow,
 * maxCol and target.
 */
using UnityEngine;
using System.Collections.Generic;
public class MazeWay : MonoBehaviour
{

    /// <summary>
    /// Set by LoadEnv: the width is the widest segment's column span, and the height is the summed
    /// segment lengths along z.
    /// </summary>
    [HideInInspector] public Rect rect;

    /// <summary>
    /// When not -1, every middle slot of the first CreateEnv loads this segment id.
    /// </summary>
    public int testIndex = -1;

    /// <summary>
    /// A flat row-major grid with index row * maxCol + col, holding one MazeCell per slot, empty
    /// ones included.
    /// </summary>
    [HideInInspector] public List<MazeCell> cells = new List<MazeCell>();
    /// <summary>
    /// Holds one position per cell that contains a reborn widget. OptimizeCells sorts it by row,
    /// then column, and the reborn searches rely on that order.
    /// </summary>
    [HideInInspector] public List<MazePos> reborns = new List<MazePos>();
    public int maxCol;
    public int maxRow;
    public MazeWidget target;
    int themeIndex;

    /// <summary>
    /// kv is never used.
    /// </summary>
    static System.Comparison<MazePos> kv;

    void Start()
    {

    }
    void OnDestroy()
    {
	}

    public void CreateEnv(int randID, int playTimes, int themeIndex, bool isGuide)
    {
        this.themeIndex = themeIndex;
        // Every later draw in this call and in AddEnvironment comes from utils.getRandomBySeed
        // after this seeding.
        utils.setRandomSeed(randID);
        List<List<int>> allSegOrder = new List<List<int>>();
        // For each segment group, the index list 0..n-1 is shuffled by 20 moves that each pull out
        // a random entry and reinsert it at a random spot.
        for (int i = 0; i < MultiRes.allSegs.Count; i++)
        {
            List<int> each = new List<int>(MultiRes.allSegs[i].Count);
            for (int j = 0; j < MultiRes.allSegs[i].Count; j++)
                each.Add(j);

            int k = 20;
            while (k-- > 0)
            {
                int randomOne = utils.getRandomBySeed() % each.Count;
                int oldOne = each[randomOne];
                each.RemoveAt(randomOne);
                each.Insert(utils.getRandomBySeed() % each.Count, oldOne);
            }

            allSegOrder.Add(each);
        }
        List<int> segs = new List<int>();
        // Guide mode has one slot, id 1100. Otherwise slot 0 is 1000, slot 7 is 2000, and slots 1
        // to 6 draw from a group chosen by playTimes.
        int slotCount = isGuide ? 1 : 8;
        int index = 0;
        while (index < slotCount)
        {
            int id = -1;
            int groupIndex = -1;
            if (isGuide)
            {
                id = 1100;
            }
            else if (index == 0)
            {
                id = 1000;
            }
            else if (index == slotCount - 1)
            {
                id = 2000;
            }
            else
            {
                if (playTimes <= 5)
                {
                    groupIndex = 0;
                }
                else if (playTimes < 10)
                {
                    // From 6 to 9 plays, each extra play moves one more middle slot into group 1,
                    // counting back from the last slot; playTimes 8 puts slots 4 to 6 in group 1.
                    if (playTimes == 6)
                    {
                        int[] slotGroups = { 0, 0, 0, 0, 0, 1 };
                        groupIndex = slotGroups[index - 1];
                    }
                    else if (playTimes == 7)
                    {
                        int[] slotGroups = { 0, 0, 0, 0, 1, 1 };
                        groupIndex = slotGroups[index - 1];
                    }
                    else if (playTimes == 8)
                    {
                        int[] slotGroups = { 0, 0, 0, 1, 1, 1 };
                        groupIndex = slotGroups[index - 1];
                    }
                    else if (playTimes == 9)
                    {
                        int[] slotGroups = { 0, 0, 1, 1, 1, 1 };
                        groupIndex = slotGroups[index - 1];
                    }
                }
                else if (playTimes <= 20)
                {
                    int[] slotGroups = { 0, 1, 1, 1, 1, 1 };
                    groupIndex = slotGroups[index - 1];
                }
                else
                {
                    // Slots from floor(8 * (1 - 0.005 * plays)) onward use group 2. For example,
                    // 50 plays gives 6, so only slot 6; the cap of 125 gives 3, so slots 3 to 6;
                    // and 21 plays gives 7, which no middle slot reaches.
                    int cappedPlayTimes = playTimes > 125 ? 125 : playTimes;
                    if (index >= Mathf.FloorToInt(slotCount * (1f - 0.005f * cappedPlayTimes)))
                    {
                        groupIndex = 2;
                    }
                    else if (index <= Mathf.FloorToInt(slotCount * 0.15f))
                    {
                        // Slot 1 (floor(8 * 0.15) = 1) takes group 0 with odds of 7 in 10, and
                        // group 1 otherwise.
                        groupIndex = utils.getRandomBySeed() % 10 < 7 ? 0 : 1;
                    }
                    else
                        groupIndex = 1;
                }

                // The pick comes from the group's remaining shuffled indices and is then removed,
                // so one layout never repeats a group entry.
                id = (utils.getRandomBySeed() % (allSegOrder[groupIndex].Count));
                id = allSegOrder[groupIndex][id];
                allSegOrder[groupIndex].Remove(id);
            }
            // Test mode still consumes the draws above. Because index is incremented first, the
            // first slot is index 1 and the last is slotCount, and in guide mode the single slot
            // becomes 1000.
            if (testIndex != -1)
            {
                index++;
                if (index == 1)
                {
                    segs.Add(1000);
                }
                else if (index == slotCount)
                {
                    segs.Add(2000);
                }
                else
                {
                    segs.Add(testIndex);
                }
            }
            else
            {
                index++;
                if (groupIndex == -1)
                {
                    segs.Add(id);
                }
                else
                {
                    // A group entry expands into its own list of segment ids, so one slot can add
                    // several segments.
                    List<int> addeds = MultiRes.allSegs[groupIndex][id].segs;
                    for (int i = 0; i < addeds.Count; i++)
                        segs.Add(addeds[i]);
                }
            }
        }
        LoadEnv(segs);
    }

    /// <summary>
    /// Places the given ids between 1000 and 2000. Seeding is still needed because AddEnvironment
    /// draws decoration ids.
    /// </summary>
    public void CreateEnv(int randID, int themeIndex, List<int> addSegs)
    {
        this.themeIndex = themeIndex;
        utils.setRandomSeed(randID);
        List<int> segs = new List<int>();
        segs.Add(1000);
        segs.AddRange(addSegs);
        segs.Add(2000);
        LoadEnv(segs);
    }

    private void LoadEnv(List<int> segs)
    {
        // Old objects, cells and reborns are cleared so that cells is rebuilt from nothing, with
        // maxRow and maxCol starting again at zero.
        CleanSelf();
        maxRow = 0;
        maxCol = 0;
        float height = 0;
        float width = 0;
        float fullRow = 0;
        int total = 0;
        GameObject staticRoot = GameObject.Find("MazeStatic");
        List<GameObject> mazeStaticRoots = new List<GameObject>();
        for (int i = 0; i < segs.Count; i++)
        {
            GameObject go = Instantiate(Resources.Load(string.Format("{0}{1}", "prefabs/segs/seg", segs[i]))) as GameObject;
            go.transform.parent = transform;
            MazeSegment ms = go.GetComponent<MazeSegment>();
            total += ms.m_Row;
            Vector3 pos = go.transform.localPosition;
            pos.x = ms.m_Col / 2f * MazeGame.SIZE - 0.18f;
            pos.y = 0;
            // Segments stack end to end along z. A first segment of 10 rows is centered at 5*SIZE
            // - 0.18, and the next one starts at 10*SIZE.
            pos.z = width + ms.m_Row * MazeGame.SIZE / 2f - 0.18f;
            width += ms.m_Row * MazeGame.SIZE;
            go.transform.localPosition = pos;
            GameObject mazeStaticRoot = null;
            // Every three consecutive segments share one MazeStatic root. Its curSize spans from
            // the end of the previous group (height) to the end of the latest segment (width), so
            // segments 3 to 5 form group 1, which begins where segment 2 ends.
            if (i / 3 >= mazeStaticRoots.Count)
            {
                mazeStaticRoot = new GameObject(string.Format("MazeStatic{0}", mazeStaticRoots.Count));
                mazeStaticRoot.transform.SetParent(staticRoot.transform);
                mazeStaticRoot.transform.position = Vector3.zero;
                mazeStaticRoot.layer = staticRoot.layer;
                MazeStatic mazeStatic = mazeStaticRoot.AddComponent<MazeStatic>();
                mazeStatic.curSize.x = height;
                mazeStatic.curSize.y = width;
                height = mazeStatic.curSize.y;
                mazeStaticRoots.Add(mazeStaticRoot);
            }
            else
            {
                mazeStaticRoot = mazeStaticRoots[i / 3];
                MazeStatic mazeStatic = mazeStaticRoot.GetComponent<MazeStatic>();
                mazeStatic.curSize.y = width;
                height = mazeStatic.curSize.y;
            }
            
            // maxRow still holds the rows of the earlier segments, which is this segment's first
            // absolute row. ReplaceTheme has to run before ReadCells, because ReadCells reads the
            // widgets that ReplaceTheme collected.
            ms.ReplaceTheme(themeIndex, maxRow, mazeStaticRoot);
            ms.ReadCells(ref cells, ref reborns, maxRow);

            fullRow = (ms.m_Col * MazeGame.SIZE) > fullRow ? ms.m_Col * MazeGame.SIZE : fullRow;
            // The last segment's column count wins, and GetCell uses it as the stride for every
            // row.
            maxCol = ms.m_Col;
            maxRow += ms.m_Row;
            DestroyImmediate(ms.gameObject);
        }
        rect = new Rect(-0.18f, -0.18f, fullRow, width);
        OptimizeCells();
        int row = 0, rowIndex=0;
        // Decoration is placed every 12 maze rows while row < maxRow + 10; maxRow 50 gives rows 0
        // through 60. Every three steps share a root, reusing segment roots by index and creating
        // new ones beyond them. New roots have no MazeStatic, so their shadows are switched off
        // below.
        for (; row < maxRow + 10; row += 12)
        {
            GameObject mazeStaticRoot = null;
            if (rowIndex / 3 >= mazeStaticRoots.Count)
            {
                mazeStaticRoot = new GameObject(string.Format("MazeStatic{0}", mazeStaticRoots.Count));
                mazeStaticRoot.transform.SetParent(staticRoot.transform);
                mazeStaticRoot.transform.position = Vector3.zero;
                mazeStaticRoot.layer = staticRoot.layer;
                mazeStaticRoots.Add(mazeStaticRoot);
            }
            else
            {
                mazeStaticRoot = mazeStaticRoots[rowIndex / 3];
            }
            rowIndex++;

            Vector3 pos = Vector3.zero;
            pos.x = maxCol / 2f * MazeGame.SIZE - 0.18f - maxCol * MazeGame.SIZE - MazeGame.SIZE * 2;
            pos.y = -1.6f;
            pos.z = 1.98f + row * MazeGame.SIZE;
            AddEnvironment(pos, mazeStaticRoot);
            pos.y = -1.9f;
            pos.x = maxCol / 2f * MazeGame.SIZE - 0.18f - 2*maxCol * MazeGame.SIZE;
            AddEnvironment(pos, mazeStaticRoot);
            // Past the last maze row, such as row 60 when maxRow is 50, an extra piece also covers
            // the maze's own columns.
            if (row > maxRow)
            {
                pos.y = -1.6f;
                pos.x = maxCol / 2f * MazeGame.SIZE - 0.18f ;
                AddEnvironment(pos, mazeStaticRoot);
            }
            {
                // This block runs on every step and places the right-hand piece maxCol*SIZE + SIZE
                // beyond the segments' x offset.
                pos.y = -1.6f;
                pos.x = maxCol / 2f * MazeGame.SIZE - 0.18f + maxCol * MazeGame.SIZE + MazeGame.SIZE;
                AddEnvironment(pos, mazeStaticRoot);
            }
        }

        for (int t = 0; t < mazeStaticRoots.Count; t++)
        {
            GameObject final = mazeStaticRoots[t];
            // Each root gets one mesh drawn with its first child renderer's material. Child meshes
            // are baked in world space through localToWorldMatrix, and their objects are
            // deactivated so that only the combined renderer shows.
            Material m = final.GetComponentInChildren<MeshRenderer>().sharedMaterial;
            MeshFilter[] meshFilters = final.GetComponentsInChildren<MeshFilter>();
            CombineInstance[] combine = new CombineInstance[meshFilters.Length];
            for (int i = 0; i < meshFilters.Length; i++)
            {
                combine[i].mesh = meshFilters[i].sharedMesh;
                combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
                meshFilters[i].gameObject.active = false;
            }
            MeshFilter mf = final.AddComponent<MeshFilter>();
            mf.mesh = new Mesh();
            final.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true, true);
            MeshRenderer mr = final.AddComponent<MeshRenderer>();
            mr.sharedMaterial = m;
            // Only roots that carry MazeStatic keep shadows, and MazeStatic.Update toggles those
            // shadows each frame.
            if (final.GetComponent<MazeStatic>() == null)
            {
                mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                mr.receiveShadows = false;
            }
        }
    }

    /// <summary>
    /// Loads decoration prefab 3000 plus a seeded draw modulo 10, re-themes its widgets into
    /// mazeStatic, then destroys the loaded segment object.
    /// </summary>
    void AddEnvironment(Vector3 pos, GameObject mazeStatic)
    {
        GameObject go = Instantiate(Resources.Load(string.Format("{0}{1}", "prefabs/segs/seg", 3000 + utils.getRandomBySeed() % 10))) as GameObject;
        go.transform.parent = transform;
        go.transform.localPosition = pos;
        MazeSegment ms = go.GetComponent<MazeSegment>();
        ms.ReplaceTheme(themeIndex, 0, mazeStatic);
        DestroyImmediate(ms.gameObject);
    }

    public void CleanSelf()
    {
        // GetComponentsInChildren includes this object, so the only survivors are objects named
        // exactly MazeWay, MazeStatic or MazeDynamic. Their children, such as MazeStatic0, are
        // still destroyed.
        Transform[] allChildTr = GetComponentsInChildren<Transform>();
        foreach (Transform tr in allChildTr)
        {
            if (tr.name != "MazeWay" && tr.name != "MazeStatic" && tr.name != "MazeDynamic")
            {
                DestroyObject(tr.gameObject);
            }
        }

        cells.Clear();
        reborns.Clear();
    }

    public void OptimizeCells()
    {
        MazeWidget[] widgets = GetComponentsInChildren<MazeWidget>();
        // Sorts ascending by row, then column; for example, (3,1), (1,4), (1,2) becomes (1,2),
        // (1,4), (3,1).
        reborns.Sort((MazePos l, MazePos r) =>
        {
            if (l.m_Row > r.m_Row || (l.m_Row == r.m_Row && l.m_Col > r.m_Col))
            {
                return 1;
            }
            else if (l.m_Row == r.m_Row && l.m_Col == r.m_Col)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        });
        for (int i = 0; i < widgets.Length; i++)
        {
            MazePos mp = widgets[i].m_Pos;
            if (widgets[i].type == MazeWidget.Type.Target) { target = widgets[i]; }
            // A widget's bottom is hidden when the cells at row - 1, to its right and to its left
            // all hold widgets. Empty or off-grid cells count as open.
            if (GetCell(mp.m_Row - 1, mp.m_Col, true) != null &&
                GetCell(mp.m_Row, mp.m_Col + 1, true) != null &&
                GetCell(mp.m_Row, mp.m_Col - 1, true) != null)
            {
                widgets[i].EnableBottom(false);
            }
        }
    }

    public MazeCell GetCell(int row, int col, bool nullEmpty = true)
    {
        // The column check is needed because the flat index wraps: with maxCol 10, (2, -1) gives
        // 19, which is cell (1, 9).
        int pos = row * maxCol + col;
        if (col < maxCol && col >= 0 && pos >= 0 && pos < cells.Count)
        {
            // When nullEmpty is set, an existing but empty cell also reads as null.
            return cells[pos].widgets.Count <= 0 && nullEmpty ? null : cells[pos];
        }
        return null;
    }

    public void UpdateMazeWidgetCell(MazeWidget mw)
    {
        // Moves the widget from its recorded cell to the cell under its world position, using col
        // = floor((x + 0.18) / SIZE), so x = 3*SIZE - 0.18 gives column 3. An off-grid position
        // still updates m_Pos, but the widget joins no cell.
        Vector3 pos = mw.transform.position;
        MazeCell mc = GetCell(mw.m_Pos.m_Row, mw.m_Pos.m_Col, false);
        if (mc != null && mc.widgets.Contains(mw))
        {
            mc.widgets.Remove(mw);
        }
        mw.m_Pos.m_Col = Mathf.FloorToInt((pos.x + 0.18f) / MazeGame.SIZE);
        mw.m_Pos.m_Row = Mathf.FloorToInt((pos.z + 0.18f) / MazeGame.SIZE);
        mc = GetCell(mw.m_Pos.m_Row, mw.m_Pos.m_Col, false);
        if (mc != null && !mc.widgets.Contains(mw))
        {
            mc.widgets.Add(mw);
        }
    }

    public void ActiveReborn(MazePos curPos)
    {
        // Activates each inactive reborn at or behind the current row.
        for (int j = 0; j < reborns.Count; j++)
        {
            //有影响
            if (reborns[j].m_Row <= curPos.m_Row)
            {
                MazeReborn mr = GetCell(reborns[j].m_Row, reborns[j].m_Col, true).TriggerReborn();
                if (mr != null && !mr.isActive())
                {
                    mr.ActiveReborn();
                }
            }
        }
    }

    public MazePos FindReborn(MazePos curPos, bool isHost)
    {
        // The host search starts at index 0 and other searches at 1. The start entry is returned
        // when no active entry is closer, even if that entry is itself inactive.
        int i = isHost ? 0 : 1;
        for (int j = i; j < reborns.Count; j++)
        {
            MazeReborn mr = GetCell(reborns[j].m_Row, reborns[j].m_Col, true).TriggerReborn();
            if (mr != null && mr.isActive())
            {
                // The nearest active entry by row wins, and on equal distance the later index
                // wins. For example, at curPos row 10 with active reborns at rows 6 and 14, row 14
                // is picked.
                if (Mathf.Abs(reborns[j].m_Row - curPos.m_Row) < Mathf.Abs(reborns[i].m_Row - curPos.m_Row) ||
                    (Mathf.Abs(reborns[j].m_Row - curPos.m_Row) == Mathf.Abs(reborns[i].m_Row - curPos.m_Row) && i < j))
                {
                    i = j;
                }
            }
        }
        return reborns[i].Copy();
    }

    public MazePos EggFindReborn(MazePos curPos, MazePos farPos)
    {
        // Works like the non-host FindReborn but filters by rows up to farPos instead of by
        // activity, falling back to reborns[1].
        int i = 1;
        for (int j = i; j < reborns.Count; j++)
        {
            //有影响
            if (reborns[j].m_Row <= farPos.m_Row)
            {
                if (Mathf.Abs(reborns[j].m_Row - curPos.m_Row) < Mathf.Abs(reborns[i].m_Row - curPos.m_Row) ||
                    (Mathf.Abs(reborns[j].m_Row - curPos.m_Row) == Mathf.Abs(reborns[i].m_Row - curPos.m_Row) && i < j))
                {
                    i = j;
                }
            }
        }
        return reborns[i].Copy();
    }

    public MazePos FindNextReborn(MazePos curPos)
    {
        int index = -1;
        for (int j = 0; j < reborns.Count; j++)
        {
            if (reborns[j].m_Row > curPos.m_Row)
            {
                // Finds the nearest reborn strictly ahead by row; on ties the first one found is
                // kept, which after sorting is the lowest column. With none ahead, it returns
                // target's position, or null if there is no target.
                if (index == -1 ||
                    (index != -1 && reborns[j].m_Row < reborns[index].m_Row))
                {
                    index = j;
                }
            }
        }
        return index == -1 ? (target == null ? null : target.m_Pos.Copy()) : reborns[index].Copy();
    }

    public MazePos Find12UnitCloseProps(MazePos myPos)
    {
        // Scans rows from two behind to twelve ahead, stopping before maxRow. Rows below 0 give a
        // negative index, so GetCell returns null for them. The first non-empty cell other than
        // myPos whose TriggerProps is true wins, and the result is null when there is none.
        for (int i = myPos.m_Row - 2; i <= myPos.m_Row + 12 && i < maxRow; i++)
        {
            for (int j = 0; j < maxCol; j++)
            {
                MazeCell mc = GetCell(i, j, true);
                if (mc != null)
                {
                    if (!(myPos.m_Row == i && myPos.m_Col == j))
                    {
                        if (mc.TriggerProps())
                            return new MazePos(i, j);
                    }
                }
            }
        }
        return null;
    }
}

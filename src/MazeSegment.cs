/*
 * Builds and converts one rectangular block of maze widgets. In the editor, CreateSegment fills an
 * m_Row by m_Col grid with random floor prefabs, and InsertOne adds a single piece.
 * SimpleGameObject copies the widgets onto bare objects. During loading, MazeWay calls
 * ReplaceTheme, which swaps each widget for a themed one and, only while playing, records the
 * replacements in childs. ReadCells then turns childs into grid cells, so ReplaceTheme has to run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class MazeSegment : MonoBehaviour
{
    [HideInInspector]
    public int themeIndex;
    [HideInInspector] public int m_Col = 10;
    [HideInInspector] public int m_Row = 10;

    /// <summary>
    /// Filled only by ReplaceTheme while playing and never cleared here. ReadCells reads nothing
    /// else, so a call made in edit mode yields only empty cells.
    /// </summary>
    List<MazeWidget> childs = new List<MazeWidget>();

    public void CreateSegment()
    {
        // Existing widgets are removed first, so calling this again rebuilds the grid instead of
        // stacking a second one on top.
        MazeWidget[] widgets = GetComponentsInChildren<MazeWidget>();
        foreach (MazeWidget widget in widgets)
        {
            DestroyImmediate(widget.gameObject);
        }

        for (int i = 0; i < m_Row; i++)
        {
            for (int j = 0; j < m_Col; j++)
            {
                string wgtType = string.Empty;
                // Random.Range with int bounds excludes the upper bound, so this gives 0 or 1, and
                // each tile is light or dark with even odds.
                if (Random.Range(0, 2) % 2 == 1)
                    wgtType = "lightFloor";
                else
                    wgtType = "darkFloor";

                // The path comes from the theme and type; for example, themeIndex 2 and lightFloor
                // give prefabs/env2/lightFloor.
                GameObject go = Instantiate(Resources.Load(string.Format("{0}{1}/{2}", "prefabs/env", themeIndex, wgtType))) as GameObject;
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.GetComponent<MazeWidget>().Init(new MazePos(i, j), wgtType, false, this);
            }
        }
    }

    public void ReadCells(ref List<MazeCell> cells, ref List<MazePos> reborns, int startRow)
    {
        // Rows are offset by startRow so that cell rows are absolute across the whole maze. Cells
        // are appended row by row, which is the row-major order that MazeWay.GetCell indexes.
        for (int i = startRow; i < startRow + m_Row; i++)
        {
            for (int j = 0; j < m_Col; j++)
            {
                bool bRebornFlag = false;
                MazeCell mc = new MazeCell();
                for (int k = 0; k < childs.Count; k++)
                {
                    if (childs[k].IsContainIn(i, j))
                    {
                        mc.widgets.Add(childs[k]);

                        // A cell holding several reborn widgets records its position only once.
                        if (!bRebornFlag && childs[k].isReBorn)
                        {
                            reborns.Add(new MazePos(i, j));
                            bRebornFlag = true;
                        }
                    }
                }
                cells.Add(mc);
            }
        }
    }

    public GameObject SimpleGameObject()
    {
        MazeWidget[] widgets = GetComponentsInChildren<MazeWidget>();
        GameObject singleSegment = new GameObject();
        MazeSegment ms = singleSegment.AddComponent<MazeSegment>();
        ms.m_Col = m_Col;
        ms.m_Row = m_Row;
        ms.themeIndex = themeIndex;
        // The copy becomes a sibling of this segment, and this segment and its widgets stay in
        // place.
        singleSegment.transform.parent = transform.parent;

        foreach (MazeWidget widget in widgets)
        {
            GameObject go = new GameObject();
            MazeWidget mw = go.AddComponent<MazeWidget>();
            mw.Init(widget, ms);
            MazeWoodFloor mwood = widget.GetComponent<MazeWoodFloor>();
            if (mwood != null)
            {
                // These two component types are the only extras carried over to each copy.
                MazeWoodFloor mwoodNew = go.AddComponent<MazeWoodFloor>();
                mwoodNew.Init(mwood);
            }
            MazeCubeRun mcr = widget.GetComponent<MazeCubeRun>();
            if (mcr != null)
            {
                MazeCubeRun mcrNew = go.AddComponent<MazeCubeRun>();
                mcrNew.Init(mcr);
            }
        }

        return singleSegment;
    }

    public GameObject InsertOne(MazePos pos, string str)
    {
        GameObject go = Instantiate(Resources.Load(string.Format("{0}{1}/{2}", "prefabs/env", themeIndex, str))) as GameObject;
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.GetComponent<MazeWidget>().Init(pos.Copy(), str, false, this);
        return go;
    }

    public void ReplaceTheme(int themeIndex, int startRow = 0, GameObject mazeStatic = null)
    {
        this.themeIndex = themeIndex;
        MazeWidget[] widgets = GetComponentsInChildren<MazeWidget>();
        // The widget array is gathered before the loop, so destroying each old widget right after
        // its ReplaceTheme call skips none of them, in play mode and in the editor alike.
        for (int i = 0; i < widgets.Length; i++)
        {
            if (Application.isPlaying)
            {
                MazeWidget mw = widgets[i].ReplaceTheme(themeIndex, startRow, this, mazeStatic);
                childs.Add(mw);
            }
            else
            {
                widgets[i].ReplaceTheme(themeIndex, startRow, this, mazeStatic);
            }

            DestroyImmediate(widgets[i].gameObject);
        }
    }
    void OnDrawGizmos()
    {
        Vector3 origin = transform.position;
        for (int i = 0; i < m_Row; i++)
        {
            // Draws one wire cell per grid slot around the segment origin. With m_Row 10, row 0 is
            // centered at origin.z - 5*SIZE + 0.18 and row 9 at origin.z + 4*SIZE + 0.18.
            float z = origin.z + (i - m_Row / 2.0f) * MazeGame.SIZE + 0.18f;
            for (int j = 0; j < m_Col; j++)
            {
                float x = origin.x + (j - m_Col / 2.0f) * MazeGame.SIZE + 0.18f;
                Gizmos.DrawWireCube(new Vector3(x, origin.y, z), new Vector3(MazeGame.SIZE, 1f, MazeGame.SIZE));
            }
        }
    }
}

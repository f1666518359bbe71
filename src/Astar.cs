/*
 * Runs an A* search for a four-way path between two maze cells, entering only cells that CanWalk
 * accepts. FindPath keeps an open list that it scans linearly, a closed set of keys, and a map
 * from each key to the single AstarPoint made for that cell, so a shorter route found later
 * updates that point in place. Following ParentPoint from the returned end leads back to start,
 * whose parent is set to null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* over the maze cells in four directions. A cell is passable when it holds widgets and
/// neither a wall nor a floating floor (MazeCell.TriggerMove(false)).
/// </summary>
public class Astar
{
    private static readonly int[] dx = { 0, 1, 0, -1 };
    private static readonly int[] dy = { 1, 0, -1, 0 };

    private MazeWay mazeWay;

    public Astar(MazeWay mazeWay)
    {
        this.mazeWay = mazeWay;
    }

    bool CanWalk(int x, int y)
    {
        MazeCell cell = mazeWay.GetCell(y, x, true);
        return cell != null && cell.TriggerMove(false);
    }

    /// <summary>
    /// Returns the end point linked back to start through ParentPoint, or null when the end
    /// cannot be reached.
    /// </summary>
    public AstarPoint FindPath(AstarPoint start, AstarPoint end)
    {
        // An end that cannot be entered is rejected at once, rather than after every reachable
        // cell has been searched.
        if (!CanWalk(end.X, end.Y))
            return null;

        Dictionary<int, AstarPoint> known = new Dictionary<int, AstarPoint>();
        HashSet<int> closed = new HashSet<int>();
        List<AstarPoint> open = new List<AstarPoint>();

        start.G = 0;
        start.H = Mathf.Abs(end.X - start.X) + Mathf.Abs(end.Y - start.Y);
        start.ParentPoint = null;
        open.Add(start);
        known[Key(start.X, start.Y)] = start;

        while (open.Count > 0)
        {
            int best = 0;
            for (int i = 1; i < open.Count; i++)
            {
                // When two points have equal F, the one with the lower H (nearer to end) is taken.
                if (open[i].F < open[best].F || (open[i].F == open[best].F && open[i].H < open[best].H))
                    best = i;
            }
            AstarPoint cur = open[best];
            open.RemoveAt(best);
            if (cur.X == end.X && cur.Y == end.Y)
                return cur;
            closed.Add(Key(cur.X, cur.Y));

            for (int d = 0; d < 4; d++)
            {
                int x = cur.X + dx[d];
                int y = cur.Y + dy[d];
                int key = Key(x, y);
                if (!CanWalk(x, y) || closed.Contains(key))
                    continue;

                AstarPoint next;
                if (!known.TryGetValue(key, out next))
                {
                    next = new AstarPoint(x, y);
                    next.H = Mathf.Abs(end.X - x) + Mathf.Abs(end.Y - y);
                    next.G = cur.G + 1;
                    next.ParentPoint = cur;
                    known[key] = next;
                    open.Add(next);
                }
                else if (cur.G + 1 < next.G)
                {
                    next.G = cur.G + 1;
                    next.ParentPoint = cur;
                }
            }
        }
        return null;
    }

    int Key(int x, int y)
    {
        // Flattens a cell to one int; for example, with maxCol 10, x 3 and y 2 give 23.
        return y * mazeWay.maxCol + x;
    }
}

/*
 * Holds the widgets on one maze cell and answers queries by scanning the widgets list in order.
 * Queries that return a widget give the first match, so list order decides when several qualify.
 * An empty list gives false or null for every query except TriggerMove, which treats an empty cell
 * as walkable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class MazeCell
{
    public List<MazeWidget> widgets = new List<MazeWidget>();

    //MC斜坡
    public bool TriggerZoomIn()
    {
        // This returns false no matter what widgets the cell holds.
        bool result = false;
        return result;
    }

    //墙壁
    public bool TriggerWall()
    {
        for (int i = 0; i < widgets.Count; i++)
        {
            MazeWidget.Type widType = widgets[i].type;
            // Any static wall makes the cell a wall.
            if(widType == MazeWidget.Type.WALL_STATIC)
            {
                return true;
            }
        }
        return false;
    }

    //地板
    public bool TriggerMove(bool excludeFloat = false)
    {
        // The cell is walkable unless it holds a static wall, or a floating floor when
        // excludeFloat is false. For example, a cell holding only FLOOR_FLOAT gives false for
        // TriggerMove() and true for TriggerMove(true).
        bool isEmptyOrProps = true;
        for (int i = 0; isEmptyOrProps && i < widgets.Count; i++)
        {
            MazeWidget.Type widType = widgets[i].type;
            if (widType == MazeWidget.Type.WALL_STATIC)
            {
                isEmptyOrProps = false;
                break;
            }
            else if(!excludeFloat && widType == MazeWidget.Type.FLOOR_FLOAT)
            {
                isEmptyOrProps = false;
                break;
            }
        }
        return isEmptyOrProps;
    }

	//道具
    public bool TriggerProps()
    {
        bool result = false;
        for (int i = 0; i < widgets.Count; i++)
        {
            MazeWidget.Type widType = widgets[i].type;
            // Any of these seven widget types, gold included, counts as a pickup.
            switch (widType)
            {
                case MazeWidget.Type.PROPS_SLOW:
                case MazeWidget.Type.PROPS_VERTIGO:
                case MazeWidget.Type.PROPS_BOMB:
                case MazeWidget.Type.GOLD:
                case MazeWidget.Type.PROPS_FLASH:
                case MazeWidget.Type.PROPS_FAST:
                case MazeWidget.Type.PROPS_HELP:
                result = true;
                break;
            }
        }
        return result;
    }

    //哨兵
    public bool TriggerSentry()
    {
        for (int i = 0; i < widgets.Count; i++)
        {
            MazeWidget.Type widType = widgets[i].type;
            if (widType == MazeWidget.Type.Sentry)
            {
                return true;
            }
        }
        return false;
    }

    //悬浮地块
    public MazeWidget TriggerFloat()
    {
        for (int i = 0; i < widgets.Count; i++)
        {
            MazeWidget.Type widType = widgets[i].type;
            if (widType == MazeWidget.Type.FLOOR_FLOAT)
            {
                // This returns the MazeWidget component found on that widget's GameObject.
                return widgets[i].GetComponent<MazeWidget>();
            }
        }
        return null;
    }

    //AIFloat 回到此点
    public MazeWidget TriggerAIFloatIn()
    {
        for (int i = 0; i < widgets.Count; i++)
        {
            // The first widget flagged aiFloatIn is the return point.
            if (widgets[i].aiFloatIn)
            {
                return widgets[i];
            }
        }
        return null;
    }

    //Spikeweed: the cell's trap and the animation window in which it hurts
    public MazeWidget TriggerSpikeweed(out Vector2 range)
    {
        for (int i = 0; i < widgets.Count; i++)
        {
            if (widgets[i].type == MazeWidget.Type.TRAP)
            {
                // The trap's hurtRange is passed out with it. With no trap, range is Vector2.zero
                // and null is returned.
                range = widgets[i].hurtRange;
                return widgets[i];
            }
        }
        range = Vector2.zero;
        return null;
    }

    //MC Block Trigger Active
    public bool TriggerActive()
    {
        for (int i = 0; i < widgets.Count; i++)
        {
            // One active widget is enough to mark the cell active.
            if (widgets[i].isActive)
            {
                return true;
            }
        }
        return false;
    }

    //远古碑点
    public MazeReborn TriggerReborn()
    {
        for (int i = 0; i < widgets.Count; i++)
        {
            if (widgets[i].isReBorn)
            {
                // This gives the MazeReborn component of the first widget flagged isReBorn, or
                // null if that object has none.
                return widgets[i].GetComponent<MazeReborn>();
            }
        }
        return null;
    }
}

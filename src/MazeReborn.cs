/*
 * Marks a reborn spot as active through its widget's animator, where AnimState 1 means active;
 * before Start finds the widget, isActive returns false and ActiveReborn does nothing.
 */
using UnityEngine;

public class MazeReborn : MonoBehaviour
{
    MazeWidget mw;
    void Start()
    {
        mw = GetComponent<MazeWidget>();
    }

    public bool isActive()
    {
        if (mw != null)
        {
            return (mw.animator.GetInteger("AnimState") == 1);
        }
        return false;
    }

    public void ActiveReborn()
    {
        if (mw != null)
        {
            mw.animator.SetInteger("AnimState", 1);
        }
    }

}

using UnityEngine;

/// <summary>
/// Turns the finger (or mouse) into swipe arrows. A swipe is reported as soon as
/// the held finger has travelled far enough, and again for each further swipe while held; lifting
/// the finger reports TouchFinished. Its owner calls InvokeUpdate every running frame.
/// </summary>
public class TouchBase : MonoBehaviour
{
    public enum ArrowType
    {
        NULL = 0,
        Up = 1,
        Right = 2,
        Down = 3,
        Left = 4
    }

    public enum TouchBaseType
    {
        TouchBegan,
        TouchMoved,
        TouchFinished
    }

    public delegate void OnArrowTap(TouchBaseType touchType, ArrowType arrowType, Vector3 touchPos);
    public delegate void OnTouch(int index, TouchBaseType touchType, Vector3 touchPos);

    // Travel, as a share of the screen width, that makes a swipe.
    public float swipeRate = 0.05f;

    private OnArrowTap arrowTapFunc;
    private OnTouch touchFunc;
    private bool touching;
    private Vector3 startPos;

    public void RegistArrowTapFunc(OnArrowTap func)
    {
        arrowTapFunc -= func;
        arrowTapFunc += func;
    }

    public void RegistTouchFunc(OnTouch func)
    {
        touchFunc -= func;
        touchFunc += func;
    }

    /// <summary>
    /// Reads the input state, so calling it twice in one frame reports nothing new.
    /// </summary>
    public void InvokeUpdate()
    {
        bool down;
        Vector3 pos;
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            pos = touch.position;
            down = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
        }
        else
        {
            pos = Input.mousePosition;
            down = Input.GetMouseButton(0);
        }

        if (down && !touching)
        {
            touching = true;
            startPos = pos;
            if (touchFunc != null)
                touchFunc(0, TouchBaseType.TouchBegan, pos);
        }
        else if (down)
        {
            ArrowType arrow = Swipe(pos);
            if (arrow != ArrowType.NULL)
            {
                startPos = pos;
                if (arrowTapFunc != null)
                    arrowTapFunc(TouchBaseType.TouchMoved, arrow, pos);
            }
            if (touchFunc != null)
                touchFunc(0, TouchBaseType.TouchMoved, pos);
        }
        else if (touching)
        {
            touching = false;
            if (touchFunc != null)
                touchFunc(0, TouchBaseType.TouchFinished, pos);
            // A flick too quick to be seen while held still counts.
            ArrowType arrow = Swipe(pos);
            if (arrow != ArrowType.NULL && arrowTapFunc != null)
                arrowTapFunc(TouchBaseType.TouchFinished, arrow, pos);
        }
    }

    // The dominant direction of the travel since startPos, or NULL when it is too short.
    ArrowType Swipe(Vector3 pos)
    {
        Vector3 delta = pos - startPos;
        if (Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y)) < Screen.width * swipeRate)
            return ArrowType.NULL;
        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            return delta.x > 0 ? ArrowType.Right : ArrowType.Left;
        return delta.y > 0 ? ArrowType.Up : ArrowType.Down;
    }
}

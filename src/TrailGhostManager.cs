using UnityEngine;

/// <summary>
/// While switched on, leaves a fading TrailGhost copy of the role's body every interval seconds.
/// </summary>
public class TrailGhostManager : MonoBehaviour
{
    [HideInInspector]
    public bool beActived;

    private float interval;
    private float waitTime;
    private Transform ghostParent;
    private MazeRole role;

    void Start()
    {
        role = GetComponent<MazeRole>();
    }

    /// <summary>
    /// Ghosts are placed under ghostParent so they stay where they were left.
    /// </summary>
    public void SwitchGhost(bool on, float interval, Transform ghostParent)
    {
        beActived = on;
        this.interval = interval;
        this.ghostParent = ghostParent;
        waitTime = 0;
    }

    void Update()
    {
        if (!beActived)
            return;

        waitTime -= Time.deltaTime;
        if (waitTime <= 0)
        {
            waitTime = interval;
            GameObject go = new GameObject("TrailGhost");
            go.transform.parent = ghostParent;
            go.AddComponent<TrailGhost>().Init(role.bodyGo.transform);
        }
    }
}

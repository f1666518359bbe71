/*
 * Each frame, turns shadow casting on its mesh renderer on or off, depending on whether the
 * MazeDirector's z lies near the curSize z-range that MazeWay.LoadEnv assigns.
 */
using UnityEngine;

public class MazeStatic : MonoBehaviour
{
    MazeDirector md;
    MeshRenderer myRender;
    public Vector2 curSize = Vector2.zero;
    // Use this for initialization
    void Start()
    {
        md = FindObjectOfType<MazeDirector>();
        myRender = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (myRender != null)
        {
            float z = md.transform.position.z;
            // For example, with curSize (0, 12) and z 13, 10.88 < 12, so shadows are on; at z 15
            // the value is 12.88, so shadows are off.
            if (z - 2.12f < curSize.y && z + 3.6f > curSize.x)
            {
                myRender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;

            }
            else
            {
                myRender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
    }
}

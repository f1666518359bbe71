/*
 * Rolls a sphere in a straight line. Each frame it moves mvSpeed times deltaTime along direct and
 * spins by the angle that covers that distance, about the horizontal axis perpendicular to travel.
 * Direction comes from targetGO at Start when one is set, otherwise from direct normalized.
 */
using UnityEngine;

public class SphereMove : MonoBehaviour
{
    public GameObject targetGO;
    public float mvSpeed = 10.0f;
    public float radius = -1.0f;
    public Vector3 direct = Vector3.zero;

    void Start()
    {
        // -1 means use half the mesh's x size.
        if(radius == -1.0f)
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            radius = mf.mesh.bounds.size.x * 0.5f;
        }

        if (targetGO != null)
        {
            // The direction is fixed at Start, so later target movement is not followed.
            direct = (targetGO.transform.position - transform.position).normalized;
        }
        else
        {
            direct = direct.normalized;
        }
    }

    // Update is called once per frame
    void Update()
    {
        float distance = Time.deltaTime * mvSpeed;
        transform.position = transform.position + direct * distance;
        // Distance divided by radius is the roll angle in radians, written here in degrees. For
        // example, radius 0.5 and distance 0.1 give 0.2 rad, about 11.46 degrees.
        float angle = distance / (Mathf.PI * radius) * 180.0f;
        // The spin is composed on the right of the current rotation each frame.
        transform.rotation = transform.rotation * (Quaternion.AngleAxis(angle, Vector3.Cross(Vector3.up, direct)));
    }
}

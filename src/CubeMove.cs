/*
 * Rolls a child cube across the ground by tipping it 90 degrees over one of its bottom edges at a
 * time. It follows mtList entries in order and loops back to the first. StartMove resets both
 * transforms to the saved start and restarts NextStep. Each NextStep run performs one tip and then
 * starts a new instance of itself. This object acts as the pivot: it moves onto the edge to rotate
 * about, while the child is held at its world position, so rotating this object swings the cube
 * about that edge. After each tip both are snapped to the cell stored in originPos.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CubeMove : MonoBehaviour
{
    public delegate void AfterMove();

    public GameObject cubeGO;

    public List<MoveTarget> mtList = new List<MoveTarget>();

    public enum MoveArrow
    {
        Foward,Right,Back,Left
    }

    [System.Serializable]
    public class MoveTarget
    {
        public MoveArrow arrowType;

        public int totalStep = 10;

        public float mvSpeed = 90;
    }

    private int curStep = 0;

    private float cubeLength = 0;

    private Vector3 originPos;

    private int curIndex = 0;

    void Start ()
    {
       originPos = transform.position;
       StartMove();

    }

	public void StartMove()
	{
		  curStep = 0;
		  if (cubeGO != null && mtList.Count > 0)
		  {
              // Edge length is taken from the mesh's x size. It sets both the pivot offset (half
              // an edge) and the grid step (a full edge).
              cubeLength = cubeGO.GetComponent<MeshFilter>().mesh.bounds.size.x;
		      cubeGO.transform.eulerAngles = Vector3.zero;
		      cubeGO.transform.localPosition = Vector3.zero;
		      transform.eulerAngles = Vector3.zero;
		      transform.position = originPos;
		      // Stopping the named coroutine first keeps a restart from leaving two tipping loops
		      // running at once.
		      StopCoroutine("NextStep");
              StartCoroutine("NextStep");
		  }
	}

    IEnumerator NextStep()
    {
        curStep++;
        MoveTarget mt = mtList[curIndex];
        float spendDegree = 90;
        Vector3 offsetVec = Vector3.zero;
        // Cases 0..3 map Foward to +z, Right to +x, Back to -z and Left to -x.
        int arrowIndex = (int)mt.arrowType % 4;
        switch (arrowIndex)
        {
            case 0:
                offsetVec.z = cubeLength * 0.5f;
                break;
            case 1:
                offsetVec.x = cubeLength * 0.5f;
                break;
            case 2:
                offsetVec.z = -cubeLength * 0.5f;
                break;
            case 3:
                offsetVec.x = -cubeLength * 0.5f;
                break;
        }

        // The pivot sits half an edge toward travel and half an edge down, which is the bottom
        // leading edge. With cubeLength 1 and Right, the pivot offset is (0.5, -0.5, 0) and
        // originPos.x advances by 1.
        offsetVec.y = -cubeLength * 0.5f;
        originPos.x += offsetVec.x * 2;
        originPos.z += offsetVec.z * 2;
        Vector3 cubePos = cubeGO.transform.position;
        // Moving the parent onto the pivot while restoring the child's world position leaves the
        // cube visually still before the swing.
        transform.position += offsetVec;
        cubeGO.transform.position = cubePos;
        
        while (true)
        {
            // The swing advances mvSpeed degrees per second. At 90 and 60 fps that is 1.5 degrees
            // per frame, so one tip takes about one second.
            float degree = mt.mvSpeed * Time.deltaTime;
            // Dropping y and normalizing turns the pivot offset into a unit horizontal travel
            // direction. The cross product with up then gives the horizontal axis perpendicular to
            // travel.
            offsetVec.y = 0;
            offsetVec = offsetVec.normalized;
            if (spendDegree > degree)
            {
                spendDegree -= degree;
                transform.rotation = Quaternion.AngleAxis(degree, Vector3.Cross(Vector3.up, offsetVec)) * transform.rotation;
            }
            else
            {
                break;
            }
            yield return 0;
        }
        // Applying the leftover angle makes each tip total exactly 90 degrees, however the frame
        // steps divided it.
        transform.rotation = Quaternion.AngleAxis(spendDegree, Vector3.Cross(Vector3.up, offsetVec)) * transform.rotation;
        yield return 0;
        // The child is re-centred on the parent and the parent is placed on the new cell. The
        // accumulated rotation stays on the parent.
        cubeGO.transform.localPosition = Vector3.zero;
        transform.position = originPos;
        // curStep is incremented before this test, so a totalStep of 10 gives 11 tips before the
        // next entry.
        if(curStep > mt.totalStep)
        {
            // The cube's world rotation is cleared only when switching entries.
            cubeGO.transform.rotation = Quaternion.identity;
            curStep = 0;
            curIndex++;
            if (curIndex >= mtList.Count)
            {
                curIndex = 0;
            }
        }
        StartCoroutine("NextStep");
    }

}

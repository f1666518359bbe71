/*
 * Init gives each ice piece a random scale (x 7–11, y 4, z 1.4–2.2) and nudges its local x and z
 * by up to 0.16; OnDestroy clears the list and drops it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MazeFloatIce : MonoBehaviour
{
    public List<GameObject> ices;

    private MazeGame game;

    public void Init()
    {
        foreach (GameObject ice in ices)
        {
            ice.transform.localScale = new Vector3(Random.Range(7.0f, 11.0f), 4.0f, Random.Range(1.4f, 2.2f));

            Vector3 v = ice.transform.localPosition;
            v.x += Random.Range(-0.16f, 0.16f);
            v.z += Random.Range(-0.16f, 0.16f);

            ice.transform.localPosition = v;
        }
    }

    void OnDestroy()
    {
        ices.Clear();
        ices = null;
    }
}

/*
 * Shows and hides this object; Play restarts it by deactivating before activating.
 */
using UnityEngine;

public class MiniMapPanel : MonoBehaviour
{
   
    void Start()
    {

    }

   
    public void Play()
    {
        // Deactivating first makes Unity rerun OnDisable and OnEnable on an already active object.
        if (gameObject.activeSelf == true)
        {
            gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
    }

    public void Stop()
    {
        gameObject.SetActive(false);
    }

}

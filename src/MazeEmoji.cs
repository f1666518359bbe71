/*
 * At Start, finds the first child Image named brow_bg and keeps it as bkgImg, which stays null if
 * none matches.
 */
using UnityEngine;
using UnityEngine.UI;

public class MazeEmoji : MonoBehaviour
{
    [HideInInspector]
    public Image bkgImg;

    void Start()
    {
        foreach (Image img in GetComponentsInChildren<Image>())
        {
            if (img.name == "brow_bg")
            {
                bkgImg = img;
                break;
            }
        }
    }
}

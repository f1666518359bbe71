/*
 * Places a marker for a second player on the edge of an area of size sizeDelta, in the direction
 * from the area's centre to the player's position, which arrives as 0–1 coordinates centred by
 * subtracting 0.5. Show swaps the head sprite only when the path changes and sets the distance
 * text. It then picks the edge, rotates the base and offsets the top piece toward it, clamps the
 * marker inside the area and hands a shifted position back through the ref parameter.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// P2 位置
/// </summary>
public class P2Flag : MonoBehaviour 
{
    /// <summary>
    /// P2 底座
    /// </summary>
    public RectTransform rectBottom;
    /// <summary>
    /// P2 物件
    /// </summary>
    public RectTransform rectTop;
    /// <summary>
    /// 頭像
    /// </summary>
    public Image imgHead;
    /// <summary>
    /// 距離
    /// </summary>
    public Text txtDistance;
    /// <summary>
    /// 玩家留影頭像路徑
    /// </summary>
    string p2RolePath = string.Empty;
    void Start()
    {        
        transform.localPosition = Vector3.zero;
        Hide();
    }
    /// <summary>
    /// 關閉
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 開啟
    /// </summary>
    public void Show(ref Vector3 p2Pos, string p2RolePath, int distance, Vector2 sizeDelta, bool p2Emoji)
    {
        gameObject.SetActive(true);
        // The cached path means Resources.Load runs only when the head image actually changes.
        if (this.p2RolePath != p2RolePath)
        {
            this.p2RolePath = p2RolePath;
            imgHead.sprite = (Sprite)Resources.Load(string.Format("{0}{1}", "rolesThumb/", p2RolePath), typeof(Sprite));
        }
        txtDistance.text = string.Format("{0}m", distance);
        // Caculate 1/4 ellipse
        float shortAxis = sizeDelta.x * .5f;
        float longAxis = sizeDelta.y * .5f;
        // Player Position - center
        p2Pos.x = p2Pos.x - .5f;
        // Scaling y by longAxis/shortAxis lets the angle be compared against angleEllipse; e.g.
        // sizeDelta (200,400) and p2Pos (1,0.75) give x=0.5, y=0.5.
        p2Pos.y = (p2Pos.y - .5f) * longAxis / shortAxis;
        // Zero components become 0.001 so the division and the later divisions by slope never
        // divide by zero.
        float slope = (p2Pos.y == 0 ? 0.001f : p2Pos.y) / (p2Pos.x == 0 ? 0.001f : p2Pos.x);
        // The absolute value folds lower-half directions into 0–180, so the y sign separates the
        // top and bottom branches.
        float angleP2 = Mathf.Abs(Mathf.Atan2(p2Pos.y, p2Pos.x) * Mathf.Rad2Deg);
        float angleEllipse = Mathf.Atan2(longAxis, shortAxis) * Mathf.Rad2Deg;
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 rectSize = rt.sizeDelta;
        Vector3 localEulerAngles = rectBottom.eulerAngles;
        Vector2 anchoredPosition = rectTop.anchoredPosition;
        // Continuing the example: angleP2 45 ≤ angleEllipse 63.4, so the right edge is hit at y =
        // 100*1 + 200 = 300.
        if (angleP2 <= angleEllipse) // 三角形P在第一象限左半邊Ellipse右邊界上
        {
            p2Pos.x = sizeDelta.x;
            p2Pos.y = shortAxis * slope + longAxis;
            localEulerAngles.z = 90;
            anchoredPosition.x = -4.5f;
            anchoredPosition.y = -4.5f;
        }
        else if (angleP2 >= angleEllipse && angleP2 <= 180 - angleEllipse && p2Pos.y > 0) // 三角形P在第一象限上半邊Ellipse上邊界上
        {
            p2Pos.y = sizeDelta.y;
            p2Pos.x = longAxis / slope + shortAxis;
            localEulerAngles.z = 180;
            anchoredPosition.x = 0;
            anchoredPosition.y = -17f;
        }
        else if (angleP2 >= 180 - angleEllipse) // 三角形P在第二象限上半邊Ellipse左邊界上
        {
            p2Pos.x = 0;
            p2Pos.y = -shortAxis * slope + longAxis;
            localEulerAngles.z = -90;
            anchoredPosition.x = 10;
            anchoredPosition.y = -4.5f;
        }
        else if (angleP2 >= angleEllipse && angleP2 <= 180 - angleEllipse && p2Pos.y < 0) // 三角形P在第二象限下半邊Ellipse下邊界上
        {
            p2Pos.y = 0;
            p2Pos.x = -longAxis / slope + shortAxis;
            localEulerAngles.z = 0;
            anchoredPosition.x = 0;
            anchoredPosition.y = 0;
        }
        rectTop.anchoredPosition = anchoredPosition;
        rectBottom.eulerAngles = localEulerAngles;
        // These clamps keep the marker's whole rect at least 2 units inside the area, and 92 more
        // below the top edge when p2Emoji is set.
        p2Pos.x = p2Pos.x <= rectSize.x / 2f + 2 ? rectSize.x / 2f + 2 : p2Pos.x;
        p2Pos.x = p2Pos.x >= sizeDelta.x - rectSize.x / 2f - 2 ? sizeDelta.x - rectSize.x / 2f - 2 : p2Pos.x;
        p2Pos.y = p2Pos.y <= rectSize.y / 2f + 2 ? rectSize.y / 2f + 2 : p2Pos.y;
        p2Pos.y = p2Pos.y >= sizeDelta.y - rectSize.y / 2f - 2 - (p2Emoji ? 92 : 0) ? sizeDelta.y - rectSize.y / 2f - 2 - (p2Emoji ? 92 : 0) : p2Pos.y;
        rt.anchoredPosition = p2Pos;
        // This runs after the marker is placed, so only the caller's copy of p2Pos is raised above
        // the marker by half its height plus 42.
        p2Pos.y += (rectSize.y / 2f) + 42;
    }    
}

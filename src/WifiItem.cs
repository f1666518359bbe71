using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the local-network host list, filled by LANSGameMgr.EventPassValue.
/// </summary>
public class WifiItem : MonoBehaviour
{
	public Graphic bkg;

	public new Text name;

	public Text wins;

	public Text loses;

	public RawImage headImg;
}

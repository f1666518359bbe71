using UnityEngine;

/// <summary>
/// Full-screen "please wait" overlay while a login or a match is being set up. One at a time.
/// </summary>
public class WaitingPanel : MonoBehaviour
{
	/// <summary>
	/// The overlay on screen, or null.
	/// </summary>
	public static WaitingPanel instance;

	/// <summary>
	/// Shows the overlay under parent (moving it there if it is already shown); the game passes no tip.
	/// </summary>
	public static void ShowWaiting(GameObject parent, string tip = null)
	{
		if (instance == null)
		{
			GameObject go = Instantiate(Resources.Load(GameRes.UI_WAITING)) as GameObject;
			instance = go.GetComponent<WaitingPanel>();
		}
		instance.transform.SetParent(parent.transform, false);
	}

	public static void HideWaiting()
	{
		if (instance != null)
		{
			Destroy(instance.gameObject);
			instance = null;
		}
	}

	void OnDestroy()
	{
		// Also gone when its scene unloads.
		if (instance == this)
		{
			instance = null;
		}
	}
}

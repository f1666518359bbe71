using System;
using UnityEngine;

/// <summary>
/// Overlay shown while waiting for the other player to answer a challenge, with a cancel button.
/// </summary>
public class WaitPlayer : MonoBehaviour
{
	/// <summary>
	/// The overlay on screen, or null.
	/// </summary>
	public static WaitPlayer instance;

	Action onCancel;

	public static void ShowWaitPlayer(GameObject parent, Action onCancel)
	{
		if (instance == null)
		{
			GameObject go = Instantiate(Resources.Load(GameRes.UI_WAITPLAYER)) as GameObject;
			instance = go.GetComponent<WaitPlayer>();
		}
		instance.transform.SetParent(parent.transform, false);
		instance.onCancel = onCancel;
	}

	public static void Hide()
	{
		if (instance != null)
		{
			Destroy(instance.gameObject);
			instance = null;
		}
	}

	/// <summary>
	/// Wired to the cancel button: closes the overlay and reports the cancel.
	/// </summary>
	public void OnCancel()
	{
		Action cancel = onCancel;
		Hide();
		if (cancel != null)
		{
			cancel();
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}

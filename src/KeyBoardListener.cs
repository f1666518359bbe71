using UnityEngine;

/// <summary>
/// Sends the back key to the handler of whichever panel is open.
/// </summary>
public class KeyBoardListener : MonoBehaviour
{
	public delegate void OnBackKeyEvent();

	/// <summary>
	/// Set by the open panel and cleared (null) when it closes; one handler at a time.
	/// </summary>
	public OnBackKeyEvent onBackKeyEvent;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && onBackKeyEvent != null)
		{
			onBackKeyEvent();
		}
	}
}

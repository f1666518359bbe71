using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lives left in a single-player level, shown as a number on the race HUD.
/// </summary>
public class HeartsManager : MonoBehaviour
{
	public Text heartsText;

	[HideInInspector]
	public int hearts;

	/// <summary>
	/// Starts the level with count lives; zero or less means lives are not counted, and the
	/// hearts are hidden.
	/// </summary>
	public void SetHearts(int count)
	{
		hearts = count;
		gameObject.SetActive(count > 0);
		ShowHearts();
	}

	/// <summary>
	/// Uses up one life and returns the lives left.
	/// </summary>
	public int ConsumeHeart()
	{
		hearts--;
		ShowHearts();
		return hearts;
	}

	/// <summary>
	/// Gives back count lives, after the player paid to continue.
	/// </summary>
	public void ResumeHearts(int count)
	{
		hearts += count;
		ShowHearts();
	}

	void ShowHearts()
	{
		heartsText.text = hearts.ToString();
	}
}

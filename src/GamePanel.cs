using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race HUD: the race clock, the lives of a single-player level and the network warning.
/// </summary>
public class GamePanel : BasePanel
{
	/// <summary>
	/// Shown by MazeGame while the ping is over its limit; may be left unset.
	/// </summary>
	public GameObject netWaringSprite;
	public HeartsManager heartsManager;
	public Text timeText;
	/// <summary>
	/// Offered when the last life is gone.
	/// </summary>
	public ResumePanel resumePanel;

	MazeGame game;
	// Seconds allowed for the level; 0 means no countdown, and the clock counts up.
	int countTime;
	bool countLives;

	void Start()
	{
		base.Start();
		game = FindObjectOfType<MazeGame>();
		int lifes = 0;
		if (game.isSinglePlayer)
		{
			LevelResItem level = LevelRes.levels[MazeGame.levelIndex];
			countTime = level.countTime;
			lifes = level.lifes;
		}
		// Races and levels without a life count never run out of lives.
		countLives = lifes > 0;
		heartsManager.SetHearts(lifes);
	}

	/// <summary>
	/// Called every running frame: shows the time left, or the race time when there is no
	/// countdown. The level is lost when the countdown reaches zero.
	/// </summary>
	public void InvokeUpdate()
	{
		if (countTime > 0)
		{
			float left = countTime - game.timestamp;
			if (left <= 0)
			{
				ShowTime(0);
				game.GameOver(true);
				return;
			}
			ShowTime((int)System.Math.Ceiling(left));
		}
		else
		{
			ShowTime((int)game.timestamp);
		}
	}

	void ShowTime(int seconds)
	{
		// e.g. 125 s shows 02:05; the text is only set when it changes.
		string text = string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
		if (timeText.text != text)
		{
			timeText.text = text;
		}
	}

	/// <summary>
	/// The connection to the other player is gone: the player is told and the race ends.
	/// </summary>
	public void OnLostConnect()
	{
		DialogPanel.ShowDialog(transform.parent.gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtDisConnect", "Connect Failed!"), null, true);
		game.GameOver(true);
	}

	/// <summary>
	/// Uses up a life after a death. When the last one is gone the game pauses and offers the
	/// ResumePanel if the player can pay for it; otherwise the level is lost.
	/// </summary>
	public void ConsumeDead()
	{
		if (!countLives || heartsManager.ConsumeHeart() > 0)
		{
			return;
		}
		if (resumePanel.isExistResume())
		{
			game.OnPause();
			resumePanel.gameObject.SetActive(true);
		}
		else
		{
			game.GameOver(true);
		}
	}

	/// <summary>
	/// The race is over; the HUD is hidden under the finish panel.
	/// </summary>
	public void OnFinished()
	{
		gameObject.SetActive(false);
	}
}

using System.Collections;
using UnityEngine;

/// <summary>
/// The menu scene's manager: opens the panel named by showPanel and holds the menu's shared parts.
/// </summary>
public class UIManager : MonoBehaviour
{
	/// <summary>
	/// The menu panel shown (by its object name); a match started from the menu keeps it, so the
	/// game knows where the match came from and the finish panel goes back there.
	/// </summary>
	public static string showPanel;

	public KeyBoardListener kbl;
	public GoldGrow GoldsGrow;
	public TopPanel topPanel;
	public Transform mainPanel;
	public RoleSelectPanel roleSelectPanel;
	/// <summary>
	/// The menu panels, one shown at a time.
	/// </summary>
	public GameObject[] panels;

	void Start()
	{
		// A name that no panel has (e.g. a panel this menu lacks) opens the main panel.
		GameObject show = mainPanel.gameObject;
		foreach (GameObject panel in panels)
		{
			if (panel.name == showPanel)
			{
				show = panel;
			}
		}
		foreach (GameObject panel in panels)
		{
			if (panel != show)
			{
				panel.SetActive(false);
			}
		}
		show.SetActive(true);
		showPanel = show.name;

		topPanel.EventUpdateGoldNum(true);
		// The main panel grants the achievements reached since the last visit.
		if (show == mainPanel.gameObject && AchieveSystem.CheckMainPanel(gameObject))
		{
			topPanel.EventUpdateGoldNum();
		}
	}

	/// <summary>
	/// Starts loading the player's avatar into ImageLoader's cache.
	/// </summary>
	public void DownLoadSelfImage()
	{
		ImageLoader.AddDownLoadImage(GameUser.Instance().imgUrl, null);
	}

	/// <summary>
	/// A local-network match is set up: the race scene opens on the next frame, and the wifi
	/// panel is where the player comes back to.
	/// </summary>
	public IEnumerator EventWifiNextScene()
	{
		showPanel = "wifiPanel";
		AchieveSystem.WriteAchieve(AchieveSystem.PlayWifi);
		yield return null;
		LoadingPanel.NextScene("MazeGameOnline");
	}
}

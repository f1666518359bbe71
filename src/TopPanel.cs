using UnityEngine;

/// <summary>
/// The menu's top bar, which shows the player's gold.
/// </summary>
public class TopPanel : MonoBehaviour
{
	public GoldGrow goldGrow;

	/// <summary>
	/// Shows the player's current gold, at once or counting up to it after a short delay.
	/// </summary>
	public void EventUpdateGoldNum(bool immediate = false)
	{
		goldGrow.SetNumber(GameUser.Instance().gold, immediate, 0.5f);
	}
}

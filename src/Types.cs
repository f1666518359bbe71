/// <summary>
/// Names of the menu panels; UIManager.showPanel holds one as text.
/// </summary>
public class Types
{
	public enum PanelType
	{
		mainPanel,
		leaderboardPanel,
		roleSelectPanel,
		matchingPanel,
		wifiPanel,
		friendsPanel
	}
}

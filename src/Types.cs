/// <summary>
/// Menu panel names; UIManager.showPanel holds one as text (the game names only the main panel here).
/// </summary>
public class Types
{
	public enum PanelType
	{
		mainPanel
	}
}

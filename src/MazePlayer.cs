/// <summary>
/// One player of a two-player race: network id, display name, role prefab name, avatar url and the
/// scenery theme they chose.
/// </summary>
public class MazePlayer
{
	public ulong id;
	public string name;
	public string rolePath;
	public string imgUrl;
	public int m_iEnvIndex;

	public MazePlayer(ulong id)
	{
		this.id = id;
	}
}

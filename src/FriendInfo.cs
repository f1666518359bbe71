/// <summary>
/// Pairs a social friend record with that friend's GameUser data.
/// </summary>
public class FriendInfo
{
	public PVPSdk.PVP.SocialFriend sf;

	public GameUser gu;
}

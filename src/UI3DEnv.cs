using UnityEngine;

/// <summary>
/// The menu's 3D view: the chosen build theme with the player's role in front of it.
/// </summary>
public class UI3DEnv : MonoBehaviour
{
	/// <summary>
	/// The build theme shown, sent as the player's theme when a match starts.
	/// </summary>
	public static int curIndex;

	/// <summary>
	/// The role model shown; the menu's point light follows it.
	/// </summary>
	[HideInInspector]
	public GameObject roleGO;

	GameObject buildGO;

	void Start()
	{
		UpdateEnv();
	}

	/// <summary>
	/// Replaces the shown build and role with the player's current choice. A random choice
	/// (GameUser.CurBuildTheme, CurUseRole) is drawn again on each call.
	/// </summary>
	public void UpdateEnv()
	{
		curIndex = GameUser.Instance().CurBuildTheme;
		if (buildGO != null)
		{
			Destroy(buildGO);
		}
		buildGO = LoadModel(GameRes.THEME_BUILDHEAD + curIndex);
		if (roleGO != null)
		{
			Destroy(roleGO);
		}
		roleGO = LoadModel("prefabs/roles/" + GameUser.Instance().CurUseRole);
	}

	GameObject LoadModel(string path)
	{
		GameObject go = Instantiate(Resources.Load(path)) as GameObject;
		// Only a pose: the MazeRole is turned off before its Start, as in the role picker.
		MazeRole role = go.GetComponent<MazeRole>();
		role.enabled = false;
		role.PlayAnim(MazeRole.STATUS_STAND);
		go.transform.SetParent(transform, false);
		return go;
	}
}

/*
 * Holds the player's persistent profile as one static instance that Unity's JsonUtility
 * serializes: gold, results, owned roles, achievements, levels, themes and social profile fields.
 * Data is loaded from local storage or from the network player info under the key "infos", then
 * repaired by ErrorCheck. Save writes it back to both places. OriginFill seeds a fresh profile and
 * draws from RolesRes, so the role table must already be loaded. The Add methods keep each list
 * free of duplicates.
 */
using System.Collections.Generic;
using System.Text;

//玩家数据
[System.Serializable]
public class GameUser
{
	public int gold;

	public int winCount;
    public int lostCount;

	public bool facebookUser = false;

    public bool faceBookLikeUs = false;

	public string curUseRole = GameRes.ROLE_RANDOM; //只是存储，不等于实际使用，真实返回调用CurUseRole

	public int curBuildTheme;

	public int curEmojiTheme = 0;

	public string name = string.Empty;

	public string imgUrl = string.Empty;

	public bool newGuy = true; //新手伸手板

	public List<string> roles = new List<string>();

	public List<string> achieves = new List<string>();
    
	public List<int> levels = new List<int>();

	public List<int> buildThemes = new List<int>();

	public List<int> emojiThemes = new List<int>();

	//任何时候调用都最新
	public string CurUseRole
	{
		get
		{
			// When the stored value is the random marker, each read picks a fresh random owned
			// role, so two reads can differ. This expects roles to be non-empty.
			if (curUseRole == GameRes.ROLE_RANDOM)
			{
				return roles[UnityEngine.Random.Range(0, roles.Count)];
			}
			else
			{
				return curUseRole;
			}
		}
		set
		{
			curUseRole = value;
		}
	}

    //任何时候调用都最新
    public int CurBuildTheme
    {
        get
        {
            // Any stored theme the player does not own falls back to a random owned theme on every
            // read. For example, the -1 set by OriginFill and ErrorCheck gives a random pick each
            // time.
            if (!buildThemes.Contains(curBuildTheme))
            {
                return buildThemes[UnityEngine.Random.Range(0, buildThemes.Count)];
            }
            else
            {
                return curBuildTheme;
            }
        }
        set
        {
            curBuildTheme = value;
        }
    }

    public void AddBuildTheme(int themeIndex)
    {
        if (!buildThemes.Contains(themeIndex))
        {
            buildThemes.Add(themeIndex);
        }
    }

    public void AddEmojiTheme(int themeIndex)
    {
        if (!emojiThemes.Contains(themeIndex))
        {
            emojiThemes.Add(themeIndex);
        }
    }

    public void AddRole(string roleName)
    {
        if (!roles.Contains(roleName))
        {
            roles.Add(roleName);
        }
    }

	public void AddAchieve(string achieveName)
	{
		if (!achieves.Contains(achieveName))
		{
			achieves.Add(achieveName);
		}
	}


	/// <summary>
	/// ReadFromLocal, ReadFromNet and Clear replace this object wholesale. A reference returned by
	/// Instance can therefore go stale after those calls.
	/// </summary>
	static private GameUser instance = new GameUser();
	static public GameUser Instance()
	{
		return instance;
	}

	//初始数据填充
	static public void OriginFill()
	{
		instance.gold = 36363636;
		instance.newGuy = true;
		// FreeList returns a single random free role, so a new player starts owning and using
		// exactly one role.
		instance.roles = RolesRes.FreeList();
		instance.curUseRole = instance.roles[0];
        instance.curBuildTheme = -1;
        instance.ErrorCheck();
	}

    //每个新game 之前都自检下
	public void ErrorCheck()
    {
        // Themes are refilled only when the list is empty. It then gets the three base themes,
        // plus the level number of the LevelRes entry at each index of the player's levels list.
        if(buildThemes.Count <= 0)
        {
            curBuildTheme = -1;
            buildThemes.Add(GameRes.THEME_GREEN);
            buildThemes.Add(GameRes.THEME_DESERT);
            buildThemes.Add(GameRes.THEME_SNOW);
            for (int i = 0; i < levels.Count; i++)
            {
                if (!buildThemes.Contains(LevelRes.levels[i].level))
                {
                    buildThemes.Add(LevelRes.levels[i].level);
                }
            }
        }

        if (emojiThemes.Count <= 0)
		{
            curEmojiTheme = 0;
            emojiThemes.Add(0);
		}
    }

	//return true if local data exists, otherwise false
	static public bool ReadFromLocal()
	{
		var infosStr = Storage.ReadConfig("infos");
		// An empty read means no saved profile; the current instance is left unchanged.
		if (infosStr.Length <= 0)
		{
			return false;
		}

		instance = UnityEngine.JsonUtility.FromJson<GameUser>(infosStr);
		instance.ErrorCheck();

		return true;
	}

	//return true if in other device,otherwise false
	static public bool ReadFromNet()
	{
		// This only applies to Facebook logins with remote data. The remote profile replaces the
		// local one unless the local one is already marked as a Facebook user. It returns true if
		// the resulting profile is a Facebook user. Otherwise 30 gold is added and false is
		// returned. Example: a local non-Facebook profile and a remote one with facebookUser false
		// are replaced, then given +30, and the call returns false.
		if (NetWorkManager.IsConnectPVP)
		{
			//try to read info from other usage login in facebook,like pc,mac,other device login in case of
			if (NetWorkManager.GetPlayer().loginType == PVPSdk.PVP.LoginType.Facebook)
			{
				var infos = NetWorkManager.GetInfo();
				if (infos.ContainsKey("infos"))
				{
					var tempUser = UnityEngine.JsonUtility.FromJson<GameUser>(Encoding.UTF8.GetString(infos["infos"]));
					tempUser.ErrorCheck();
					if (!instance.facebookUser)
					{
						instance = tempUser;
					}

					if (instance.facebookUser)
					{
						return true;
					}
				}
				instance.gold += 30;
			}
		}
		return false;
	}

	/// <summary>
	/// Unlike the readers, this skips ErrorCheck. A missing key yields a default profile.
	/// </summary>
	static public GameUser CreateByJson(Dictionary<string, byte[]> infos)
	{
		if (infos.ContainsKey("infos"))
		{
			return UnityEngine.JsonUtility.FromJson<GameUser>(Encoding.UTF8.GetString(infos["infos"]));
		}
		return new GameUser();
	}


	//save all data as json
	static public void Save() 
	{
		//update face info
		if (NetWorkManager.GetPlayer() != null && NetWorkManager.GetPlayer().loginType == PVPSdk.PVP.LoginType.Facebook)
		{
			// Marking the profile as a Facebook user makes later ReadFromNet calls keep this local
			// data instead of the remote copy.
			instance.facebookUser = true;
			instance.name = NetWorkManager.GetPlayer().name;
			instance.imgUrl = NetWorkManager.GetPlayer().avatar;
		}

		// The same JSON string is stored locally and sent as UTF-8 bytes under "infos", the format
		// ReadFromNet and CreateByJson decode.
		var jsonStr = UnityEngine.JsonUtility.ToJson(instance);
		Storage.WriteConfig("infos", jsonStr);

		if (NetWorkManager.IsConnectPVP)
		{
			var infos = new Dictionary<string, byte[]>();
			infos.Add("infos", Encoding.UTF8.GetBytes(jsonStr));
			NetWorkManager.UpdateInfo(infos);
		}
	}

	static public void Clear()
	{
		instance = new GameUser();
		Storage.RemoveConfig("infos");
	}
}

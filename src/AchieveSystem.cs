/*
 * Achievements are earned in two steps: WriteAchieve stores an "achieve_"-prefixed config flag,
 * and a later panel check turns each set flag the user does not yet own into an owned achievement,
 * a gold reward and a tip. Each panel check covers its own group of ids. If anything was granted,
 * it plays the achievement sound and saves the user once. Clear deletes the flag of every public
 * constant.
 */
using System;
using System.Reflection;
using UnityEngine;

public sealed class AchieveSystem
{
	public const string NewGuy			= "NewGuy";
	public const string FstWon			= "FstWon";
	public const string NewRole			= "NewRole";
	public const string TenRole			= "TenRole";
	public const string PlayFriend		= "PlayFriend";
	public const string PlayWifi		= "PlayWifi";
	public const string TenCup			= "TenCup";
	public const string FiftyCup		= "FiftyCup";
	public const string HundredCup		= "HundredCup";
	public const string FstUseProp		= "FstUseProp";
	public const string FstDown			= "FstDown";
	public const string FstSendEmj		= "FstSendEmj";
	
	public static void Clear()
	{
		Type t 	= typeof(AchieveSystem);
		// Constants are public static fields, so this picks up all twelve ids, and each value is
		// read with a null target.
		FieldInfo[] fis = t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
		foreach (FieldInfo fi in fis)
		{
			Storage.RemoveConfig(string.Format("{0}{1}", "achieve_", fi.GetValue(null)));
		}
	}
	
	public static bool WriteAchieve(string type)
	{
		GameUser user 		= GameUser.Instance();
		string configKey 	= string.Format("{0}{1}", "achieve_", type);
		// An owned id is rejected; otherwise the flag is written even if it is already set, and
		// true is returned again.
		if (user.achieves.Contains(type))
			return false;
		Storage.WriteConfig(configKey, "true");
		return true;
	}
	
	private static bool CheckLocalAchieve(GameObject parent, string type, int reward)
	{
		GameUser user 		= GameUser.Instance();
		string configKey 	= string.Format("{0}{1}", "achieve_", type);
		// The flag is not reset after granting, so only the achieves check stops a repeat grant.
		if (!user.achieves.Contains(type) && Storage.ReadConfig(configKey, "false") == "true")
		{
			TipPanel.ShowTip(parent, GameRes.ACHIEVE_HEAD + type, Localization.getLocalString("ach" + type + "Title", string.Empty), reward);
			user.AddAchieve(type);
			user.gold 		+= reward;
			return true;
		}
		return false;
	}
	
	public static bool CheckMainPanel(GameObject parent)
	{
		bool ret 			= false;
		// The conditional never short-circuits, so every check runs and ret stays true once any
		// one grants, e.g. FstWon granted and then TenCup not.
		ret 				= CheckLocalAchieve(parent, NewGuy, 30) ? true : ret;
		ret 				= CheckLocalAchieve(parent, FstWon, 20) ? true : ret;
		ret 				= CheckLocalAchieve(parent, TenCup, 50) ? true : ret;
		ret 				= CheckLocalAchieve(parent, FiftyCup, 100) ? true : ret;
		ret 				= CheckLocalAchieve(parent, HundredCup, 500) ? true : ret;
		
		ret 				= CheckLocalAchieve(parent, PlayFriend, 30) ? true : ret;
		ret 				= CheckLocalAchieve(parent, PlayWifi, 30) ? true : ret;
		
		if (ret)
		{
			FmodAudioSystem.PlayOneShot(GameRes.UI_SFX_ACHIEVEMENT);
			GameUser.Save();
		}
		return ret;
	}
	
	public static bool CheckFinishPanel(GameObject parent)
	{
		bool ret 			= false;
		ret 				= CheckLocalAchieve(parent, FstUseProp, 5) ? true : ret;
		ret 				= CheckLocalAchieve(parent, FstDown, 5) ? true : ret;
		ret 				= CheckLocalAchieve(parent, FstSendEmj, 5) ? true : ret;
		
		if (ret)
		{
			FmodAudioSystem.PlayOneShot(GameRes.UI_SFX_ACHIEVEMENT);
			GameUser.Save();
		}
		return ret;
	}
	
	public static bool CheckRoleSelectPanel(GameObject parent)
	{
		bool ret 			= false;
		ret 				= CheckLocalAchieve(parent, NewRole, 20) ? true : ret;
		ret 				= CheckLocalAchieve(parent, TenRole, 50) ? true : ret;
		
		if (ret)
		{
			FmodAudioSystem.PlayOneShot(GameRes.UI_SFX_ACHIEVEMENT);
			GameUser.Save();
		}
		return ret;
	}
}

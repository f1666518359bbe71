using UnityEngine;

/// <summary>
/// Game settings kept in PlayerPrefs. Every key is stored under the salt given to Init, so each
/// salt keeps its own settings. Values are plain text.
/// </summary>
public static class Storage
{
	static string prefix = "";

	public static void Init(string salt)
	{
		prefix = salt + "_";
	}

	// A missing key gives def.
	public static string ReadConfig(string key, string def = "")
	{
		return PlayerPrefs.GetString(prefix + key, def);
	}

	public static void WriteConfig(string key, string value)
	{
		PlayerPrefs.SetString(prefix + key, value);
		PlayerPrefs.Save();
	}

	public static void RemoveConfig(string key)
	{
		PlayerPrefs.DeleteKey(prefix + key);
		PlayerPrefs.Save();
	}
}

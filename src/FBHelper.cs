using System;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Thin wrapper over the Facebook SDK: init, sign-in with read permissions, the current token and sign-out.
/// </summary>
public static class FBHelper
{
	static readonly List<string> permissions = new List<string> { "public_profile", "user_friends" };

	public static void Init()
	{
		if (!FB.IsInitialized)
		{
			FB.Init();
		}
	}

	/// <summary>
	/// Calls back (ok, msgJson): msgJson is the SDK's raw answer, which carries the string field
	/// "expiration_timestamp" on success and the error on failure. Initialises the SDK first if needed.
	/// </summary>
	public static void LoginIn(Action<bool, string> callback)
	{
		if (!FB.IsInitialized)
		{
			FB.Init(() => LoginIn(callback));
			return;
		}
		FB.LogInWithReadPermissions(permissions, delegate(ILoginResult result) {
			bool ok = string.IsNullOrEmpty(result.Error) && result.AccessToken != null;
			callback(ok, result.RawResult);
		});
	}

	/// <summary>The signed-in user's token, or null when not signed in.</summary>
	public static AccessToken GetCurAccessToken()
	{
		return FB.IsLoggedIn ? AccessToken.CurrentAccessToken : null;
	}

	public static void LogOut()
	{
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}
	}
}

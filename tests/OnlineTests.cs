using System.Collections.Generic;
using PVPSdk;
using PVPSdk.PVP;
using UnityEngine;
using Xunit;

/// <summary>The online jobs through NetWorkManager over the game-service and sign-in stand-ins.</summary>
public class OnlineTests
{
    readonly List<string> responses = new List<string>();

    /// <summary>A fresh engine, signed out, a player who played before, and a NetWorkManager joined as a scene
    /// holds it; its onResponse answers are kept as "TYPE ok".</summary>
    NetWorkManager Join()
    {
        TestHost.Begin();
        PVPGlobal.player?.OpLoginOut();
        var mgr = new GameObject("NetWorkManager").AddComponent<NetWorkManager>();
        mgr.onResponse += (type, ok) => responses.Add(type + " " + ok);
        return mgr;
    }

    [Fact]
    public void TheLoginSceneLogsInForTheMenusANetworkErrorIsReportedAndLogoutEnds()
    {
        Join();
        Scenes.RegisterAll();
        EngineHost.LoadScene("Login");
        Object.FindObjectOfType<NetWorkManager>().onResponse += (type, ok) => responses.Add(type + " " + ok);
        Hands.Play("wait 0.1");
        Assert.Equal("MazeGame", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(NetWorkManager.IsConnectPVP);
        Assert.Equal(LoginType.Guest, NetWorkManager.GetPlayer().loginType);

        // The menus' manager works on the session the Login scene opened.
        var mgr = Object.FindObjectOfType<NetWorkManager>();
        mgr.onResponse += (type, ok) => responses.Add(type + " " + ok);
        StandInServer.LoseConnection();
        Assert.False(NetWorkManager.IsConnectPVP);
        mgr.EventLogin();
        Assert.True(NetWorkManager.IsConnectPVP);
        mgr.EventLoginOut();
        Assert.Null(NetWorkManager.GetPlayer());
        Assert.Equal(new[] { "LOGIN True", "NetWork False", "LOGIN True" }, responses);
        Assert.Empty(TestHost.Exceptions());
    }

    // A returning player in the menus as the Login scene leads there, with the profile opened from the main panel.
    static ProfilePanel Profile()
    {
        TestHost.Begin();
        PVPGlobal.player?.OpLoginOut();
        GameUser.Save();
        UIManager.showPanel = null;
        Hands.Load("Login");
        Hands.Play("wait 0.1");
        Hands.Open("profilePanel");
        return Object.FindObjectOfType<ProfilePanel>();
    }

    [Fact]
    public void FacebookSignInFromTheProfileKeepsTheCloudSaveAndLogoutReturnsToLogin()
    {
        ProfilePanel profile = Profile();
        Hands.Play("press profilePanel OnFacebook", "wait 0.5");
        Assert.Equal(LoginType.Facebook, NetWorkManager.GetPlayer().loginType);
        Assert.Equal(new[] { false, true }, new[] { profile.m_btnFbLogin.activeSelf, profile.m_btnFbLogout.activeSelf });
        string name = NetWorkManager.GetPlayer().name;
        GameUser.Instance().gold = 77;
        GameUser.Instance().winCount = 4;
        AchieveSystem.WriteAchieve(AchieveSystem.FstWon);
        Hands.Play("press GameUser Save");

        profile.OnFacebookLogout();
        Assert.Equal("Login", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // The user and achievements were cleared: the Login scene starts over with a new player.
        var cleared = GameUser.Instance();
        Assert.Equal(new object[] { true, false, "" }, new object[] { cleared.newGuy, cleared.facebookUser,
            Storage.ReadConfig("achieve_" + AchieveSystem.FstWon) });
        Assert.Null(NetWorkManager.GetPlayer());

        // Signed in again on the same device: the save is read back from the game service.
        Hands.Play("wait 0.1", "scene MazeGame");
        Hands.Open("profilePanel");
        Hands.Play("press profilePanel OnFacebook", "wait 0.5");
        var user = GameUser.Instance();
        Assert.Equal(new object[] { 77, 4, true, name }, new object[] { user.gold, user.winCount, user.facebookUser, user.name });
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void TheNetworkGoingWhileFacebookSignsInShowsConnectFailed()
    {
        ProfilePanel profile = Profile();
        profile.OnFacebook();
        Assert.NotNull(WaitingPanel.instance);
        StandInServer.LoseConnection();
        Assert.Null(WaitingPanel.instance);
        EngineHost.Step();
        Assert.Equal("Connect Failed!", Object.FindObjectOfType<DialogPanel>().mText.text);
    }

    [Fact]
    public void MatchingStaysOpenUntilCancelled()
    {
        var mgr = Join();
        mgr.EventAutoLogin();
        responses.Clear();
        Assert.True(mgr.EventMatchingGame(InitScript.versionCode));
        EngineHost.Run(30);
        Assert.True(NetWorkManager.IsPlayerMatched);

        Assert.True(mgr.EventStopMatchingGame());
        Assert.False(NetWorkManager.IsPlayerMatched);
        Assert.False(mgr.EventStopMatchingGame());
        Assert.Empty(responses);
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void ChallengesToAndFromFriendsReportTheirOutcome()
    {
        var mgr = Join();
        mgr.EventAutoLogin();
        responses.Clear();

        // The challenged friend is not online: the server cancels the challenge.
        Assert.True(mgr.SubmitChallengeToFriend(555));
        mgr.ResetChallenge();
        // A friend's challenge arrives, as the server broadcasts it; taking it up finds the challenger gone.
        PVPGlobal.handlerRegister.socialReceivedChallengeBroadcastHandler(0, new SocialChallengeInfo { challengePlayerId = 556, key = "k1" });
        mgr.AnswerChallengeToFriend(true);
        mgr.CancelChallenge();
        Assert.Equal(new[] { "FRIENDS_MATCH False", "FRIENDS_CHALLENGE True", "FRIENDS_MATCH False" }, responses);
    }

    [Theory]
    [InlineData(3, 0, 13)]
    [InlineData(25, 15, 35)]
    public void MatchWindowIsCentredOnTheWinsAndFlooredAtZero(int wins, int min, int max)
    {
        var mgr = Join();
        mgr.EventAutoLogin();
        GameUser.Instance().winCount = wins;
        mgr.EventMatchingGame(InitScript.versionCode);
        // The remote config answers nothing here, so the range (10) and time (5) are the code's defaults.
        Assert.Contains(string.Format("[PVPSdk] match lobby {0}: score {1}, window {2}-{3}, 5 s, version {4}",
            NetWorkManager.lobbyID, wins, min, max, InitScript.versionCode), TestHost.Lines);
    }

    [Fact]
    public void ChallengeIsTakenOnlyWhenNothingIsPendingOrItMatchesThePendingOne()
    {
        var mgr = Join();
        bool Receives(ulong from, string key)
        {
            responses.Clear();
            PVPGlobal.handlerRegister.socialReceivedChallengeBroadcastHandler(0, new SocialChallengeInfo { challengePlayerId = from, key = key });
            return responses.Contains("FRIENDS_CHALLENGE True");
        }

        Assert.True(Receives(7, "a"));      // nothing pending: taken and cached
        Assert.True(Receives(8, "a"));      // the cached key again
        Assert.False(Receives(7, "b"));     // another key while one is cached
        mgr.ResetChallenge();
        mgr.targetPlayerID = 9;
        Assert.False(Receives(7, "c"));     // not the player just challenged
        Assert.True(Receives(9, "d"));      // the player just challenged
        mgr.ResetChallenge();
        NetWorkManager.IsGameGuide = true;
        Assert.False(Receives(7, "e"));     // the guide takes no challenge
        NetWorkManager.IsGameGuide = false;
    }

    [Theory]
    [InlineData(70, "matchingPanel", true)]
    [InlineData(-171, "matchingPanel", false)]
    [InlineData(70, "friendsPanel", false)]
    public void ALostOpponentGivesTheBotWhenTheSeedIsWithinItsChanceElseTheRoundEnds(int seed, string panel, bool bot)
    {
        Join().ActiveLuckyEgg();
        UIManager.showPanel = panel;
        Hands.Load("MazeGameOnline");
        Hands.Play("wait 3");
        var game = Object.FindObjectOfType<MazeGame>();
        Assert.Equal(MazeGame.Status.RUNNING, game.status);

        // The race turns into an online one whose opponent is gone. The remote config is empty: a 70 % bot chance.
        LuckyEgg.ReleaseGame();
        NetWorkManager.IsGameBot = NetWorkManager.IsP2Connected = false;
        NetWorkManager.m_iHosterRandSeed = seed;
        Hands.Play("wait 9.8");
        Assert.Null(LuckyEgg.instance);
        Hands.Play("wait 0.4");
        // The bot races on; else the round ends: "Connect Failed!" and the results.
        Assert.Equal(new[] { bot, bot, bot, !bot, !bot }, new[] { LuckyEgg.instance != null, NetWorkManager.IsGameBot,
            game.status == MazeGame.Status.RUNNING, Object.FindObjectOfType<DialogPanel>() != null, game.finishPanel.gameObject.activeSelf });
        Assert.Empty(TestHost.Exceptions());
    }
}

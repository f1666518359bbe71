/*
 * Drives whole races through scripted input (swipes, waits and button presses played by Hands) and
 * checks what follows: which panels are active, the in-memory and saved gold, stored config keys
 * and the lines TestHost logs. Each test starts from TestHost.Begin through NewPlayer, Level or a
 * direct call. Level and LastLifeLost build the offline cases on level 0. BotRace and BotResult
 * load the menu scene and start an online race against the bot. The environment variables
 * MAZE_VIDEO_READY and MAZE_REMOTE_CONFIG are process-wide, so each test sets them before the race
 * it needs them for.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using com.vector.NetworkData;
using Xunit;

/// <summary>After the race: the results, the resume offer, the in-race emoji and the achievement tips, through the
/// panels as the race scenes join them.</summary>
public class AfterRaceTests
{
    // From level 0's start onto the fire floor (9,6); the role is reborn at (7,7).
    static readonly string[] DieFromStart = { "swipe up", "wait 2.2", "swipe right", "wait 1.6", "swipe up",
        "wait 2.1", "swipe left", "wait 0.1", "swipe up", "wait 3" };
    // From the reborn point (7,7) onto the fire floor again (it burns for half of its 2 s cycle).
    static readonly string[] DieFromReborn = { "swipe up", "wait 1", "swipe left", "wait 0.1", "swipe up", "wait 3" };

    /// <summary>A player of that gold who played before, in the level's race, running after 2.2 s.</summary>
    static MazeGame Level(int index, int gold)
    {
        NewPlayer(gold);
        MazeGame game = Hands.Level(index);
        Hands.Play("wait 2.2");
        return game;
    }

    /// <summary>Level 0 with one life left, lost on the fire floor, with or without a video ad ready.</summary>
    static MazeGame LastLifeLost(int gold, bool videoReady = false)
    {
        MazeGame game = Level(0, gold);
        // Passing null removes the variable, so a "1" left by an earlier test cannot make a video
        // ready here; only the videoReady argument decides.
        System.Environment.SetEnvironmentVariable("MAZE_VIDEO_READY", videoReady ? "1" : null);
        // One heart before the walk makes the single death on the fire floor the last life, which
        // is what opens the resume offer or the results.
        game.gamePanel.heartsManager.SetHearts(1);
        // The route assumes the role has been running for 2.2 s, as Level leaves it.
        Hands.Play(DieFromStart);
        return game;
    }

    // The resume panel closed on a race running again with the one life it gave back.
    static void AssertRunsAgainWithOneLife(MazeGame game)
    {
        Assert.False(game.gamePanel.resumePanel.gameObject.activeSelf);
        Assert.Equal(MazeGame.Status.RUNNING, game.status);
        Assert.Equal(1, game.gamePanel.heartsManager.hearts);
    }

    static void NewPlayer(int gold)
    {
        TestHost.Begin();
        GameUser.Instance().gold = gold;
    }

    static int SavedGold()
    {
        // Reads the gold back from the stored "infos" JSON, so the assertions prove the value was
        // written out and not only changed on GameUser.Instance().
        return JsonUtility.FromJson<GameUser>(Storage.ReadConfig("infos")).gold;
    }

    // The role reaches the target, as MazeGame's trigger reports it.
    static void Win(MazeGame game)
    {
        // Raises the win at the role's current point without walking a route, so any level,
        // including the last, can be won at once.
        game.selfRole.AddEvent(new MazeBlock(game.selfRole.curPoint.Copy(), MazeRoleEvent.WIN, game.timestamp));
    }

    /// <summary>A race against the bot from the menus' matching button, running.</summary>
    static MazeGame BotRace()
    {
        Hands.Load("MazeGame");
        // The wait of 3 s lets the new scene's race reach its running state before the test acts
        // on it.
        Hands.Play("press NetWorkManager ActiveLuckyEgg", "scene MazeGameOnline", "wait 3");
        // The scene change created a new MazeGame, so it is looked up again rather than kept from
        // an earlier load.
        return Object.FindObjectOfType<MazeGame>();
    }

    /// <summary>A race against the bot won or lost at once, on its results after the rate prompt's wait.</summary>
    static FinishPanel BotResult(bool won)
    {
        MazeGame game = BotRace();
        if (won) Win(game); else Hands.BotWins(game);
        // 5.5 s covers both the finish and the rate prompt's delay, so the results panel is
        // already open when the test asserts on it.
        Hands.Play("wait 5.5");
        Assert.True(game.finishPanel.gameObject.activeSelf);
        return game.finishPanel;
    }

    [Fact]
    public void AWonLevelShowsTheResultsSharesAndNextPlaysTheNextLevel()
    {
        MazeGame game = Level(0, 100);
        Hands.Play(Hands.WinLevel0);

        FinishPanel finish = game.finishPanel;
        Assert.True(game.selfRole.isWin);
        Assert.True(finish.gameObject.activeSelf);
        Assert.NotNull(finish.p1RoleParent.GetComponentInChildren<MazeRole>(true));
        Assert.True(finish.nextBtn.activeSelf);
        Assert.Contains("[text] Canvas/GoldGrow/num: 100", TestHost.Lines);
        // The shown and the saved gold both stay at the starting 100 after this win.
        Assert.Equal(100, SavedGold());

        // Sharing writes share.png to the writable path and passes that path to the native call
        // that the log line records.
        Hands.Play("wait 0.6", "press FinishPanel OnShare");
        Assert.True(File.Exists(utils.GetWritablePath() + "/share.png"));
        Assert.Contains(TestHost.Lines, l => l.StartsWith("[VectorNative] 107") && l.Contains("share.png"));

        // OnNext moves levelIndex from 0 to 1, and the 2.5 s wait lets the new level's race start
        // running.
        Hands.Play("press FinishPanel OnNext", "wait 2.5");
        Assert.Equal(1, MazeGame.levelIndex);
        Assert.Equal(MazeGame.Status.RUNNING, Object.FindObjectOfType<MazeGame>().status);
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void TheLastLifeIsBoughtBackFor30GoldAndSkipEndsTheRace()
    {
        MazeGame game = LastLifeLost(100);

        ResumePanel resume = game.gamePanel.resumePanel;
        Assert.True(resume.gameObject.activeSelf);
        Assert.Equal(MazeGame.Status.PAUSE, game.status);
        // With no video ready, only the gold button takes input.
        Assert.True(resume.imgGold.GetComponent<EventTrigger>().enabled);
        Assert.False(resume.imgVideo.GetComponent<EventTrigger>().enabled);

        Hands.Play("press ResumePanel OnGold", "wait 4");
        AssertRunsAgainWithOneLife(game);
        // The price is 30: 100 − 30 leaves 70, both in memory and in the saved config.
        Assert.Equal(new[] { 70, 70 }, new[] { GameUser.Instance().gold, SavedGold() });

        // After rebirth with its single heart, a second death on the fire floor opens the offer
        // again.
        Hands.Play(DieFromReborn);
        Assert.True(resume.gameObject.activeSelf);
        Hands.Play("press ResumePanel OnSkip", "wait 1.5");
        Assert.True(game.finishPanel.gameObject.activeSelf);
        // Skipping ends the race as a loss, so there is no next level to offer.
        Assert.False(game.finishPanel.nextBtn.activeSelf);

        Hands.Play("press FinishPanel OnHome");
        Assert.Equal("mainPanel", UIManager.showPanel);
        // 0.2 s later the menu scene is loaded, with its UIManager.
        Hands.Play("wait 0.2");
        Assert.NotNull(Object.FindObjectOfType<UIManager>());
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void WithoutThePriceTheLastLifeEndsTheRaceAndRestartPlaysALevelFrom25Up()
    {
        // 29 gold is one short of the 30 price, so no offer is made and the race ends at once.
        MazeGame game = LastLifeLost(29);

        Assert.False(game.gamePanel.resumePanel.gameObject.activeSelf);
        Assert.True(game.finishPanel.gameObject.activeSelf);
        Assert.Equal(29, SavedGold());

        Hands.Play("wait 0.6", "press FinishPanel OnRestart", "wait 0.1");
        // Restart does not replay level 0; it picks a level from 25 up to the last index.
        Assert.InRange(MazeGame.levelIndex, 25, LevelRes.levels.Count - 1);
        Assert.Contains("[MetaUnity] 4098 level" + MazeGame.levelIndex, TestHost.Lines);
    }

    [Fact]
    public void WithAVideoReadyTheLastLifeIsWonBackByWatchingItForNoGold()
    {
        MazeGame game = LastLifeLost(29, videoReady: true);

        ResumePanel resume = game.gamePanel.resumePanel;
        Assert.True(resume.gameObject.activeSelf);
        // With a video ready, the video button takes input and the gold button does not, even with
        // gold available.
        Assert.True(resume.imgVideo.GetComponent<EventTrigger>().enabled);
        Assert.False(resume.imgGold.GetComponent<EventTrigger>().enabled);
        Hands.Play("press ResumePanel OnVideo", "wait 1");
        AssertRunsAgainWithOneLife(game);
        // Watching costs nothing: the 29 gold is unchanged.
        Assert.Equal(29, GameUser.Instance().gold);
    }

    [Fact]
    public void AfterAnOnlineRaceAWatchedVideoGives20Gold()
    {
        NewPlayer(0);
        System.Environment.SetEnvironmentVariable("MAZE_VIDEO_READY", "1");
        BotResult(false);
        Hands.Play("press FinishPanel OnVideo", "wait 0.1");
        // 0 + 20 gold, kept in memory and saved.
        Assert.Equal(new[] { 20, 20 }, new[] { GameUser.Instance().gold, SavedGold() });
    }

    [Fact]
    public void TheRatePromptOpensOnTheOnlineWinTheRemoteConfigNamesUntilRated()
    {
        NewPlayer(0);
        // rate_times=1 lets the first online win open the rate prompt.
        System.Environment.SetEnvironmentVariable("MAZE_REMOTE_CONFIG", "share_link=x;rate_times=1");
        FinishPanel finish = BotResult(true);
        Assert.True(finish.ratePanel.activeSelf);
        Hands.Play("press RatePanel OnRate", "wait 0.6");
        // Rating is stored as "true" under hasRate, which keeps the prompt from opening on later
        // wins.
        Assert.Equal("true", Storage.ReadConfig("hasRate"));
        Assert.False(finish.ratePanel.activeSelf);
        Assert.Contains("[VectorNative] 106 ", TestHost.Lines);

        Hands.Play("press FinishPanel OnNewMatch", "wait 0.5");
        Assert.False(BotResult(true).ratePanel.activeSelf);
        // winTimes still counts every win: 2 after the two races.
        Assert.Equal("2", Storage.ReadConfig("winTimes"));
    }

    [Fact]
    public void AnOnlineResultOffersTheGiftOnceItsWaitIsOverThenALongerWaitAndThe100GoldRole()
    {
        NewPlayer(0);
        int now = (int)System.DateTime.Now.TimeOfDay.TotalSeconds;
        Storage.WriteConfig("dayGiftTime", System.DateTime.Now.DayOfYear.ToString());
        Storage.WriteConfig("giftCount", "0");
        // The gift's last time is set 181 s before now within today's count and day, which the
        // first assertion shows is past its wait.
        Storage.WriteConfig("giftTime", (now - 181).ToString());
        Business business = BotResult(false).business;
        Assert.True(business.giftGO.activeSelf);
        Assert.False(business.hundredBuyRoleGO.activeSelf);

        Hands.Play("press FinishPanel OnGift", "wait 0.1");
        Assert.Equal(new[] { 20, 20 }, new[] { GameUser.Instance().gold, SavedGold() });
        Hands.Play("press GiftPanel(Clone) OnOk", "wait 0.1");
        Assert.True(business.waitGiftGO.activeSelf);
        // After the gift is taken, the next one waits longer, shown here as 11:59.
        Assert.Contains("[text] Canvas/FinishPanel/business/waitGift/time: 11:59", TestHost.Lines);

        // The next result: the gift's wait is far off, and 100 gold buys role_1.
        GameUser.Instance().gold = 100;
        Hands.Play("press FinishPanel OnNewMatch", "wait 0.5");
        Assert.True(BotResult(false).business.hundredBuyRoleGO.activeSelf);
        Hands.Play("press FinishPanel OnHundredBuyRole", "wait 1.5");
        // The offer leads to role selection with the coin unlock priced at 100.
        Assert.True(GameObject.Find("roleSelectPanel").activeSelf);
        Assert.Contains("[text] Canvas/roleSelectPanel/roleBuild/coinUnlock/num: 100", TestHost.Lines);
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void NextIsHiddenAfterTheLastLevelAndWrapsToTheFirst()
    {
        // The last index in LevelRes.levels, won at once.
        MazeGame game = Level(LevelRes.levels.Count - 1, 100);
        Win(game);
        Hands.Play("wait 2.5");
        Assert.True(game.selfRole.isWin);
        Assert.False(game.finishPanel.nextBtn.activeSelf);

        Hands.Play("press FinishPanel OnNext", "wait 0.1");
        Assert.Equal(0, MazeGame.levelIndex);
        // OnNext wraps to index 0 and logs the start of level 0.
        Assert.Contains("[MetaUnity] 4098 level0", TestHost.Lines);
    }

    [Fact]
    public void AnEmojiShowsAboveTheRoleAndOnTheResultsAndItsAchievementTipFollows()
    {
        NewPlayer(100);
        MazeGame game = BotRace();

        // The button is dragged to the left edge, then tapped open.
        Hands.Play("press EmojiPanel OnPointerDown 660,440", "press EmojiPanel OnDrag 100,700",
            "press EmojiPanel OnPointerUp 100,700", "wait 0.5", "press EmojiPanel OnPointerDown 100,700",
            "press EmojiPanel OnPointerUp 100,700");
        // The dragged button's place is stored as the start of an x-separated position.
        Assert.StartsWith("-304.5x", Storage.ReadConfig("emojiPosition"));
        // The second tap, without a drag, opens the emoji list.
        Assert.True(GameObject.Find("EmojiPanel/emoji0/contain").activeSelf);
        Hands.Play("press EmojiPanel OnPublicEmoji BtnHappy", "wait 0.1");
        Assert.NotNull(game.gamePanel.transform.Find("emoji_happy(Clone)").GetComponent<MazeEmoji>());
        // The first emoji sent sets its achievement flag in config at once; the tip waits for the
        // results.
        Assert.Equal("true", Storage.ReadConfig("achieve_FstSendEmj"));

        Win(game);
        Hands.Play("wait 2.2", "press EmojiPanel OnEmoji", "press EmojiPanel OnPublicEmoji BtnSmile", "wait 1");
        Assert.True(game.finishPanel.gameObject.activeSelf);
        // An emoji sent after the win lands on player 1's slot on the results panel, not above the
        // role.
        Assert.NotNull(game.finishPanel.p1.transform.Find("emoji_smile(Clone)"));
        Assert.Contains("[text] Canvas/TipPanel(Clone)/title: First emoji sent!", TestHost.Lines);
        Assert.Contains(AchieveSystem.FstSendEmj, GameUser.Instance().achieves);
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void AnAchievementIsGrantedOnlyOnce()
    {
        NewPlayer(0);
        // A bare canvas to receive the tip panel that CheckFinishPanel creates.
        GameObject canvas = new GameObject("Canvas");
        AchieveSystem.WriteAchieve(AchieveSystem.FstUseProp);
        // CheckFinishPanel reports true when there is a new achievement to show; repeating the
        // same write grants nothing further, so the second check returns false.
        Assert.True(AchieveSystem.CheckFinishPanel(canvas));
        AchieveSystem.WriteAchieve(AchieveSystem.FstUseProp);
        Assert.False(AchieveSystem.CheckFinishPanel(canvas));

        // The reward is granted once: 0 + 5 gold, saved, and a single tip panel.
        Assert.Equal(new[] { 5, 5 }, new[] { GameUser.Instance().gold, SavedGold() });
        Assert.Single(canvas.GetComponentsInChildren<TipPanel>());
    }
}

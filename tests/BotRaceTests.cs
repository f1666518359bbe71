using System;
using System.Linq;
using com.vector.NetworkData;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The race against the bot (LuckyEgg) and the guided first race, played as the start plays them; then the rules
/// they rest on: the bot's path, the maze a seed gives.
/// </summary>
public class BotRaceTests
{
    [Fact]
    public void ABotRaceFromTheMenuEndsOnTheResultsAndTheBotLeavesTenSecondsLater()
    {
        TestHost.Begin();
        GameUser.Instance().winCount = 0;
        NetWorkManager.IsGameGuide = false;
        Hands.Load("MazeGame");
        Hands.Play("press NetWorkManager ActiveLuckyEgg");
        Assert.True(NetWorkManager.IsGameBot && NetWorkManager.IsPlayerHost);
        Assert.Equal(LuckyEgg.instance.name, NetWorkManager.s_aPlayers[1].name);
        // A seed as ActiveLuckyEgg draws one (any int from 0 up): its maze starts with the floating floor and shows
        // no bomb for 55 s, so nothing the bot picks up reaches the player here.
        NetWorkManager.m_iHosterRandSeed = 125;

        // The player's CHECK_GAMEINIT reaches the bot, whose PLAY_START starts the race; the swipe moves the player
        // and the bot's own moves (planned by itself) reach its role through BotMessage.
        Hands.Play("scene MazeGameOnline", "wait 3", "swipe up", "wait 5");
        MazeGame game = Object.FindObjectOfType<MazeGame>();
        Assert.Equal(MazeGame.Status.RUNNING, game.status);
        Assert.True(game.selfRole.curPoint.m_Row >= 6);
        MazePos botSpawn = game.mazeWay.reborns[1];
        Assert.Contains(game.p2Role.eventList, b => b.roleEvent == MazeRoleEvent.MOVE && !b.mazePos.Equal(botSpawn));

        // The bot reaches the target: its WIN comes as LuckyEgg sends it (the whole run takes it 60 to 150 s).
        int lost = GameUser.Instance().lostCount;
        Hands.BotWins(game);
        Hands.Play("wait 2.5");
        Assert.True(game.finishPanel.gameObject.activeSelf);
        Assert.Contains("[text] Canvas/FinishPanel/lastWord: You Lose", TestHost.Lines);
        Assert.Equal(new[] { 0, 1 }, new[] { NetWorkManager.m_iP1WinCount, NetWorkManager.m_iP2WinCount });
        Assert.Equal("1", game.finishPanel.m_pTXP2WinCount.text);
        Assert.Equal(lost + 1, GameUser.Instance().lostCount);

        // A rematch waits for the bot until it leaves, ten seconds after the results.
        Hands.Play("press FinishPanel OnRematch", "wait 1");
        Assert.NotNull(WaitPlayer.instance);
        Hands.Play("wait 7");
        Assert.NotNull(WaitPlayer.instance);
        Hands.Play("wait 2");
        Assert.Null(WaitPlayer.instance);
        Assert.Contains("[text] Canvas/FinishPanel/p2/status/title: Left", TestHost.Lines);
        Assert.Contains("[text] Canvas/FinishPanel/DialogPanel(Clone)/text: The player has left.", TestHost.Lines);

        Hands.Play("press FinishPanel OnNewMatch", "wait 0.5");
        Assert.False(NetWorkManager.IsGameBot);
        Assert.Null(LuckyEgg.instance);
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void ANewPlayerIsGuidedToFinishGuideAndNewGuyIsClearedAndSaved()
    {
        TestHost.Begin();
        GameUser.Clear();
        Hands.Load("Login");
        Hands.Play("wait 3.5");
        Assert.True(NetWorkManager.IsGameGuide);
        MazeGame game = Object.FindObjectOfType<MazeGame>();
        MazeGuide guide = Object.FindObjectOfType<MazeGuide>();

        // On each guide cell the hand shows the swipe to make; two help props stop the race until their layer's
        // button hides it.
        var steps = new[] { ("up", 0), ("right", 0), ("up", 1), ("left", 0), ("up", 2), ("right", 0), ("up", 0) };
        foreach (var (swipe, layer) in steps)
        {
            Assert.Equal((int)Enum.Parse<TouchBase.ArrowType>(swipe, true), guide.myAnim.GetInteger("AnimState"));
            Hands.Play("swipe " + swipe, "wait 3.5");
            if (layer == 0)
                continue;
            Assert.True(guide.stopTheGame);
            Assert.True((layer == 1 ? guide.objGuidLayer1 : guide.objGuidLayer2).activeSelf);
            Hands.Play("press MazeGuide HideLayer " + layer, "wait 3.5");
        }

        Assert.True(game.selfRole.isWin);
        Assert.True(game.p2Role.curPoint.Equal(guide.botWays[0]));
        Assert.True(game.finishPanel.finishGuideGO.activeSelf);
        Assert.False(game.finishPanel.gameObject.activeSelf);
        Assert.False(GameUser.Instance().newGuy);
        Assert.Contains("\"newGuy\":false", Storage.ReadConfig("infos"));

        Hands.Play("back", "wait 0.5");
        Assert.False(NetWorkManager.IsGameGuide);
        Assert.Null(LuckyEgg.instance);
        Assert.Empty(TestHost.Exceptions());
    }

    static MazeWay Level0()
    {
        TestHost.Begin();
        return Hands.Level(0).mazeWay;
    }

    [Fact]
    public void TheBotsPathGoesAroundWallsAndNoneLeadsIntoAWall()
    {
        MazeWay way = Level0();
        Astar astar = new Astar(way);

        // From the spawn (0,4) to the target (15,4): the wall at (6,4) is passed by (6,5); 17 steps, each to a
        // neighbouring walkable cell.
        AstarPoint p = astar.FindPath(new AstarPoint(4, 0), new AstarPoint(4, 15));
        int steps = 0;
        bool viaCol5 = false;
        for (; p.ParentPoint != null; p = p.ParentPoint, steps++)
        {
            Assert.Equal(1, Math.Abs(p.X - p.ParentPoint.X) + Math.Abs(p.Y - p.ParentPoint.Y));
            Assert.True(way.GetCell(p.Y, p.X).TriggerMove(false));
            viaCol5 |= p.Y == 6 && p.X == 5;
        }
        Assert.Equal(new[] { 4, 0, 17 }, new[] { p.X, p.Y, steps });
        Assert.True(viaCol5);
        Assert.Null(astar.FindPath(new AstarPoint(4, 0), new AstarPoint(4, 6)));
    }

    [Fact]
    public void OneSeedGivesOneMazeAndThePlayCountPicksTheGroups()
    {
        MazeWay way = Level0();
        Func<int, int, bool, string> build = (seed, playTimes, guide) =>
        {
            way.CreateEnv(seed, playTimes, 0, guide);
            Hands.Play("wait 0.1");
            return way.maxRow + " " + string.Join(" ", way.cells.SelectMany(c => c.widgets).Select(w => w.name));
        };

        string maze = build(125, 0, false);
        Assert.Equal(maze, build(125, 0, false));
        Assert.NotEqual(maze, build(42, 0, false));
        // Start, the six entries of group 0 (eight segments of 8 rows), end; more plays take pairs from group 1.
        Assert.StartsWith("72 ", maze);
        Assert.StartsWith("80 ", build(125, 10, false));
        // The guide is segment 1100 alone, whatever the seed.
        Assert.Equal(build(1, 0, true), build(125, 0, true));
        Assert.Equal(26, way.maxRow);
        Assert.Empty(TestHost.Exceptions());
    }
}

using UnityEngine;
using Xunit;

public class SingleLevelTests
{
    static MazeGame StartLevel0()
    {
        TestHost.Begin();
        MazeGame.levelIndex = 0;
        Hands.Load("MazeGameSingle");
        MazeGame game = Object.FindObjectOfType<MazeGame>();
        Hands.Play("wait 2.5");
        Assert.Equal(MazeGame.Status.RUNNING, game.status);
        return game;
    }

    [Fact]
    public void Level0IsWonBySwipingToTheTarget()
    {
        MazeGame game = StartLevel0();
        Assert.Equal(new[] { 0, 4 }, new[] { game.selfRole.curPoint.m_Row, game.selfRole.curPoint.m_Col });

        Hands.Play("swipe up", "wait 2.5", "swipe right", "wait 2", "swipe up", "wait 2", "swipe left",
            "wait 2.5", "swipe up", "wait 2.5", "swipe right", "wait 1.5", "swipe up", "wait 3");

        Assert.True(game.selfRole.isWin);
        Assert.True(game.finishPanel.gameObject.activeSelf);
        Assert.Empty(TestHost.Exceptions());
    }
}

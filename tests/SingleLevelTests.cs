using Xunit;

public class SingleLevelTests
{
    static MazeGame StartLevel0()
    {
        TestHost.Begin();
        MazeGame game = Hands.Level(0);
        Hands.Play("wait 2.5");
        Assert.Equal(MazeGame.Status.RUNNING, game.status);
        return game;
    }

    [Fact]
    public void Level0IsWonBySwipingToTheTarget()
    {
        MazeGame game = StartLevel0();
        Assert.Equal(new[] { 0, 4 }, new[] { game.selfRole.curPoint.m_Row, game.selfRole.curPoint.m_Col });

        Hands.Play(Hands.WinLevel0);

        Assert.True(game.selfRole.isWin);
        Assert.True(game.finishPanel.gameObject.activeSelf);
        Assert.Empty(TestHost.Exceptions());
    }
}

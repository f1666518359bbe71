using com.vector.NetworkData;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules a single-player level rests on, each played on a level loaded as the start loads it.
/// </summary>
public class MazeRuleTests
{
    static MazeGame Load(int level)
    {
        TestHost.Begin();
        return Hands.Level(level);
    }

    static int[] At(MazePos p)
    {
        return new[] { p.m_Row, p.m_Col };
    }

    [Fact]
    public void Level0CellsRebornPointsAndWalls()
    {
        MazeGame game = Load(0);
        MazeWay way = game.mazeWay;
        MazeRole role = game.selfRole;

        // 16 rows of 10 columns; a column past either side does not wrap into the next row.
        Assert.NotNull(way.GetCell(0, 9));
        Assert.NotNull(way.GetCell(15, 0));
        Assert.Null(way.GetCell(-1, 4));
        Assert.Null(way.GetCell(16, 4));
        Assert.Null(way.GetCell(0, 10));
        Assert.Null(way.GetCell(1, -1));

        // Reborn points (0,4), (0,5), (7,7). Before the race none is active: the first one is the answer.
        MazePos fire = new MazePos(9, 6);
        Assert.Equal(new[] { 0, 4 }, At(way.FindReborn(fire, true)));
        // Running on row 0 activates the two start points; of two as near, the later wins; (7,7) is not active yet.
        Hands.Play("wait 2.5");
        Assert.Equal(new[] { 0, 5 }, At(way.FindReborn(fire, true)));
        way.ActiveReborn(new MazePos(7, 0));
        Assert.Equal(new[] { 7, 7 }, At(way.FindReborn(fire, true)));

        // A run stops before the wall at (0,1); a swipe off the edge, then into the wall, only turns the role.
        Hands.Play("swipe left", "wait 1.5", "swipe down", "wait 0.5");
        Assert.Equal(new[] { 0, 2 }, At(role.curPoint));
        Assert.Equal((int)MazeArrow.Down, role.cacheArrow);
        Hands.Play("swipe left", "wait 0.5");
        Assert.Equal(new[] { 0, 2 }, At(role.curPoint));
        Assert.Equal((int)MazeArrow.Left, role.cacheArrow);
        Assert.Equal(180f, role.transform.eulerAngles.y, 1);
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void FireFloorCostsALifeAndTheRoleIsRebornNearby()
    {
        MazeGame game = Load(0);
        MazeRole role = game.selfRole;

        Hands.Play("wait 2.2", "swipe up", "wait 2.2", "swipe right", "wait 1.6", "swipe up", "wait 2.1",
            "swipe left", "wait 0.1", "swipe up", "wait 1");
        Assert.True(role.activeAmanda);
        Assert.Equal("fireFloor", role.LastBlock().extraStr);
        Assert.Equal(5, game.gamePanel.heartsManager.hearts);

        Hands.Play("wait 2");
        Assert.Equal(4, game.gamePanel.heartsManager.hearts);
        Assert.Contains("[text] Canvas/GamePanel/hearts/num: 4", TestHost.Lines);
        Assert.Equal(MazeRoleEvent.REBORN, role.LastBlock().roleEvent);
        Assert.Equal(new[] { 7, 7 }, At(role.curPoint));
        Assert.False(role.activeAmanda);

        // Input is open again.
        Hands.Play("swipe up", "wait 1");
        Assert.Equal(new[] { 8, 7 }, At(role.curPoint));
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void FloatingFloorCarriesTheRoleOverTheGap()
    {
        MazeGame game = Load(2);
        MazeRole role = game.selfRole;

        // Rows 8 and 9 hold only the floor's path: an empty cell is no cell unless asked for bare.
        Assert.Null(game.mazeWay.GetCell(8, 0));
        Assert.Empty(game.mazeWay.GetCell(8, 0, false).widgets);

        // The floor (7,4) is away when the role arrives at (6,4); the held swipe boards it once it docks.
        Hands.Play("wait 2.5", "swipe up", "wait 2.5");
        Assert.Equal(new[] { 6, 4 }, At(role.curPoint));
        Assert.Null(role.trusteeshipTarget);
        Hands.Play("wait 4.5");
        Assert.Equal("woodFloor_7_4", role.trusteeshipTarget.name);

        // Carried with no swipe to (9,4), then a swipe steps off onto the far side.
        Hands.Play("wait 3.5");
        Assert.Equal(new[] { 9, 4 }, At(role.curPoint));
        Assert.Equal(9 * MazeGame.SIZE, role.transform.localPosition.z, 2);
        Hands.Play("swipe up", "wait 0.5");
        Assert.Null(role.trusteeshipTarget);
        Assert.True(role.curPoint.m_Row >= 10);
        Assert.Empty(TestHost.Exceptions());
    }
}

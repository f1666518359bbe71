/*
 * Runs GameUser through its local save cycle: nothing saved makes ReadFromLocal fail, OriginFill
 * gives a new player the free roles, three build themes and emoji theme 0, Save then ReadFromLocal
 * restores the saved state, and Clear resets it.
 */
using Xunit;

public class GameUserTests
{
    [Fact]
    public void UserIsFilledSavedAndReadBack()
    {
        TestHost.Begin();
        GameUser.Clear();
        Assert.False(GameUser.ReadFromLocal());

        GameUser.OriginFill();
        var user = GameUser.Instance();
        Assert.True(user.newGuy);
        Assert.Equal(RolesRes.FreeList(), user.roles);
        Assert.Equal(new[] { GameRes.THEME_GREEN, GameRes.THEME_DESERT, GameRes.THEME_SNOW }, user.buildThemes);
        Assert.Equal(new[] { 0 }, user.emojiThemes);

        user.gold = 120;
        user.winCount = 3;
        GameUser.Save();
        string saved = UnityEngine.JsonUtility.ToJson(user);
        // Changed after saving, so a read that succeeds must overwrite it with the saved 120.
        user.gold = 5;
        Assert.True(GameUser.ReadFromLocal());
        Assert.Equal(saved, UnityEngine.JsonUtility.ToJson(GameUser.Instance()));

        GameUser.Clear();
        Assert.Equal(0, GameUser.Instance().gold);
        Assert.False(GameUser.ReadFromLocal());
    }
}

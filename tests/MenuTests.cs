using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    // A fresh player (the free role) with the given gold in the menus, on the main panel.
    static GameUser Menus(int gold)
    {
        TestHost.Begin();
        GameUser user = GameUser.Instance();
        user.gold = gold;
        user.roles = new List<string> { "role_0" };
        user.curUseRole = "role_0";
        UIManager.showPanel = null;
        Hands.Load("MazeGame");
        Assert.True(GameObject.Find("mainPanel").activeSelf);
        return user;
    }

    // The roles tab scrolled to role_1 (100 gold) and its gold unlock pressed.
    static readonly string[] BuyRole1 = { "press roleSelectPanel OnChangeChoice 1",
        "press roleSelectPanel/roleBuild/roles/scroll ScrolltoTarget 2", "wait 1.5", "press roleSelectPanel OnUnLockGold" };

    [Fact]
    public void LoginSendsANewPlayerToTheGuideAndAReturningOneToTheMenus()
    {
        TestHost.Begin();
        GameUser.Clear();
        NetWorkManager.IsGameGuide = false;
        Hands.Load("Login");
        Hands.Play("wait 0.1");
        Assert.Equal("MazeGameOnline", SceneManager.GetActiveScene().name);
        Assert.True(NetWorkManager.IsGameGuide);
        Assert.Equal(RolesRes.FreeList(), GameUser.Instance().roles);
        Assert.Contains("\"newGuy\":true", Storage.ReadConfig("infos"));

        // The next start: the saved player, done with the guide and with a first win, is read back and goes to
        // the menus, whose main panel grants the FstWon achievement's 20 gold.
        GameUser.Instance().newGuy = false;
        GameUser.Instance().gold = 77;
        GameUser.Save();
        AchieveSystem.WriteAchieve(AchieveSystem.FstWon);
        string saved = Storage.ReadConfig("infos");
        GameUser.Clear();
        Storage.WriteConfig("infos", saved);
        NetWorkManager.IsGameGuide = false;
        UIManager.showPanel = null;
        Hands.Load("Login");
        Hands.Play("wait 1.5");
        Assert.Equal("MazeGame", SceneManager.GetActiveScene().name);
        Assert.Equal("mainPanel", UIManager.showPanel);
        Assert.Equal("97", GameObject.Find("topPanel/gold/num").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Contains(AchieveSystem.FstWon, GameUser.Instance().achieves);
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void ShopBuysAndSelectsARoleAnEmojiAndABuildWithGold()
    {
        GameUser user = Menus(1100);
        Hands.Open("roleSelectPanel");
        Hands.Play(BuyRole1);
        Hands.Play("press roleSelectPanel OnSelect");
        Assert.Contains("role_1", user.roles);
        Assert.Equal("true", Storage.ReadConfig("achieve_" + AchieveSystem.NewRole));
        Assert.Contains("\"curUseRole\":\"role_1\"", Storage.ReadConfig("infos"));

        Hands.Play("press roleSelectPanel OnChangeChoice 2", "press roleSelectPanel OnEmojiUnlockGold 1",
            "press roleSelectPanel OnEmojiSelect 1");
        Assert.Equal(1, user.curEmojiTheme);

        // The fourth build on sale is the dark theme.
        Hands.Play("press roleSelectPanel OnChangeChoice 3", "press roleSelectPanel/roleBuild/builds/scroll ScrolltoTarget 4",
            "wait 1.5", "press roleSelectPanel OnUnLockGold", "press roleSelectPanel OnSelect", "back", "wait 0.1");
        Assert.Equal(GameRes.THEME_DARK, user.curBuildTheme);
        // 100 for the role, 20 back for the NewRole achievement, 500 for the emoji, 500 for the build.
        Assert.Equal(20, user.gold);
        Assert.True(GameObject.Find("mainPanel").activeSelf);
        Assert.Equal(GameRes.THEME_DARK, UI3DEnv.curIndex);
        Assert.StartsWith("role_1", Object.FindObjectOfType<UI3DEnv>().roleGO.name);
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void ProfileShowsTheFiguresLeadsToTheShopsCoinsAndBackToMain()
    {
        GameUser user = Menus(10);
        user.winCount = 2;
        user.lostCount = 1;
        Hands.Open("profilePanel");
        Assert.Equal(new[] { "wins: 2", "losses: 1", "rate: 66%" },
            TestHost.Lines.FindAll(l => l.StartsWith("[text] Canvas/profilePanel/")).ConvertAll(l => l.Substring(27)));

        Hands.Play("press topPanel/gold OnClickAdd");
        Assert.True(Object.FindObjectOfType<RoleSelectPanel>().m_pObjCoinSelect.activeInHierarchy);
        Hands.Play("back");
        Assert.True(GameObject.Find("profilePanel").activeSelf);
        Hands.Play("back");
        Assert.True(GameObject.Find("mainPanel").activeSelf);
        Assert.Equal("mainPanel", UIManager.showPanel);
        Assert.Empty(TestHost.Exceptions());
    }

    [Fact]
    public void ShopRefusesTooLittleGoldAnOwnedRoleAndAnUnpaidPurchase()
    {
        GameUser user = Menus(50);
        Hands.Open("roleSelectPanel");
        Hands.Play(BuyRole1);
        Hands.Play("wait 0.1");
        Assert.Equal("Gold is not enough!", Object.FindObjectOfType<DialogPanel>().mText.text);
        Assert.Equal(new[] { "role_0" }, user.roles);

        user.gold = 500;
        user.AddRole("role_1");
        Hands.Play("press roleSelectPanel OnUnLockGold");
        Assert.Equal(500, user.gold);

        // The money role and a coin pack go to the platform's billing, which answers unpaid.
        Hands.Play("press roleSelectPanel/roleBuild/roles/scroll ScrolltoTarget 4", "wait 1.5",
            "press roleSelectPanel OnUnLockMoney", "press roleSelectPanel OnBuyCoins 500", "wait 1");
        Assert.Equal(500, user.gold);
        Assert.DoesNotContain("role_3", user.roles);
        Assert.Contains("[VectorNative] 112 com.cube.online.role3", TestHost.Lines);
        // Only a paid answer from the platform gives the role.
        VectorNativeInstance.DeliverCallback(0, "com.cube.online.role3");
        Assert.Contains("role_3", user.roles);
        Assert.Equal(520, user.gold); // no gold spent; 20 for the NewRole achievement
        Assert.Empty(TestHost.Exceptions());
    }
}

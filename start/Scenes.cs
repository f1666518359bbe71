// The scenes, built in code when they are loaded: the root objects that the scripts find by name or type, with
// the references a scene file would set; the panels are copies of the views under Resources/prefabs/ui.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void RegisterAll()
    {
        EngineHost.RegisterScene("Login", BuildLogin);
        EngineHost.RegisterScene("MazeGame", BuildMenu);
        EngineHost.RegisterScene("MazeGameSingle", () => BuildRace(true));
        EngineHost.RegisterScene("MazeGameOnline", () => BuildRace(false));
    }

    /// <summary>
    /// The start-up work of the Login scene: tables, settings, and the player read back or filled new and saved.
    /// A scene loaded first (by the start or a test) needs it as well.
    /// </summary>
    public static void EnsureInit()
    {
        InitScript.InitAll();
        if (GameUser.Instance().roles.Count == 0 && !GameUser.ReadFromLocal())
        {
            GameUser.OriginFill();
            GameUser.Save();
        }
    }

    static void BuildLogin()
    {
        EnsureInit();
        List<GameObject> roots = new List<GameObject>();
        roots.Add(Platform());
        GameObject login = Make("Login", null, roots);
        login.AddComponent<NetWorkManager>();
        login.AddComponent<LoginStart>();
        Activate(roots);
    }

    /// <summary>
    /// The menus: UIManager on the Canvas shows the panel named by UIManager.showPanel; the top bar's gold; the
    /// shop (roleSelectPanel) and profile (profilePanel) views; the panels the files do not hold (main, matching,
    /// local-network list, friends, leaderboard) as plain objects; the 3D view of the chosen build and role, and
    /// the moving clouds.
    /// </summary>
    static void BuildMenu()
    {
        EnsureInit();
        List<GameObject> roots = new List<GameObject>();
        roots.Add(Platform());
        Make("FmodAudioSystem", null, roots).AddComponent<FmodAudioSystem>();
        Make("UI3DEnv", null, roots).AddComponent<UI3DEnv>();
        Make("PointLight", null, roots).AddComponent<PointLightFollow>().offsetPlayer = new Vector3(0, 1, 0);
        GameObject canvas = Canvas(null, roots);

        GameObject clouds = Make("clouds", canvas.transform, null);
        clouds.AddComponent<CloudManager>();
        Make("cloud0", clouds.transform, null).AddComponent<Image>();
        Make("cloud1", clouds.transform, null).AddComponent<Image>();
        GameObject top = Make("topPanel", canvas.transform, null);
        top.AddComponent<RectTransform>();
        TopPanel topPanel = top.AddComponent<TopPanel>();
        GoldGrow gold = Make("gold", top.transform, null).AddComponent<GoldGrow>();
        gold.goldText = Make("num", gold.transform, null).AddComponent<Text>();
        gold.addBtn = Make("add", gold.transform, null);
        topPanel.goldGrow = gold;
        List<GameObject> panels = new List<GameObject>();
        foreach (string name in new[] { "mainPanel", "matchingPanel", "wifiPanel", "friendsPanel", "leaderboardPanel" })
        {
            panels.Add(Make(name, canvas.transform, null));
            panels[panels.Count - 1].AddComponent<RectTransform>();
        }
        RoleSelectPanel shop = Panel<RoleSelectPanel>("RoleSelectPanel", canvas);
        shop.gameObject.name = "roleSelectPanel";
        ProfilePanel profile = Panel<ProfilePanel>("ProfilePanel", canvas);
        profile.gameObject.name = "profilePanel";
        panels.Add(shop.gameObject);
        panels.Add(profile.gameObject);

        // NetWorkManager wakes last: the local-network manager looks up UIManager then.
        GameObject net = Make("NetWorkManager", null, roots);
        net.AddComponent<NetWorkManager>();
        UIManager ui = canvas.AddComponent<UIManager>();
        ui.kbl = net.AddComponent<KeyBoardListener>();
        ui.GoldsGrow = gold;
        ui.topPanel = topPanel;
        ui.mainPanel = panels[0].transform;
        ui.roleSelectPanel = shop;
        ui.panels = panels.ToArray();
        Activate(roots);
    }

    /// <summary>
    /// A race: MazeGameSingle (a single-player level) or MazeGameOnline (two players; the guide when
    /// NetWorkManager.IsGameGuide).
    /// </summary>
    static void BuildRace(bool isSinglePlayer)
    {
        EnsureInit();
        List<GameObject> roots = new List<GameObject>();
        roots.Add(Platform());
        Make("FmodAudioSystem", null, roots).AddComponent<FmodAudioSystem>();

        GameObject root = Make("MazeGame", null, roots);
        MazeGame game = root.AddComponent<MazeGame>();
        game.isSinglePlayer = isSinglePlayer;
        game.pvpManage = root.AddComponent<NetWorkManager>();
        game.touchBase = root.AddComponent<TouchBase>();
        root.AddComponent<KeyBoardListener>();

        MazeDirector director = Make("MazeDirector", root.transform, null).AddComponent<MazeDirector>();
        game.director = director;
        GameObject mainCamera = Make("Main Camera", director.transform, null);
        mainCamera.tag = "MainCamera";
        director.mianCamera = mainCamera.AddComponent<Camera>();
        director.snapshotCamera = Make("SnapshotCamera", root.transform, null).AddComponent<Camera>();

        game.mazeWay = Make("MazeWay", root.transform, null).AddComponent<MazeWay>();
        Make("MazeStatic", game.mazeWay.transform, null).AddComponent<MazeStatic>();
        Make("MazeDynamic", game.mazeWay.transform, null).AddComponent<MazeDynamic>();
        game.roleGO = Make("roleGO", root.transform, null);

        MazeAudioListener listener = Make("AudioListener", root.transform, null).AddComponent<MazeAudioListener>();
        listener.offsetPlayer = new Vector3(0, 1, 0);
        PointLightFollow light = Make("PointLight", root.transform, null).AddComponent<PointLightFollow>();
        light.offsetPlayer = new Vector3(0, 1, 0);
        ShadowCamera shadow = Make("ShadowCamera", root.transform, null).AddComponent<ShadowCamera>();
        shadow.shareMaterial = Resources.Load<Material>("materials/shadow");
        shadow.mainCamera = director.mianCamera;
        shadow.shadowCamera = shadow.gameObject.AddComponent<Camera>();
        GameObject music = Make("MazeMusic", root.transform, null);
        FmodAudioPlayer player = music.AddComponent<FmodAudioPlayer>();
        player.isMusic = true;
        player.Event = "event:/Music/game";
        music.AddComponent<MazeMusic>();

        Camera uiCamera = Make("UICamera", null, roots).AddComponent<Camera>();
        director.uiCamera = uiCamera;
        GameObject canvas = Canvas(uiCamera, roots);
        game.readyPanel = Panel<ReadyPanel>("ReadyPanel", canvas);
        game.gamePanel = Panel<GamePanel>("GamePanel", canvas);
        director.gamePanel = game.gamePanel.gameObject;
        director.panel = Panel<MiniMapPanel>("MiniMapPanel", canvas);
        director.p2Flag = Panel<P2Flag>("P2Flag", canvas);
        if (!isSinglePlayer)
            Panel<EmojiPanel>("EmojiPanel", canvas);
        game.finishPanel = Panel<FinishPanel>("FinishPanel", canvas);
        game.finishPanel.finishGuideGO = Panel<FinishGuide>("FinishGuide", canvas).gameObject;
        // The gold counter shows over the finish and resume panels, so it is the canvas's own.
        game.finishPanel.goldGrow = Panel<GoldGrow>("GoldGrow", canvas);
        game.gamePanel.resumePanel = Panel<ResumePanel>("ResumePanel", canvas);
        if (NetWorkManager.IsGameGuide)
            Guide(canvas, game.touchBase);
        Activate(roots);
    }

    /// <summary>
    /// The guide's hand hints and its two help layers (HideLayer(1|2) is their button).
    /// </summary>
    static void Guide(GameObject canvas, TouchBase touchBase)
    {
        GameObject go = Make("MazeGuide", canvas.transform, null);
        go.AddComponent<RectTransform>();
        MazeGuide guide = go.AddComponent<MazeGuide>();
        guide.touchBase = touchBase;
        guide.myAnim = Make("hand", go.transform, null).AddComponent<Animator>();
        guide.objGuidLayer1 = Make("guideLayer1", go.transform, null);
        guide.objGuidLayer1.AddComponent<Animator>();
        guide.objGuidLayer1.SetActive(false);
        guide.objGuidLayer2 = Make("guideLayer2", go.transform, null);
        guide.objGuidLayer2.AddComponent<Animator>();
        guide.objGuidLayer2.SetActive(false);
    }

    // The platform bridge's callback objects, which the panels look up without a null check.
    static GameObject Platform()
    {
        GameObject go = Make("Platform", null, null);
        go.AddComponent<VectorNativeInstance>();
        go.AddComponent<MetaInstance>();
        return go;
    }

    static GameObject Canvas(Camera uiCamera, List<GameObject> roots)
    {
        GameObject go = Make("Canvas", null, roots);
        Canvas canvas = go.AddComponent<Canvas>();
        canvas.worldCamera = uiCamera;
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 1280);
        return go;
    }

    // A copy of the view prefabs/ui/<name> under the canvas, named as in the scene.
    static T Panel<T>(string name, GameObject canvas) where T : Component
    {
        GameObject go = Object.Instantiate(Resources.Load("prefabs/ui/" + name), canvas.transform) as GameObject;
        go.name = name;
        return go.GetComponent<T>();
    }

    // A new object; roots are made inactive and listed, so their scripts wake only once the scene is joined up.
    static GameObject Make(string name, Transform parent, List<GameObject> roots)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        else
            go.SetActive(false);
        if (roots != null)
            roots.Add(go);
        return go;
    }

    static void Activate(List<GameObject> roots)
    {
        foreach (GameObject go in roots)
            go.SetActive(true);
    }
}

/// <summary>
/// The Login scene's first frame: a new player (GameUser.newGuy) goes to the guided race against the bot,
/// everyone else to the menus.
/// </summary>
public class LoginStart : MonoBehaviour
{
    void Start()
    {
        GetComponent<NetWorkManager>().EventAutoLogin();   // the auto login; its session outlives the scene
        if (GameUser.Instance().newGuy)
        {
            NetWorkManager.IsGameGuide = true;
            GetComponent<NetWorkManager>().ActiveLuckyEgg();
            LoadingPanel.NextScene("MazeGameOnline");
        }
        else
        {
            LoadingPanel.NextScene("MazeGame");
        }
    }
}

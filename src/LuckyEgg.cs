/*
 * Runs a computer-controlled second player (game.p2Role) in a maze match and reports everything it
 * does as MazeEvents through game.pvpManage.BotMessage. HandsGame creates the single instance. A
 * CHECK_GAMEINIT message is answered with PLAY_START, and ReadyLuckyEgg then hooks the role's
 * trigger and arrival callbacks. InvokeUpdate is called each frame from outside. It counts down
 * timers, stops the role when a ray finds an active obstacle ahead, and calls GetASolution, which
 * picks a goal, plans an A* route into cachePath and sends one step at a time. Player events
 * arrive through GotMessageFromPlayer and start coroutines that send hit, recovery and emoji
 * events after delays. The shared fields lockTime, inMove and forceStop decide when the next step
 * may be planned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.vector.NetworkData;

public class LuckyEgg : MonoBehaviour {
    /// <summary>
    /// Singleton set only by HandsGame and cleared by ReleaseGame. HandsGame does nothing while it
    /// is non-null, so a second call keeps the existing bot and its playTimes.
    /// </summary>
    public static LuckyEgg instance;
    /// <summary>
    /// Display name chosen in Awake. The new modifier hides the inherited Object.name, so assigning
    /// this field does not rename the GameObject; HandsGame names that separately.
    /// </summary>
    public new string name;
    /// <summary>
    /// Holds the roleId of a role picked at random from RolesRes.roles in Awake.
    /// </summary>
    public string rolePath;
    /// <summary>
    /// Set in ReadyLuckyEgg and looked up again on every CHECK_GAMEINIT. Nearly every method
    /// dereferences it directly, so they all need initialisation to have happened first.
    /// </summary>
    private MazeGame game;
    /// <summary>
    /// While this is zero or more, incoming emojis are not answered. SendEmoji sets it to 3–10,
    /// InvokeUpdate lowers it by real time while it is positive, and each received emoji lowers it
    /// further.
    /// </summary>
    private float emojiCooldown = 0;
    /// <summary>
    /// Real seconds since SendEmoji last started. Once it passes 10, InvokeUpdate begins rolling
    /// for an unprompted emoji.
    /// </summary>
    private float emojiIdleTime = 0;
    /// <summary>
    /// Pending emoji indices. Each Enqueue is paired with one SendEmoji start, and each run
    /// dequeues at most one, so entries leave in arrival order.
    /// </summary>
    private Queue<int> cacheEmoji = new Queue<int>();
    /// <summary>
    /// Seconds before GetASolution may plan again. It counts down in InvokeUpdate and is set by
    /// ReadyLuckyEgg and the planners to pace decisions.
    /// </summary>
    private float lockTime = 0;
    /// <summary>
    /// True from sending a step toward the next path cell until the role reports arrival through
    /// OnRunToTarget. While it is true, GetASolution returns early.
    /// </summary>
    private bool inMove = false;
    /// <summary>
    /// Set by InvokeUpdate once an obstacle is seen ahead, so the stop MOVE is sent only once.
    /// While it is set, GetASolution drops the path instead of planning.
    /// </summary>
    private bool forceStop = false;
    /// <summary>
    /// Position with the highest row the role has reached. InvokeUpdate keeps it, and RebornRole
    /// uses it as the respawn reference outside guide mode.
    /// </summary>
    private MazePos cacheFarPos = new MazePos(0, 0);
    /// <summary>
    /// Window in which emoji replies are allowed. It is refreshed to 5–10 seconds on every running
    /// frame and counts down only after the game stops running, so replies stay possible briefly
    /// after play ends.
    /// </summary>
    private float silentTime = 0;
    /// <summary>
    /// Planned route with the role's current cell on top and the next step beneath it. A count of
    /// one or less means a new goal is needed.
    /// </summary>
    private Stack<MazePos> cachePath = new Stack<MazePos>();
    /// <summary>
    /// Found lazily by GuideMove and used in guide mode for both goals and respawn points.
    /// </summary>
    private MazeGuide mazeGuide;
    /// <summary>
    /// Stored once by HandsGame. In GetASolution, zero selects a different set of goal rolls, and
    /// any other value enables the rules based on row distance to the player.
    /// </summary>
    private int playTimes = 0;
    /// <summary>
    /// Theme index sent as extraStr with every emoji. It is zero in guide mode, otherwise a random
    /// index into GameRes.EmojiSellGold.
    /// </summary>
    private int curEmojiTheme = 0;
    /// <summary>
    /// Display names for the bot. Awake picks one at random from this list when not in guide mode.
    /// </summary>
    private static string[] fakeNames = {
                "John",
                "Michelle",
                "Amy",
                "Kim",
                "Mary",
                "David",
                "すずき",
                "くにはら",
                "みしょう",
                "고아라",
                "접속사",
                "Adriana",
                "Aimée",
                "Gaetano",
                "Giordano",
                "Giuseppe",
                "Frances",
                "Sultan",
                "Алла",
                "Анна",
                "范哥哥",
                "Sunny",
                "James",
                "Maria",
                "Michael",
                "Sarah",
                "Robert",
                "くぼかわ",
                "なつはら",
                "호격명사",
                "Alexane",
                "Amanda",
                "Salvatore",
                "Uberto",
                "Дуня",
                "Евгения",
                "May",
                "Clara",
                "Barbara",
                "Aika",
                "Yasmín",
                "Lily",
                "William",
                "Jessica",
                "Paul",
                "Crystal",
                "Peter",
                "そとま",
                "가변명사",
                "부사",
                "Anaïs",
                "Angèle",
                "Aurora",
                "Лариса",
                "Люба",
                "Тася",
                "Gilm",
                "Jutta",
                "Coral",
                "Zuria",
                "César",
                "范子",
                "Jennifer",
                "George",
                "Rachel",
                "Thomas",
                "Lisa",
                "Daniel",
                "うえやま",
                "형용사",
                "Andréanne",
                "Anna",
                "Susan",
                "Лиза",
                "Шурочка",
                "Шура",
                "Gluck",
                "Lenz",
                "Delphine",
                "Dorothy",
                "Bliss",
                "Cain",
                "Elizabeth",
                "Kevin",
                "Angela",
                "Richard",
                "Emily",
                "Charles",
                "Eva",
                "しょうだ",
                "Ange",
                "Angela",
                "Agnese",
                "Martha",
                "Груня",
                "Валенька",
                "Паша",
                "Jacobi",
                "Bree",
                "Alice",
                "Mark",
                "Eric",
                "Wren Halloway",
                "Edilaine",
                "沉沫",
                "Corin Vale",
                "Tobin Ashe",
                "Lumi 2040",
                "李小龍",
                "Nessa Brightwater",
                "野菜高",
                "Teresa",
                "kelu Tam",
                "cookie",
                "祥子",
                "Mansoor",
                "蔸蔸爸",
                "Suri Pelan",
                "小煜",
                "Oliver",
                "国际砖家",
                "Lan Vireo",
                "Mei Lanford",
                "Inés Caldera",
                "武林萌主",
                "Azhra",
                "玛丽炮弹",
                "kamali",
                "软妹收割机",
                "Mahmoud",
                "橙子",
                "Kurtz",
                "待我发光闪瞎你",
                "Orest Lavrin",
                "超人",
                "Idris Kalon",
                "镜心魔",
                "akhtar",
                "柠檬没我萌",
                "Barron",
                "我是学渣",
                "Nurul Sahra",
                "呦呦切克闹",
                "Lia Monteverde",
                "溫斯頓",
                "Gwen Marlow",
                "快跑吧你打不过我的",
                "Nélia",
                "宇智波赵四",
                "Ola",
                "水淼",
                "Karim Zafer",
                "傲视群雄",
                "Heike Lindqvist",
                "滴司机卡",
                "Ace",
                "淹死的鱼",
                "Rosana",
                "气质范",
                "Vesna Orlova",
                "温瞳",
                "Linh Bao",
                "魅魇",
                "Kaur",
                "小吃货",
                "Elzo",
                "豆漿油條",
                "Juhász",
                "君澜",
                "Hazby",
                "衹為伱乖",
                "Таня",
                "痞爷",
                "Oberoi",
                "怣",
                "kalander",
                "稻艹人",
                "Ko Pellin",
                "不良人",
                "Dora P",
                "萌萌的大白菜",
                "R. Widyasti Ayu",
                "正在加载中",
                "Nok Suwanna",
                "中国辣条协会会长",
                "Alina Kovrina",
                "咔嚓咔嚓",
                "te amo",
                "鸭梨",
                "Ewa",
                "凸凸凸凸",
                "Odah",
                "懒得起名",
                "Yalçın",
                "战五渣",
                "Loi",
                "春日野穹",
                "Dot Fenn",
                "银古",
                "González",
                "塞尔达",
                "Amel",
                "海贼王的男人",
                "bu sari",
                "夜神月",
                "Perssoñ",
                "杀生丸",
                "Yoon Dahye",
                "喜洋洋",
                "kai Morena",
                "哆啦B梦",
                "Надежда",
                "金木小天使",
                "Solanki",
                "佐为",
                "Мария",
                "有马贵将",
                "Tariq Noor",
                "月野兔",
                "FAIRY TAIL",
                "隔壁老王",
                "Farooq",
                "山雞",
                "Dimas Arya",
                "琦玉老师",
                "Silva",
                "火车来啦！污污污",
                "Ayşenur",
                "憤怒的小磚頭",
                "Vikram Soni",
                "北念",
                "Cida",
                "朝阳群众",
                "katia",
                "你的名字",
                "Min Jaehan",
                "炸鸡和啤酒",
                "Pico Velarde",
                "妈妈再扇我一次",
                "Carol",
                "我想静静",
                "ramón",
                "飛翔的荷蘭人",
                "Tomas Erran",
                "歪果仁",
                "Ozcan",
                "有本事你来追我啊",
                "Nazwa",
                "宝宝",
                "defne ay",
                "奔跑的兔子",
                "Zed Om",
                "神盾",
                "J. B.",
                "曼联",
                "Надежда",
                "詹姆斯",
                "Selin Yavuzkan",
                "库里",
                "Aina Rahmat",
                "哈登",
                "Yahya",
                "杜兰特",
                "Lulu88zq",
                "保罗",
                "Remy T.",
                "吃货",
                "Jakab",
                "不吃猫de鱼",
                "Oksana Velin",
                "大兄弟",
                "Han Soyu",
                "秋刀魚",
                "Rima",
                "尐酒窩",
                "Pippa417",
                "打豆豆",
                "Betty",
                "浪伱個浪",
                "Jolanta",
                "尛儍苽",
                "kwimble",
                "钱包，你都瘦了",
                "Felix",
                "野生大萝莉",
                "Mai Quynh",
                "优乐美",
                "Márta",
                "写张卷子冷静下",
                "Anan Kaewmala",
                "小黄鸭",
                "Fátima",
                "霍比特要長高",
                "Giada",
                "三无先森",
                "Karine",
                "萌你妹",
                "Frieda Almsted",
                "加载中",
                "Fürjes",
                "纠结伦",
                "Fürjes",
                "谁与争疯",
                "Moss",
                "卖樱桃的小丸子",
                "ELENI MAVRO",
                "联通联不通",
                "Ulf R.",
                "大能猫",
                "Soloman",
                "凹凸曼",
                "Noel",
                "蜡笔小旧",
                "Jodie Lark",
                "熊嘟嘟",
                "Pooja",
                "麦兜",
                "Mabel Quinn",
                "兔子吃萝卜",
                "Rosa Helena",
                "章鱼小丸子",
                "Белкина",
                "積木",
                "Ploy Sirikan",
                "木偶娃娃",
                "svetlana orlik",
                "幼稚园班长",
                "Nina 2077",
                "兔斯基",
                "Kristie",
                "阿狸",
                "Иришка",
                "小情歌",
                "Марина",
                "大白兔奶糖",
                "Татьяна",
                "小丑鱼",
                "luis pena",
                "粉红顽皮豹",
                "Araújo",
                "海绵宝宝",
                "Gennady Varlin",
                "可樂",
                "Fadilah",
                "橘子味的猫",
                "พิชิต",
                "我迷了鹿",
                "Alba",
                "熊猫先生",
                "Theresia",
                "柠萌",
                "Yuki Hanamori",
                "猫叔",
                "María",
                "提莫队长",
                "Frenz",
                "尐尐",
                "Kang Mirae",
                "加勒比海带",
                "Жумагул",
                "崩沙卡拉卡",
                "Britta Senn",
                "木冇鱼丸",
                "Stefani",
                "螞蟻絆大象",
                "Cleo Faria",
                "帅到拖网速",
                "Sandra",
                "中国先疯队大队长",
                "Виктория",
                "颜值界扛把子",
                "putri wenda",
                "流氓兔耍流氓",
                "Fon Ja",
                "总有刁民想害朕",
                "Ramos",
                "果果",
                "Yusuf Darwan",
                "打不过就跑",
                "Ria Ondel",
                "五行缺钱",
                "Swanson",
                "爽歪歪",
                "joyce",
                "萌面大盗",
                "Shirley",
                "幼儿园打手",
                "Payne",
                "灰常de二",
                "Сибиряк",
                "逗比中的战斗机",
                "Blondell",
                "动次打次",
                "Ateş",
                "萌萌哒",
                "Brabcová",
                "鱼塘总裁",
                "Nur Tiwi",
                "吃瓜群众",
                "Ram",
                "闲蛋小超人",
                "Jemma",
                "蓝翔老司机",
                "Müller",
                "美少女壮士",
                "Shelby",
                "亡者农药",
                "walker",
                "挖掘机",
                "DEWI LARAS",
                "皮卡丘",
                "Seo Hana",
                "頭號二货",
                "Коваль",
                "汪了个汪",
                "Jatmiko",
                "帐号已冻结",
                "Zoya",
                "棒棒糖",
                "Byerly",
                "少年先疯队",
                "Sarah",
                "灰机",
                "Conceição",
                "德玛西亚",
                "Thu Ngan Ha",
                "滑板鞋",
                "Rifcell",
                "魚丸粗面",
                "Rudi Ko",
                "有种放学别走",
                "Bayu Ren",
                "笑熬浆糊",
                "Miles Dorrin",
                "怕瓦落地",
                "Tessa K",
                "西紅柿炒番茄",
                "Escareño",
                "来瓶82年的矿泉水",
                "Dalia Dalia",
                "闪开别挡路",
                "Polina Vetrova",
                "穿越米线",
                "Kranitz",
                "美女哪里跑",
                "Lo Mira",
                "小叮当",
                "Kinna",
                "该用户已下线",
                "Tim",
                "小土逗",
                "Aoi Kitamura",
                "叽里咕噜",
                "Martinon",
                "范二的年代",
                "Patricia",
                "老坛酸菜面",
                "Otto Brandl",
                "Alvin Chow",
                "KATHLEEN"
            };
    /// <summary>
    /// Unit offsets to the four neighbours as (row, col): index 0 is row+1, 1 is col+1, 2 is row-1
    /// and 3 is col-1. Neighbour scans visit them in this order, and both PlanC's blocked indices
    /// and MazeWoodFloor.aiArrow values index this array.
    /// </summary>
    private static MazePos[] addPos = new MazePos[] {
                new MazePos(1, 0),
                new MazePos(0, 1),
                new MazePos(-1, 0),
                new MazePos(0, -1),
            };
    
    /// <summary>
    /// Runs inside AddComponent in HandsGame, before playTimes is assigned, so nothing here may
    /// read playTimes.
    /// </summary>
    private void Awake() {
        // Seeds Unity's shared random generator from a new GUID hash plus a ticks term in 0..9999,
        // so bot choices differ between runs. This also reseeds the generator for every other user
        // of UnityEngine.Random.
        UnityEngine.Random.InitState(Mathf.Abs(System.Guid.NewGuid().GetHashCode()) + (int)((System.DateTime.Now.Ticks % 1000000) / 100));
        curEmojiTheme = NetWorkManager.IsGameGuide ? 0 : UnityEngine.Random.Range(0, GameRes.EmojiSellGold.Length);
        name = NetWorkManager.IsGameGuide ? "Robot G" : fakeNames[UnityEngine.Random.Range(0, fakeNames.Length)];
        rolePath = RolesRes.roles[UnityEngine.Random.Range(0, RolesRes.roles.Count)].roleId;
        // Keeps the bot alive across scene loads; only ReleaseGame destroys it.
        DontDestroyOnLoad(gameObject);
    }
    
    /// <summary>
    /// Creates the bot GameObject and component only when none exists. playTimes is recorded only
    /// at that creation.
    /// </summary>
    public static void HandsGame(int playTimes) {
        if (instance == null) {
            GameObject botObject = new GameObject();
            instance = botObject.AddComponent<LuckyEgg>();
            botObject.name = "LuckyEgg";
            instance.playTimes = playTimes;
        }
    }
    
    /// <summary>
    /// Destroys the bot and clears the singleton, so the next HandsGame builds a bot with a new
    /// random name, role and theme.
    /// </summary>
    public static void ReleaseGame() {
        if (instance != null) {
            DestroyObject(instance.gameObject);
            instance = null;
        }
    }
    
    /// <summary>
    /// Connects the bot to the scene's MazeGame. Trigger contacts on p2Role go to OnTriggerHappen,
    /// and arrival at a move target goes to OnRunToTarget. Each call adds another MazeRoleTrigger.
    /// The random lockTime of up to 2.4 seconds delays the first planned move.
    /// </summary>
    public void ReadyLuckyEgg() {
        if (game == null) {
            game = FindObjectOfType<MazeGame>();
        }
        game.p2Role.gameObject.AddComponent<MazeRoleTrigger>().onTriggerHappen = OnTriggerHappen;
        game.p2Role.onRunToTarget = OnRunToTarget;
        lockTime = UnityEngine.Random.Range(0, 2.4f);
    }
    
    /// <summary>
    /// Entry point for messages from the player side; any type other than these two is ignored.
    /// </summary>
    public void GotMessageFromPlayer(MazeEvent newEvent) {
        switch (newEvent.type) {
            case MazeEventType.CHECK_GAMEINIT: {
                // Looks the game up again even when already cached. PLAY_START is answered before
                // ReadyLuckyEgg hooks the callbacks, so the start reply goes out before any bot
                // move.
                game = FindObjectOfType<MazeGame>();
                MazeEvent startEvent = new MazeEvent();
                startEvent.type = MazeEventType.PLAY_START;
                game.pvpManage.BotMessage(startEvent);
                ReadyLuckyEgg();
                break;
            }
            case MazeEventType.PLAY_EVENT: {
                CatchPlayEvent(newEvent);
                break;
            }
        }
    }
    
    /// <summary>
    /// Reacts to events raised on the player side. For a prop used on the bot, extraStr is the prop
    /// object's name, which a coroutine uses to send the hit after the prop's travel time. Each
    /// prop reply has a 1 in 5 chance of queuing emoji 1 or 2, each half the time; slow-down in
    /// guide mode always queues one.
    /// </summary>
    private void CatchPlayEvent(MazeEvent newEvent) {
        MazeBlock targetPoint = null;
        if (newEvent.roleEvent == MazeRoleEvent.INVOKE_BOMB) {
            // Coroutines are started by name, so several hits can be pending at once, each with
            // its own delay.
            StartCoroutine("BombRole", newEvent.extraStr);
            if (UnityEngine.Random.Range(0, 5) == 1) {
                cacheEmoji.Enqueue(UnityEngine.Random.Range(0, 2) == 1 ? 1 : 2);
                StartCoroutine("SendEmoji");
            }
        } else if (newEvent.roleEvent == MazeRoleEvent.INVOKE_SLOWSPEED) {
            StartCoroutine("SlowDownRole", newEvent.extraStr);
            if (UnityEngine.Random.Range(0, 5) == 1 || NetWorkManager.IsGameGuide) {
                cacheEmoji.Enqueue(UnityEngine.Random.Range(0, 2) == 1 ? 1 : 2);
                StartCoroutine("SendEmoji");
            }
        } else if (newEvent.roleEvent == MazeRoleEvent.INVOKE_VERTIGO) {
            StartCoroutine("VertigoInRole", newEvent.extraStr);
            if (UnityEngine.Random.Range(0, 5) == 1) {
                cacheEmoji.Enqueue(UnityEngine.Random.Range(0, 2) == 1 ? 1 : 2);
                StartCoroutine("SendEmoji");
            }
        } else if (newEvent.roleEvent == MazeRoleEvent.INVOKE_FLASH) {
            StartCoroutine("FlashInRole", newEvent.extraStr);
            if (UnityEngine.Random.Range(0, 5) == 1) {
                cacheEmoji.Enqueue(UnityEngine.Random.Range(0, 2) == 1 ? 1 : 2);
                StartCoroutine("SendEmoji");
            }
        } else if (newEvent.roleEvent == MazeRoleEvent.EMOJI) {
            // Replies only while the game is not finished and silentTime is still positive.
            if (game != null && game.status != MazeGame.Status.FINISH && silentTime > 0) {
                // A non-negative emojiCooldown holds replies back. Each incoming emoji wears it down
                // by 1 to 3. Once it is below zero, there is a 1 in 2 chance of replying with a
                // value 0 to 3.
                if (emojiCooldown >= 0) {
                    emojiCooldown -= UnityEngine.Random.Range(1.0f, 3f);
                } else if (UnityEngine.Random.Range(0, 2) == 1) {
                    cacheEmoji.Enqueue(UnityEngine.Random.Range(0, 4));
                    StartCoroutine("SendEmoji");
                }
            }
        } else if (newEvent.roleEvent == MazeRoleEvent.DIE && UnityEngine.Random.Range(0, 4) == 1) {
            cacheEmoji.Enqueue(UnityEngine.Random.Range(0, 2) == 1 ? 0 : 4);
            StartCoroutine("SendEmoji");
        }
        if (targetPoint != null) {
            game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
        }
    }
    
    /// <summary>
    /// Cooldown and idle time are reset before the 0.3–1 second wait, so emojis received during the
    /// wait already count against the new cooldown. The queued entry is sent from the bot's current
    /// cell with the current theme.
    /// </summary>
    IEnumerator SendEmoji() {
        emojiCooldown = UnityEngine.Random.Range(3, 10f);
        emojiIdleTime = 0;
        yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(0.3f, 1.0f));
        if (cacheEmoji.Count > 0) {
            MazeBlock targetPoint = new MazeBlock(game.p2Role.curPoint.Copy(), MazeRoleEvent.EMOJI, game.timestamp);
            targetPoint.extraInt = cacheEmoji.Dequeue();
            targetPoint.extraStr = curEmojiTheme.ToString();
            game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
        }
    }
    
    /// <summary>
    /// Finds the prop by object name and waits CalcCostTime of the squared distance between the bot
    /// and the prop, in real time so Time.timeScale does not stretch it, then reports BOMB at the
    /// bot's cell. Stopping RebornRole by name before restarting it means a second hit resets the
    /// respawn timer instead of queuing another respawn.
    /// </summary>
    IEnumerator BombRole(string widgetName) {
        MazeProps target = GameObject.Find(widgetName).GetComponent<MazeProps>();
        yield return new WaitForSecondsRealtime(target.CalcCostTime((game.p2Role.transform.position - target.transform.position).sqrMagnitude));
        MazeBlock targetPoint = new MazeBlock(game.p2Role.curPoint.Copy(), MazeRoleEvent.BOMB, game.timestamp);
        game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
        StopCoroutine("RebornRole");
        StartCoroutine("RebornRole");
    }
    
    /// <summary>
    /// Uses the same delay as BombRole, then reports SLOWSPEED at the bot's cell. No recovery event
    /// is scheduled here.
    /// </summary>
    IEnumerator SlowDownRole(string widgetName) {
        MazeProps target = GameObject.Find(widgetName).GetComponent<MazeProps>();
        yield return new WaitForSecondsRealtime(target.CalcCostTime((game.p2Role.transform.position - target.transform.position).sqrMagnitude));
        MazeBlock targetPoint = new MazeBlock(game.p2Role.curPoint.Copy(), MazeRoleEvent.SLOWSPEED, game.timestamp);
        game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
    }
    
    /// <summary>
    /// Uses the same delay, then reports VERTIGOIN. VertigoOutRole is restarted, so repeated hits
    /// push the end of the daze to 3.6 seconds after the last one.
    /// </summary>
    IEnumerator VertigoInRole(string widgetName) {
        MazeProps target = GameObject.Find(widgetName).GetComponent<MazeProps>();
        yield return new WaitForSecondsRealtime(target.CalcCostTime((game.p2Role.transform.position - target.transform.position).sqrMagnitude));
        MazeBlock targetPoint = new MazeBlock(game.p2Role.curPoint.Copy(), MazeRoleEvent.VERTIGOIN, game.timestamp);
        game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
        StopCoroutine("VertigoOutRole");
        StartCoroutine("VertigoOutRole");
    }
    
    /// <summary>
    /// Ends the daze by sending VERTIGOOUT from the bot's current cell. GetASolution holds planning
    /// while the role's vertigo effect object is active.
    /// </summary>
    IEnumerator VertigoOutRole() {
        yield return new WaitForSecondsRealtime(3.6f);
        MazeBlock targetPoint = new MazeBlock(game.p2Role.curPoint.Copy(), MazeRoleEvent.VERTIGOOUT, game.timestamp);
        game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
    }
    
    /// <summary>
    /// Uses the same delay, then reports FLASHIN. FlashOutRole gets the widget name so the bot
    /// reappears at that prop's cell.
    /// </summary>
    IEnumerator FlashInRole(string widgetName) {
        MazeProps target = GameObject.Find(widgetName).GetComponent<MazeProps>();
        yield return new WaitForSecondsRealtime(target.CalcCostTime((game.p2Role.transform.position - target.transform.position).sqrMagnitude));
        MazeBlock targetPoint = new MazeBlock(game.p2Role.curPoint.Copy(), MazeRoleEvent.FLASHIN, game.timestamp);
        game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
        StopCoroutine("FlashOutRole");
        StartCoroutine("FlashOutRole", widgetName);
    }
    
    /// <summary>
    /// After 1.32 seconds, sends a REBORN facing Up with extraStr "activeFlash". It uses the prop's
    /// grid cell, or the bot's own cell when the found object has no MazeWidget.
    /// </summary>
    IEnumerator FlashOutRole(string widgetName) {
        yield return new WaitForSecondsRealtime(1.32f);
        MazeWidget target = GameObject.Find(widgetName).GetComponent<MazeWidget>();
        MazePos pos = game.p2Role.curPoint.Copy();
        if (target != null) {
            pos = target.m_Pos.Copy();
        }
        MazeBlock targetPoint = new MazeBlock(pos, MazeRoleEvent.REBORN, game.timestamp);
        targetPoint.arrow = MazeArrow.Up;
        targetPoint.extraStr = "activeFlash";
        game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
    }
    
    /// <summary>
    /// Sends REBORN facing Up 1.6 seconds after a death. EggFindReborn gets the current cell and a
    /// reference point. In guide mode, once a MazeGuide has been found, the reference is the
    /// guide's P2 point; otherwise it is cacheFarPos.
    /// </summary>
    IEnumerator RebornRole() {
        yield return new WaitForSecondsRealtime(1.6f);
        if (NetWorkManager.IsGameGuide && mazeGuide != null) {
            MazeBlock targetPoint = new MazeBlock(game.mazeWay.EggFindReborn(game.p2Role.curPoint, mazeGuide.GetP2RebornPoint()), MazeRoleEvent.REBORN, game.timestamp);
            targetPoint.arrow = MazeArrow.Up;
            game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
        } else {
            MazeBlock targetPoint = new MazeBlock(game.mazeWay.EggFindReborn(game.p2Role.curPoint, cacheFarPos), MazeRoleEvent.REBORN, game.timestamp);
            targetPoint.arrow = MazeArrow.Up;
            game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
        }
    }
    
    /// <summary>
    /// Turns the role's trigger contacts into events, and only while the game is RUNNING. Speed
    /// floors react to ENTER, EXIT and STAY; every other widget reacts to ENTER only. Each contact
    /// sends at most one event, plus one extra INVOKE_FASTSPEED when leaving a fast floor.
    /// </summary>
    private void OnTriggerHappen(MazeRoleTrigger.TriggerEvent eventType, MazeWidget widget) {
        if (game.status != MazeGame.Status.RUNNING) {
            return;
        }
        MazeBlock targetPoint = null;
        
        if (widget.type == MazeWidget.Type.FLOOR_SLOW) {
            MazePos curPos = game.p2Role.curPoint;
            if (eventType == MazeRoleTrigger.TriggerEvent.ENTER) {
                targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.SPEEDMODFILY, game.timestamp);
                targetPoint.extraFloat = 0.42f;
            } else if (eventType == MazeRoleTrigger.TriggerEvent.EXIT) {
                targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.SPEEDMODFILY, game.timestamp);
                targetPoint.extraFloat = 1;
            } else if (eventType == MazeRoleTrigger.TriggerEvent.STAY && game.p2Role.speedScale >= 1) {
                targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.SPEEDMODFILY, game.timestamp);
                targetPoint.extraFloat = 0.42f;
            }
        } else if (widget.type == MazeWidget.Type.FLOOR_FAST) {
            MazePos curPos = game.p2Role.curPoint;
            if (eventType == MazeRoleTrigger.TriggerEvent.ENTER) {
                targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.SPEEDMODFILY, game.timestamp);
                targetPoint.extraFloat = 1.5f;
            } else if (eventType == MazeRoleTrigger.TriggerEvent.EXIT) {
            
                // Leaving a fast floor first reports INVOKE_FASTSPEED at the current cell. The
                // speed reset to 1 then goes out through the shared send at the end.
                MazeBlock fastSpeedBlock = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.INVOKE_FASTSPEED, game.timestamp);
                game.pvpManage.BotMessage(fastSpeedBlock.BuildMazeEvent());
                
                targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.SPEEDMODFILY, game.timestamp);
                targetPoint.extraFloat = 1;
            } else if (eventType == MazeRoleTrigger.TriggerEvent.STAY && game.p2Role.speedScale <= 1) {
                targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.SPEEDMODFILY, game.timestamp);
                targetPoint.extraFloat = 1.5f;
            }
        } else {
            // Branch order matters. A widget matching none of the named types kills the role only
            // when isActive, so an inactive hazard sends nothing.
            if (eventType == MazeRoleTrigger.TriggerEvent.ENTER) {
                MazePos curPos = game.p2Role.curPoint;
                if (widget.type == MazeWidget.Type.GOLD) {
                    // Pickups and props carry the widget object's name in extraStr, which lets the
                    // receiver tell which one was taken.
                    targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.GOLD, game.timestamp);
                    targetPoint.extraStr = widget.name;
                } else if (widget.type == MazeWidget.Type.PROPS_BOMB) {
                    targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.INVOKE_BOMB, game.timestamp);
                    targetPoint.extraStr = widget.name;
                } else if (widget.type == MazeWidget.Type.PROPS_SLOW) {
                    targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.INVOKE_SLOWSPEED, game.timestamp);
                    targetPoint.extraStr = widget.name;
                } else if (widget.type == MazeWidget.Type.PROPS_FAST) {
                    targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.INVOKE_FASTSPEED, game.timestamp);
                    targetPoint.extraStr = widget.name;
                } else if (widget.type == MazeWidget.Type.PROPS_VERTIGO) {
                    targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.INVOKE_VERTIGO, game.timestamp);
                    targetPoint.extraStr = widget.name;
                } else if (widget.type == MazeWidget.Type.PROPS_FLASH) {
                    targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.INVOKE_FLASH, game.timestamp);
                    targetPoint.extraStr = widget.name;
                } else if (widget.type == MazeWidget.Type.Target) {
                    // Reaching the goal widget reports WIN with the arrow set to Down.
                    targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.WIN, game.timestamp);
                    targetPoint.arrow = MazeArrow.Down;
                } else if (widget.isActive) {
                    // Any other active widget is lethal. DIE carries its loadPath, and the respawn
                    // timer is restarted as in BombRole.
                    targetPoint = new MazeBlock(new MazePos(curPos.m_Row, curPos.m_Col), MazeRoleEvent.DIE, game.timestamp);
                    targetPoint.extraStr = widget.loadPath;
                    StopCoroutine("RebornRole");
                    StartCoroutine("RebornRole");
                }
            }
        }
        if (targetPoint != null) {
            game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
        }
    }
    /// <summary>
    /// Arrival callback registered in ReadyLuckyEgg. Clearing inMove lets the next InvokeUpdate
    /// plan the following step.
    /// </summary>
    void OnRunToTarget(MazeBlock block) {
        inMove = false;
    }
    /// <summary>
    /// Samples up to 31 random cells: the do-while body runs once, then 30 more times. Rows range
    /// from the bot's row to 9 rows further, and columns from 0 to below maxCol. A cell is accepted
    /// when it exists, TriggerMove(false) is true and it has no spikeweed. Returns null when every
    /// sample fails, which GetASolution treats as no goal.
    /// </summary>
    private MazePos RandomClosePos(MazePos myPos) {
        bool found = false; MazePos targetPos = null;
        int maxAttempts = 30;
        do {
            int row = UnityEngine.Random.Range(myPos.m_Row, myPos.m_Row + 10);
            int col = UnityEngine.Random.Range(0, game.mazeWay.maxCol);
            MazeCell cell = game.mazeWay.GetCell(row, col, true);
            Vector2 spikeRange;
            if (cell != null && cell.TriggerMove(false) && null == cell.TriggerSpikeweed(out spikeRange)) {
                found = true;
                targetPos = new MazePos(row, col);
            }
        } while (maxAttempts-- > 0 && !found);
        return targetPos;
    }
    /// <summary>
    /// Guide-mode goal: a random entry of the guide's botWays. When the list is empty it returns
    /// (0,0), which GetASolution still plans toward unless the bot already stands there.
    /// </summary>
    private MazePos GuideMove(MazePos myPos) {
        if (mazeGuide == null) {
            mazeGuide = FindObjectOfType<MazeGuide>();
        }
        if (mazeGuide.botWays.Count == 0)
            return new MazePos(0, 0);
        return mazeGuide.botWays[UnityEngine.Random.Range(0, mazeGuide.botWays.Count)];
    }
    /// <summary>
    /// Depth-first search from myPos through walkable neighbours in addPos order. It returns the
    /// position of the first widget that TriggerAIFloatIn reports, or null. The shared visited map
    /// marks each cell once across all branches. A cell that is not walkable is still marked but
    /// never expanded.
    /// </summary>
    public MazePos FindForwardCloseFloatAIPos(Dictionary<MazeCell, bool> visited, MazePos myPos) {
        for (int i = 0; i < addPos.Length; i++) {
            MazePos pos = myPos + addPos[i];
            MazeCell mCell = game.mazeWay.GetCell(pos.m_Row, pos.m_Col, true);
            if (mCell != null && !visited.ContainsKey(mCell)) {
                visited.Add(mCell, true);
                if (mCell.TriggerMove(false)) {
                    MazeWidget result = mCell.TriggerAIFloatIn();
                    MazePos floatPos = null;
                    if (result == null) {
                        floatPos = FindForwardCloseFloatAIPos(visited, pos);
                    } else {
                        floatPos = result.m_Pos.Copy();
                    }
                    if (floatPos != null) {
                        return floatPos;
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Decides the bot's next action and sends at most one event per call. While the role is held
    /// by activeAmanda, the vertigo effect or forceStop, it only resets the path. Otherwise it
    /// waits while lockTime runs, a step is in flight or the role has not settled. A new goal is
    /// picked only when cachePath is used up.
    /// </summary>
    private void GetASolution() {
        if (!game.p2Role.activeAmanda && !game.p2Role.effect_vertigo.activeSelf && !forceStop) {
        
            // curPoint differing from cachePoint means the role is still between cells, so a new
            // step would overlap the current one.
            if (lockTime > 0 || inMove || !game.p2Role.curPoint.Equal(game.p2Role.cachePoint)) {
                return;
            }
            Vector3 localPos = game.p2Role.transform.localPosition;
            float rowZ = game.p2Role.curPoint.m_Row * MazeGame.SIZE;
            float colX = game.p2Role.curPoint.m_Col * MazeGame.SIZE;
            // Unless riding a platform, the role must sit exactly on its cell centre, grid index
            // times SIZE on x and z, before a new step. The check is exact float equality.
            if (game.p2Role.trusteeshipTarget == null) {
                if (colX != localPos.x || rowZ != localPos.z) {
                    return;
                }
            }
            
            // Default reply: a MOVE to the current cell. The planners below overwrite its cell,
            // arrow or event type.
            MazeBlock targetPoint = new MazeBlock(game.p2Role.curPoint.Copy(), MazeRoleEvent.MOVE, game.timestamp);
            MazePos curPos = game.p2Role.curPoint;
            MazePos targetPos = null;
            MazeCell cell = game.mazeWay.GetCell(curPos.m_Row, curPos.m_Col, true);
            if (NetWorkManager.IsGameGuide) {
                // Guide mode follows the guide's waypoints and skips both the random goal rolls
                // and the platform handling.
                if (cachePath.Count <= 1) {
                    targetPos = GuideMove(curPos);
                    if (!targetPos.Equal(curPos)) {
                        PlanAStar(targetPos);
                    }
                }
                if (cachePath.Count > 1) {
                    // PlanC may spend this turn facing a blocked side. Otherwise the current cell
                    // is popped and PlanD checks the next cell for spikes. If spikes are up, the
                    // popped cell is pushed back so the route resumes from the same place later.
                    if (!PlanC(ref targetPoint)) {
                        MazePos pop = cachePath.Pop();
                        MazePos nextPos = cachePath.Peek();
                        if (PlanD(nextPos, ref targetPoint)) {
                            cachePath.Push(pop);
                            inMove = false;
                        } else {
                            targetPoint.mazePos.m_Col = nextPos.m_Col;
                            targetPoint.mazePos.m_Row = nextPos.m_Row;
                            targetPoint.arrow = GetArrow(pop, nextPos);
                            inMove = true;
                        }
                    } else {
                        inMove = false;
                    }
                    game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
                }
            } else {
                if (game.p2Role.trusteeshipTarget != null) {
                    if (PlanTrusteeshipOut(ref targetPoint)) {
                        game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
                    }
                } else if (cell.TriggerAIFloatIn() && PlanTrusteeshipIn(ref targetPoint)) {
                    game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
                } else {
                    // A new goal is chosen only when the path is used up. playerPos is the other
                    // role's cell, and the row difference to it drives the choice.
                    if (cachePath.Count <= 1) {
                        MazePos playerPos = game.selfRole.curPoint;
                        // Player at least 6 rows ahead: 2 in 3 the next respawn point; of the
                        // rest, half the player's cell and half a random nearby cell, so 1 in 6
                        // each overall.
                        if (playTimes != 0 && playerPos.m_Row - curPos.m_Row >= 6) {
                            if (UnityEngine.Random.Range(0, 3) <= 1)
                                targetPos = game.mazeWay.FindNextReborn(curPos);
                            else if (UnityEngine.Random.Range(0, 2) == 1) {
                                targetPos = playerPos;
                            } else {
                                targetPos = RandomClosePos(curPos);
                            }
                        } else if (playTimes != 0 && playerPos.m_Row - curPos.m_Row <= -8) {
                            if (UnityEngine.Random.Range(0, 2) == 1)
                                targetPos = game.mazeWay.Find12UnitCloseProps(curPos);
                            if (targetPos == null && UnityEngine.Random.Range(0, 3) <= 1)
                                targetPos = game.mazeWay.FindNextReborn(curPos);
                            else if (targetPos == null) {
                                targetPos = RandomClosePos(curPos);
                            }
                        } else {
                            // Otherwise, with playTimes zero, 2 in 3 of the time it tries the
                            // player's cell with odds 1 in 2, then a random nearby cell with odds
                            // 1 in 4. In all remaining cases it picks the next respawn point 2 in
                            // 3 of the time, else nearby props half the time. Any goal still null
                            // then gets a half chance at the player's cell and a quarter chance at
                            // a random nearby cell.
                            if (playTimes == 0 && UnityEngine.Random.Range(0, 3) <= 1) {
                                if (targetPos == null && UnityEngine.Random.Range(0, 2) == 1)
                                    targetPos = playerPos;
                                else if (targetPos == null && UnityEngine.Random.Range(0, 2) == 1) {
                                    targetPos = RandomClosePos(curPos);
                                }
                            } else if (UnityEngine.Random.Range(0, 3) <= 1)
                                targetPos = game.mazeWay.FindNextReborn(curPos);
                            else if (UnityEngine.Random.Range(0, 2) == 1)
                                targetPos = game.mazeWay.Find12UnitCloseProps(curPos);
                            if (targetPos == null && UnityEngine.Random.Range(0, 2) == 1) {
                                targetPos = playerPos;
                            } else if (targetPos == null && UnityEngine.Random.Range(0, 2) == 1) {
                                targetPos = RandomClosePos(curPos);
                            }
                        }
                        // Last resort when every roll left no goal: the first platform widget
                        // found by FindForwardCloseFloatAIPos.
                        if (targetPos == null)
                            targetPos = FindForwardCloseFloatAIPos(new Dictionary<MazeCell, bool>(), curPos);
                        if (targetPos != null) {
                            // If A* finds nothing, cachePath stays empty and PlanB's random step
                            // is used below.
                            PlanAStar(targetPos);
                        }
                    }
                    // With no usable path, the bot takes a random single step. Otherwise it
                    // follows the path with the same PlanC and PlanD handling as the guide branch.
                    if (cachePath.Count <= 1) {
                        PlanB(ref targetPoint);
                    } else if (!PlanC(ref targetPoint)) {
                        MazePos pop = cachePath.Pop();
                        MazePos nextPos = cachePath.Peek();
                        if (PlanD(nextPos, ref targetPoint)) {
                            cachePath.Push(pop);
                            inMove = false;
                        } else {
                            targetPoint.mazePos.m_Col = nextPos.m_Col;
                            targetPoint.mazePos.m_Row = nextPos.m_Row;
                            targetPoint.arrow = GetArrow(pop, nextPos);
                            inMove = true;
                        }
                    } else {
                        inMove = false;
                    }
                    // The event is sent even when no planner moved it; a changed arrow alone makes
                    // the bot turn in place.
                    game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
                }
            }
        } else {
            // While held, the path is dropped so a fresh goal is chosen afterwards, and a lockTime
            // of 0.3–1 seconds delays that choice.
            if (cachePath.Count > 0) {
                cachePath.Clear();
            }
            lockTime = UnityEngine.Random.Range(0.3f, 1);
        }
    }
    /// <summary>
    /// Runs A* on game.mazeWay from the role's cell to targetPos, with X as column and Y as row.
    /// Walking ParentPoint links from the returned point pushes it first, so the chain's last point
    /// ends up on top. GetASolution treats that top entry as the current cell and pops it before
    /// peeking the next step. Returns false when nothing was pushed.
    /// </summary>
    private bool PlanAStar(MazePos targetPos) {
        cachePath.Clear();
        Astar astar = new Astar(game.mazeWay);
        MazePos curPos = game.p2Role.curPoint;
        AstarPoint startPoint = new AstarPoint(curPos.m_Col, curPos.m_Row);
        AstarPoint endPoint = new AstarPoint(targetPos.m_Col, targetPos.m_Row);
        AstarPoint result = astar.FindPath(startPoint, endPoint);
        while (result != null) {
            cachePath.Push(new MazePos(result.Y, result.X));
            result = result.ParentPoint;
        }
        if (cachePath.Count < 1) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Random single step. It starts from a random direction index 0–3 and rotates to the next
    /// ones, stopping at the first direction whose neighbour cell exists. The arrow turns that way,
    /// but the cell changes only when that neighbour is walkable and has no spikeweed, so a bad
    /// pick becomes a turn in place. If no neighbour exists after four tries, targetPoint is left
    /// as it was.
    /// </summary>
    private void PlanB(ref MazeBlock targetPoint) {
        int triesLeft = 4;
        int aiArrow = UnityEngine.Random.Range(0, 4);
        MazePos nextPos = game.p2Role.curPoint.Copy();
        while (triesLeft-- > 0) {
            // nextPos is recomputed from the role's current cell on each try, not from the
            // previous try.
            UpdateArrowPos(ref nextPos, game.p2Role.curPoint, (MazeArrow) aiArrow);
            MazeCell mCell = game.mazeWay.GetCell(nextPos.m_Row, nextPos.m_Col, true);
            if (mCell != null) {
                targetPoint.arrow = (MazeArrow) aiArrow;
                Vector2 spikeRange;
                if (mCell.TriggerMove(false) && null == mCell.TriggerSpikeweed(out spikeRange)) {
                    targetPoint.mazePos.m_Col = nextPos.m_Col;
                    targetPoint.mazePos.m_Row = nextPos.m_Row;
                }
                break;
            } else {
                aiArrow++;
                if (aiArrow >= 4)
                    aiArrow = 0;
            }
        }
    }
    /// <summary>
    /// Makes the bot face a blocked side. It collects the addPos indices of neighbours that are
    /// missing or not walkable and returns false when there are none, even when forced. A forced
    /// call then always succeeds, using lockTime useLockTim. An unforced call succeeds with 3
    /// chances in 120 - n*n for n blocked sides, using a lockTime of 0.2–1.2 seconds. Example: 2
    /// blocked sides gives 3 in 116.
    /// </summary>
    private bool PlanC(ref MazeBlock targetPoint, bool force = false, float useLockTim = 0.2f) {
        MazePos fixCurPos = game.p2Role.curPoint.Copy();
        List<int> blockedArrows = new List<int>();
        for (int i = 0; i < addPos.Length; i++) {
            MazePos pos = addPos[i] + fixCurPos;
            MazeCell mCell = game.mazeWay.GetCell(pos.m_Row, pos.m_Col, true);
            if (mCell == null || !mCell.TriggerMove(false)) {
                blockedArrows.Add(i);
            }
        }
        if (blockedArrows.Count > 0) {
            if (force || UnityEngine.Random.Range(0, 120 - (blockedArrows.Count * blockedArrows.Count)) <= 2) {
                lockTime = force ? useLockTim : UnityEngine.Random.Range(0.2f, 1.2f);
                // With force, Range(0, 0) returns 0, so the first blocked index is used. The index
                // is cast straight to MazeArrow.
                targetPoint.arrow = (MazeArrow) blockedArrows[UnityEngine.Random.Range(0, force ? 0 : blockedArrows.Count)];
                return true;
            }
            return false;
        }
        return false;
    }
    /// <summary>
    /// Holds the step when the next path cell has an active spikeweed inside its danger window. The
    /// fractional part of layer 0's normalizedTime gives the loop phase, and a phase strictly
    /// between spikeRange.x and spikeRange.y means wait. Example: normalizedTime 2.45 with range
    /// (0.3, 0.7) gives phase 0.45, so the bot faces a blocked side with lockTime 0.25. If no side
    /// is blocked, the path is dropped and PlanB steps instead. Returns true whenever it held the
    /// step.
    /// </summary>
    private bool PlanD(MazePos nextPos, ref MazeBlock targetPoint) {
        MazeCell mCell = game.mazeWay.GetCell(nextPos.m_Row, nextPos.m_Col, true);
        if (mCell != null) {
            Vector2 spikeRange;
            MazeWidget spikeweed = mCell.TriggerSpikeweed(out spikeRange);
            if (spikeweed != null && spikeweed.isActive) {
                AnimatorStateInfo animInfo = spikeweed.animator.GetCurrentAnimatorStateInfo(0);
                float normalUseTim = animInfo.normalizedTime - Mathf.FloorToInt(animInfo.normalizedTime);
                if (normalUseTim > spikeRange.x && normalUseTim < spikeRange.y) {
                    if (!PlanC(ref targetPoint, true, spikeRange.y - normalUseTim)) {
                        cachePath.Clear();
                        PlanB(ref targetPoint);
                    }
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Boards a platform from the current cell. The first neighbour in addPos order whose
    /// TriggerFloat widget accepts the role's local position through TriggerIn becomes a
    /// TrusteeshipIn event naming that widget. The path is cleared because the platform now carries
    /// the role. If no widget accepts, a forced glance with lockTime 0.16 is tried, so the result
    /// is false only when no side is blocked either.
    /// </summary>
    private bool PlanTrusteeshipIn(ref MazeBlock targetPoint) {
        MazePos curPos = game.p2Role.curPoint;
        for (int i = 0; i < addPos.Length; i++) {
            MazePos pos = curPos + addPos[i];
            MazeCell mCell = game.mazeWay.GetCell(pos.m_Row, pos.m_Col, true);
            if (mCell != null) {
                MazeWidget aiFloatIn = mCell.TriggerFloat();
                if (aiFloatIn != null && aiFloatIn.TriggerIn(game.p2Role.transform.localPosition)) {
                    lockTime = 0.2f;
                    cachePath.Clear();
                    targetPoint.roleEvent = MazeRoleEvent.TrusteeshipIn;
                    targetPoint.extraStr = aiFloatIn.name;
                    targetPoint.mazePos.m_Col = pos.m_Col;
                    targetPoint.mazePos.m_Row = pos.m_Row;
                    targetPoint.arrow = GetArrow(curPos, pos);
                    return true;
                }
            }
        }
        return PlanC(ref targetPoint, true, 0.16f);
    }
    /// <summary>
    /// Leaves the platform the role rides. It tries only the directions in the MazeWoodFloor's
    /// aiArrow list, which are addPos indices, in list order. A walkable neighbour that TriggerOut
    /// accepts, tested at the cell's first widget position, gives TrusteeshipOut with lockTime 0.6.
    /// Failing that, a neighbour with another platform widget TriggerOut accepts gives
    /// TrusteeshipIn onto it with lockTime 0.32. With no exit, a lockTime of 0.1 makes it retry
    /// soon.
    /// </summary>
    private bool PlanTrusteeshipOut(ref MazeBlock targetPoint) {
        MazeWidget trusteeshipTarget = game.p2Role.trusteeshipTarget;
        MazeWoodFloor wf = trusteeshipTarget.GetComponent<MazeWoodFloor>();
        MazePos curPos = game.p2Role.curPoint;
        for (int i = 0; i < wf.aiArrow.Count; i++) {
            int addIndex = (int)wf.aiArrow[i];
            MazePos pos = curPos + addPos[addIndex];
            MazeCell mCell = game.mazeWay.GetCell(pos.m_Row, pos.m_Col, true);
            if (mCell != null) {
                if (mCell.TriggerMove(false) && trusteeshipTarget.TriggerOut(mCell.widgets[0].transform.position)) {
                    lockTime = 0.6f;
                    targetPoint.roleEvent = MazeRoleEvent.TrusteeshipOut;
                    targetPoint.mazePos.m_Col = pos.m_Col;
                    targetPoint.mazePos.m_Row = pos.m_Row;
                    targetPoint.arrow = GetArrow(curPos, pos);
                    return true;
                } else {
                    MazeWidget aiFloatOut = mCell.TriggerFloat();
                    if (aiFloatOut != null && trusteeshipTarget.TriggerOut(aiFloatOut.transform.position)) {
                        lockTime = 0.32f;
                        targetPoint.roleEvent = MazeRoleEvent.TrusteeshipIn;
                        targetPoint.extraStr = aiFloatOut.name;
                        targetPoint.mazePos.m_Col = pos.m_Col;
                        targetPoint.mazePos.m_Row = pos.m_Row;
                        targetPoint.arrow = GetArrow(curPos, pos);
                        return true;
                    }
                }
            }
        }
        lockTime = 0.1f;
        return false;
    }
    /// <summary>
    /// A row change wins over a column change, and identical cells give Up. Example: (3,4) to (4,5)
    /// returns Up.
    /// </summary>
    private MazeArrow GetArrow(MazePos curPos, MazePos nextPos) {
        if (nextPos.m_Row > curPos.m_Row) {
            return MazeArrow.Up;
        } else if (nextPos.m_Row < curPos.m_Row) {
            return MazeArrow.Down;
        } else if (nextPos.m_Col > curPos.m_Col) {
            return MazeArrow.Right;
        } else if (nextPos.m_Col < curPos.m_Col) {
            return MazeArrow.Left;
        }
        return MazeArrow.Up;
    }
    /// <summary>
    /// Writes into nextPos the neighbour of originPos in the given direction. An arrow outside the
    /// four cases leaves nextPos unchanged.
    /// </summary>
    private void UpdateArrowPos(ref MazePos nextPos, MazePos originPos, MazeArrow arrow) {
        switch (arrow) {
            case MazeArrow.Up: nextPos.m_Row = originPos.m_Row + 1; nextPos.m_Col = originPos.m_Col; break;
            case MazeArrow.Right: nextPos.m_Row = originPos.m_Row; nextPos.m_Col = originPos.m_Col + 1; break;
            case MazeArrow.Left: nextPos.m_Row = originPos.m_Row; nextPos.m_Col = originPos.m_Col - 1; break;
            case MazeArrow.Down: nextPos.m_Row = originPos.m_Row - 1; nextPos.m_Col = originPos.m_Col; break;
        }
    }
    /// <summary>
    /// Per-frame driver; all timers here use unscaled time. While the game is RUNNING it updates
    /// cacheFarPos and silentTime. Only when the ready panel is hidden does it also handle idle
    /// emojis, count down lockTime, check for an obstacle ahead and plan.
    /// </summary>
    public void InvokeUpdate() {
        if (game != null && game.status == MazeGame.Status.RUNNING) {
            // Only a higher row replaces cacheFarPos, so sideways moves on the same row keep the
            // first cell reached there.
            if (game.p2Role.curPoint.m_Row > cacheFarPos.m_Row) {
                cacheFarPos = game.p2Role.curPoint.Copy();
            }
            silentTime = UnityEngine.Random.Range(5f, 10);
            if (!game.readyPanel.gameObject.activeSelf) {
                if (emojiCooldown > 0) {
                    emojiCooldown -= Time.unscaledDeltaTime;
                }
                emojiIdleTime += Time.unscaledDeltaTime;
                // Unprompted emojis: after 10 idle seconds, or on a 1 in 666 frame, each frame has
                // a 1 in (300 - idle seconds) chance. Example: 10 idle seconds gives 1 in 290 per
                // frame. The odds rise as idle time grows until SendEmoji resets it.
                if (emojiIdleTime >= 10f || UnityEngine.Random.Range(0, 666) == 1) {
                    if (UnityEngine.Random.Range(0, 300 - (int)emojiIdleTime) == 1) {
                        cacheEmoji.Enqueue(UnityEngine.Random.Range(0, 4));
                        StartCoroutine("SendEmoji");
                    }
                }
                if (lockTime > 0) lockTime -= Time.unscaledDeltaTime;
                // Two parallel rays, offset by 0.06 on both x and z at height 0.28, run from the
                // current cell centre toward the cached cell. They reach 1.2 cells and hit only
                // the environment layer.
                float offsetVal = 0.06f;
                int lookCol = game.p2Role.cachePoint.m_Col;
                int lookRow = game.p2Role.cachePoint.m_Row;
                Vector3 from = new Vector3(game.p2Role.curPoint.m_Col * MazeGame.SIZE - offsetVal, 0.28f, game.p2Role.curPoint.m_Row * MazeGame.SIZE - offsetVal);
                Vector3 to = new Vector3(lookCol * MazeGame.SIZE - offsetVal, 0.28f, lookRow * MazeGame.SIZE - offsetVal);
                Vector3 from2 = new Vector3(game.p2Role.curPoint.m_Col * MazeGame.SIZE + offsetVal, 0.28f, game.p2Role.curPoint.m_Row * MazeGame.SIZE + offsetVal);
                Vector3 to2 = new Vector3(lookCol * MazeGame.SIZE + offsetVal, 0.28f, lookRow * MazeGame.SIZE + offsetVal);
                RaycastHit hit;
                RaycastHit hit2;
                Physics.Raycast(from, (to - from).normalized, out hit, MazeGame.SIZE * 1.2f, 1 << LayerMask.NameToLayer("environment"));
                Physics.Raycast(from2, (to2 - from2).normalized, out hit2, MazeGame.SIZE * 1.2f, 1 << LayerMask.NameToLayer("environment"));
                MazeWidget hitWidget = null;
                if (hit.collider != null) {
                    hitWidget = hit.collider.gameObject.GetComponentInParent<MazeWidget>();
                } else if (hit2.collider != null) {
                    hitWidget = hit2.collider.gameObject.GetComponentInParent<MazeWidget>();
                }
                MazeCell cell = null;
                if (hitWidget != null) {
                    cell = game.mazeWay.GetCell(hitWidget.m_Pos.m_Row, hitWidget.m_Pos.m_Col, true);
                }
                
                // An obstacle counts when the hit widget's cell holds no props and reports
                // TriggerActive. The stop MOVE keeps the current cell and the cached arrow, and
                // forceStop makes it go out only on the first such frame.
                if ((hit.collider != null || hit2.collider != null) && !cell.TriggerProps() && cell.TriggerActive()) {
                    if (!forceStop) {
                        MazeBlock targetPoint = new MazeBlock(game.p2Role.curPoint.Copy(), MazeRoleEvent.MOVE, game.timestamp);
                        targetPoint.arrow = (MazeArrow) game.p2Role.cacheArrow;
                        game.pvpManage.BotMessage(targetPoint.BuildMazeEvent());
                        inMove = false;
                        forceStop = true;
                    }
                } else {
                    // A clear line releases forceStop, so the GetASolution call just below may
                    // plan again on this same frame.
                    forceStop = false;
                }
                GetASolution();
            }
        } else if (game != null && game.status != MazeGame.Status.RUNNING && silentTime > 0) {
            silentTime -= Time.unscaledDeltaTime;
        }
    }
}

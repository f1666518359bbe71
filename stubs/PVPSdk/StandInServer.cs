// Stand-in for the online game service's server: a plain game server in memory, alone in this process. It keeps
// accounts (one guest account for this device, one per Facebook token), each player's custom data and the
// leaderboard scores for the life of the process. No other player is ever online: matches stay open, challenges
// fail, room messages reach no one, the friend list is empty.
using System.Collections.Generic;
using System.Linq;
using PVPSdk.Leaderboards;
using PVPSdk.PVP;

namespace PVPSdk
{
    public static class StandInServer
    {
        /// <summary>Error codes of the answers (0 is success).</summary>
        public const int ERR_BAD_LOGIN = 1001, ERR_PLAYER_NOT_FOUND = 1003, ERR_PLAYER_OFFLINE = 1004,
            ERR_NO_SUCH_CHALLENGE = 1005;

        class Account
        {
            public ulong id;
            public LoginType type;
            public string token;
            public readonly Dictionary<string, byte[]> data = new Dictionary<string, byte[]>();
            public string name { get { return "Player" + id; } }
        }

        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        static readonly Dictionary<string, Dictionary<ulong, uint>> boards = new Dictionary<string, Dictionary<ulong, uint>>();
        static ulong nextId = 100001, connectedId;
        static int challengeCount;

        /// <summary>The signed-in player has a match request open.</summary>
        internal static bool MatchOpen { get; set; }

        /// <summary>The signed-in player holds a game-server connection.</summary>
        internal static bool IsConnected { get { return PVPGlobal.player != null && connectedId == PVPGlobal.player.playerId; } }

        /// <summary>Signs in (registering on first use) and makes the account PVPGlobal.player, with its custom
        /// data copied to localAppPlayer. Returns the error code.</summary>
        internal static int Login(LoginType type, string facebookToken)
        {
            if (type != LoginType.Guest && (type != LoginType.Facebook || string.IsNullOrEmpty(facebookToken))) return ERR_BAD_LOGIN;
            string key = type == LoginType.Guest ? "guest" : "facebook:" + facebookToken;
            Account a;
            if (!accounts.TryGetValue(key, out a)) accounts[key] = a = new Account { id = nextId++, type = type, token = facebookToken };
            if (PVPGlobal.player != null) Logout();
            PVPGlobal.player = new Player { playerId = a.id, loginType = a.type, name = a.name, avatar = "" };
            PVPGlobal.localAppPlayer.customData = new Dictionary<string, byte[]>(a.data);
            return 0;
        }

        internal static void Connect(ulong playerId) { connectedId = playerId; }

        internal static void Logout()
        {
            PVPGlobal.player = null;
            PVPGlobal.localAppPlayer.customData = new Dictionary<string, byte[]>();
            DropConnection();
        }

        // No game-server connection, and so no room, lobby or open match.
        static void DropConnection()
        {
            connectedId = 0;
            PVPGlobal.room = null;
            PVPGlobal.lobby = null;
            MatchOpen = false;
        }

        /// <summary>Stand-in only, for tests: the connection to the game server breaks, as when the
        /// network goes. The player stays signed in but leaves room, lobby and any open match, and
        /// gameServerNetworkErrorEventHandler is raised. Nothing in the game calls it.</summary>
        public static void LoseConnection()
        {
            DropConnection();
            PVPGlobal.handlerRegister.gameServerNetworkErrorEventHandler?.Invoke();
        }

        internal static Dictionary<string, byte[]> CustomData(ulong playerId)
        {
            return accounts.Values.First(a => a.id == playerId).data;
        }

        /// <summary>The player whose Facebook token, or player id as text, is token; null if none.</summary>
        internal static AppPlayerInfo FindPlayer(string token)
        {
            Account a = accounts.Values.FirstOrDefault(x => (x.token != null && x.token == token) || x.id.ToString() == token);
            return a == null ? null : new AppPlayerInfo { playerId = a.id };
        }

        internal static string NewChallengeKey() { return "challenge" + (++challengeCount); }

        internal static void SubmitScore(string leaderboardId, uint score, UpdateType type)
        {
            Dictionary<ulong, uint> board;
            if (!boards.TryGetValue(leaderboardId, out board)) boards[leaderboardId] = board = new Dictionary<ulong, uint>();
            ulong id = PVPGlobal.player.playerId;
            uint old;
            board.TryGetValue(id, out old);
            board[id] = type == UpdateType.AddScore ? old + score : score;
        }

        internal static LeaderboardData LeaderboardPage(string leaderboardId, bool friendsOnly, int start, int length)
        {
            var data = new LeaderboardData();
            Dictionary<ulong, uint> board;
            if (!boards.TryGetValue(leaderboardId, out board)) return data;
            var ranked = board.Where(kv => !friendsOnly || kv.Key == PVPGlobal.player.playerId)
                .OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key).ToList();
            for (int i = 0; i < ranked.Count; i++)
            {
                if (start >= 0 && (i < start || (length >= 0 && i >= start + length))) continue;
                Account a = accounts.Values.First(x => x.id == ranked[i].Key);
                data.entries.Add(new LeaderboardData.Entry { rank = i + 1, playerId = a.id, name = a.name, score = ranked[i].Value });
            }
            return data;
        }
    }
}

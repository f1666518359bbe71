// Stand-in for the online game service's client SDK (PVPSdk): the parts the game calls but src/PVPSdk does not
// hold. The requests go to StandInServer, a plain game server in memory, and answers reach the handlers of
// PVPGlobal.handlerRegister synchronously, before the request call returns. An Op answers false when the request
// cannot be sent (not signed in / not connected).
using System.Collections.Generic;
using PVPSdk.PVP;
using PVPSdk.PVP.Handler;

namespace PVPSdk
{
    /// <summary>The SDK's global state: the signed-in player, the lobby and room it is in, its custom data and
    /// the registered handlers.</summary>
    public static class PVPGlobal
    {
        /// <summary>Round trip to the server in ms; 0, the server being in memory.</summary>
        public static int PingPongTime { get; }
        public static Player player { get; internal set; }
        public static Room room { get; internal set; }
        public static Lobby lobby { get; internal set; }
        public static bool isInRoom { get { return room != null; } }
        public static readonly LocalAppPlayer localAppPlayer = new LocalAppPlayer();
        public static readonly HandlerRegister handlerRegister = new HandlerRegister();

        /// <summary>Called on every scene load; keeps the session, the data and the handlers.</summary>
        public static void Init(string appKey)
        {
        }
    }

    public class HandlerRegister
    {
        public LoginOrRegisterResponHandler loginOrRegisterResponseHandler;
        public AutoLoginOrRegisterResponseHandler autoLoginOrRegisterResponseHandler;
        public StartConnectToGameServerEventHandler startConnectToGameServerEventHandler;
        public ConnectedToGameServerEventHandler connectedToGameServerEventHandler;
        public GameServerNetworkErrorEventHandler gameServerNetworkErrorEventHandler;
        public SocialGetFriendListHandler socialGetFriendListHandler;
        public SocialGetAppInfoHandler socialGetAppPlayerInfoHandler;
        public LeaderboardGetListResponseHandler leaderboardGetListResponseHandler;
        public SocialReceivedChallengeBroadcastHandler socialReceivedChallengeBroadcastHandler;
        public SocialOtherCancelChallengeBroadcastHandler socialOtherCancelChallengeBroadcastHandler;
        public SocialTakeUpChallengeFinishedBroadcastHandler socialTakeUpChallengeFinishedBroadcastHandler;
        public RoomMatchOpponentResponseHandler roomMatchOpponentResponseHandler;
        public RoomMatchOpponentFinishedBroadcastHandler roomMatchOpponentFinishedBroadcastHandler;
        public LeaveRoomResponseHandler leaveRoomResponseHandler;
        public RoomNewMessageBroadcastHandler roomNewMessageBroadcastHandler;
        public OtherMemberLeaveRoomBroadcastHandler otherMemberLeaveRoomBroadcastHandler;
        public OtherConnectionLosedBroadcastHandler otherConnectionLosedBroadcastHandler;
    }

    /// <summary>The signed-in player's app data: a copy of its custom data on the server.</summary>
    public class LocalAppPlayer
    {
        public Dictionary<string, byte[]> customData = new Dictionary<string, byte[]>();

        /// <summary>Writes updatedData on the server (the game passes no deletions or checks). False when not
        /// signed in.</summary>
        public bool OpUpdateAppUserCustomData(int lobbyId, Dictionary<string, byte[]> updatedData, List<string> deletedKeys,
            Dictionary<string, byte[]> checkData, List<string> checkNotExist)
        {
            if (PVPGlobal.player == null) return false;
            Dictionary<string, byte[]> data = StandInServer.CustomData(PVPGlobal.player.playerId);
            foreach (var kv in updatedData) data[kv.Key] = kv.Value;
            customData = new Dictionary<string, byte[]>(data);
            return true;
        }
    }

    /// <summary>Friends, player look-up and friend challenges. No other player is ever online here.</summary>
    public static class Social
    {
        /// <summary>Answers socialGetFriendListHandler(0, empty list): nobody has friends here.</summary>
        public static bool OpGetFriendList()
        {
            if (!StandInServer.IsConnected) return false;
            PVPGlobal.handlerRegister.socialGetFriendListHandler?.Invoke(0, new List<SocialFriend>());
            return true;
        }

        /// <summary>Answers socialGetAppPlayerInfoHandler with the player whose Facebook token or player id (as
        /// text) is token, or ERR_PLAYER_NOT_FOUND and null.</summary>
        public static bool OpGetAppPlayerInfo(string token, int timeout)
        {
            if (!StandInServer.IsConnected) return false;
            AppPlayerInfo info = StandInServer.FindPlayer(token);
            PVPGlobal.handlerRegister.socialGetAppPlayerInfoHandler?.Invoke(info != null ? 0 : StandInServer.ERR_PLAYER_NOT_FOUND, info);
            return true;
        }

        /// <summary>The challenged player is not online: answers socialOtherCancelChallengeBroadcastHandler
        /// (ERR_PLAYER_OFFLINE, a new key, playerId).</summary>
        public static bool OpSubmitChallenge(int lobbyId, ulong playerId)
        {
            if (!StandInServer.IsConnected) return false;
            PVPGlobal.handlerRegister.socialOtherCancelChallengeBroadcastHandler?.Invoke(StandInServer.ERR_PLAYER_OFFLINE, StandInServer.NewChallengeKey(), playerId);
            return true;
        }

        /// <summary>Sends the cancel; since no challenge is ever left open here, nothing answers it.</summary>
        public static bool OpCancelChallenge(string key)
        {
            return StandInServer.IsConnected;
        }

        /// <summary>No challenge is ever received here, so the answer is always
        /// socialTakeUpChallengeFinishedBroadcastHandler(ERR_NO_SUCH_CHALLENGE, key, "").</summary>
        public static bool OpTakeUpChallenge(string key, bool accept)
        {
            if (!StandInServer.IsConnected) return false;
            PVPGlobal.handlerRegister.socialTakeUpChallengeFinishedBroadcastHandler?.Invoke(StandInServer.ERR_NO_SUCH_CHALLENGE, key, "");
            return true;
        }
    }

    /// <summary>A player's public record.</summary>
    public class AppPlayerInfo
    {
        public ulong playerId;
    }

    /// <summary>An opponent found by matching; none is ever found here.</summary>
    public class PlayerMiniInfo { }
}

namespace PVPSdk.Leaderboards
{
    /// <summary>One page of a leaderboard, best score first.</summary>
    public class LeaderboardData
    {
        public class Entry
        {
            public int rank;
            public ulong playerId;
            public string name;
            public uint score;
        }

        public List<Entry> entries = new List<Entry>();
    }
}

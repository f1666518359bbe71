// Stand-in for the online game service's client SDK (PVPSdk.PVP): player sign-in and connection, lobby matching,
// rooms, leaderboards and the data types of the handler signatures. See PVPGlobal.cs.
using System;
using System.Collections.Generic;
using PVPSdk.Leaderboards;

namespace PVPSdk.PVP
{
    public class Player
    {
        public ulong playerId { get; internal set; }
        public LoginType loginType { get; internal set; }
        public string name { get; internal set; }
        public string avatar { get; internal set; }

        /// <summary>Signs in this device's guest account (made on first use); answers
        /// autoLoginOrRegisterResponseHandler(0).</summary>
        public static bool OpAutoLogin(int connectTimeout, int timeout)
        {
            PVPGlobal.handlerRegister.autoLoginOrRegisterResponseHandler?.Invoke(StandInServer.Login(LoginType.Guest, null));
            return true;
        }

        /// <summary>Guest: this device's account; Facebook: the account of that token (needs one). Answers
        /// loginOrRegisterResponseHandler(0), or ERR_BAD_LOGIN for another type or an empty token.</summary>
        public static bool OpLoginOrRegister(LoginType type, string account, string password, string facebookToken,
            long facebookExpire, int connectTimeout, int timeout)
        {
            PVPGlobal.handlerRegister.loginOrRegisterResponseHandler?.Invoke(StandInServer.Login(type, facebookToken));
            return true;
        }

        /// <summary>Answers startConnectToGameServerEventHandler, then connectedToGameServerEventHandler(0).</summary>
        public bool OpConnectGameServer()
        {
            PVPGlobal.handlerRegister.startConnectToGameServerEventHandler?.Invoke();
            StandInServer.Connect(playerId);
            PVPGlobal.handlerRegister.connectedToGameServerEventHandler?.Invoke(0);
            return true;
        }

        /// <summary>Signs out: leaves room, lobby and any open match, forgets the custom data copy.</summary>
        public bool OpLoginOut()
        {
            StandInServer.Logout();
            return true;
        }
    }

    public class Lobby
    {
        /// <summary>Enters the lobby and opens a match request, answered roomMatchOpponentResponseHandler(0,
        /// false, empty): no opponent is ever there, so it stays open until cancelled.</summary>
        public static bool OpMatchOpponentWithLobbyId(int lobbyId, int score, int minScore, int maxScore, int time,
            int minSpeed, int maxSpeed, int gameMode, int extra, int versionCode)
        {
            if (!StandInServer.IsConnected) return false;
            PVPGlobal.lobby = new Lobby();
            StandInServer.MatchOpen = true;
            // The SDK's log of the request: the lobby and the window the player asked for.
            UnityEngine.Debug.Log(string.Format("[PVPSdk] match lobby {0}: score {1}, window {2}-{3}, {4} s, version {5}",
                lobbyId, score, minScore, maxScore, time, versionCode));
            PVPGlobal.handlerRegister.roomMatchOpponentResponseHandler?.Invoke(0, false, new List<PlayerMiniInfo>());
            return true;
        }

        /// <summary>Closes the open match request. The server answers a cancel on its own response
        /// (RoomCancelMatchOpponentResonseHandler, which the game does not register), not with the match-finished
        /// broadcast, which reports a search that ended by itself. False when none is open.</summary>
        public bool OpCancelMatchOpnnent(int timeout)
        {
            if (!StandInServer.IsConnected || !StandInServer.MatchOpen) return false;
            StandInServer.MatchOpen = false;
            return true;
        }
    }

    /// <summary>A game room; none is ever formed here, as no match completes.</summary>
    public class Room
    {
        public class MemberInfo { }

        /// <summary>Member ids in the server's random order; the first is the host.</summary>
        public readonly List<ulong> randomSequence = new List<ulong>();

        /// <summary>Leaves the room (the game calls it on PVPGlobal.room); answers leaveRoomResponseHandler(0).</summary>
        public bool OpLeaveRoom(int timeout = 5)
        {
            PVPGlobal.room = null;
            PVPGlobal.handlerRegister.leaveRoomResponseHandler?.Invoke(0);
            return true;
        }

        /// <summary>Sends to the other members; none is online, so the message reaches no one.</summary>
        public bool OpSendNewMessage(int type, byte[] data, int timeout)
        {
            return StandInServer.IsConnected;
        }
    }

    public static class Leaderboard
    {
        /// <summary>Logs and answers leaderboardGetListResponseHandler(0, page): scores best first (ties by player id),
        /// ranks from 1, the page from start for length entries (negative: the whole list). Friends holds only
        /// the player (nobody has friends here); Country is the world list.</summary>
        public static bool OpLeaderboardGetList(string leaderboardId, SpatialDimension spatial, TimeDimension time,
            int start, int length, int connectTimeout, int timeout)
        {
            if (!StandInServer.IsConnected) return false;
            LeaderboardData page = StandInServer.LeaderboardPage(leaderboardId, spatial == SpatialDimension.Friends, start, length);
            // The SDK's log of the answer, the one place the page shows when no panel lists it.
            UnityEngine.Debug.Log("[PVPSdk] leaderboard " + leaderboardId + " " + spatial + ": "
                + string.Join(", ", page.entries.ConvertAll(e => e.rank + ". " + e.name + " " + e.score)));
            PVPGlobal.handlerRegister.leaderboardGetListResponseHandler?.Invoke(0, page);
            return true;
        }

        /// <summary>Sets (TotalScore) or adds to (AddScore) the player's score; no answer.</summary>
        public static bool OpLeaderboardSubmitScore(string leaderboardId, uint score, UpdateType type, int lobbyId, int timeout)
        {
            if (!StandInServer.IsConnected) return false;
            StandInServer.SubmitScore(leaderboardId, score, type);
            return true;
        }
    }

    public class SocialChallengeInfo
    {
        public ulong challengePlayerId;
        public string key;
    }

    public class RoomNewMessage
    {
        public byte[] message;
    }

    public class SocialFriend { }
    public class SocialStranger { }
    public class NewCustomData { }
    public class UpdateAppPlayerInfoResult { }
    public class ReceivedProtoEventArgs : EventArgs { }
}

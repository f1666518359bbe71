/*
 * Connects a maze game to two-player sessions over an online PVP SDK, a LAN peer manager or a
 * local bot, and runs the handshake that starts a match. SDK callbacks registered in Awake feed
 * login, matching, challenge and room-message events into the class, which reports outcomes to UI
 * listeners through onResponse and its sibling events. Once a room forms, the host fills player
 * slot 0 and sends a SEED message with its profile and random seed, and the guest answers with its
 * own profile. The host then probes readiness with CHECK_GAMEINIT, times three CHECK_TIME round
 * trips and sends PLAY_START. Match state lives in static fields reset by the clear methods before
 * each match, while FixedUpdate drives the timers and drains LAN messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using PVPSdk;
using PVPSdk.PVP;
using ProtoBuf;
using com.vector;
using com.vector.NetworkData;

public class NetWorkManager : MonoBehaviour {
	public const int lobbyID = 1;
	public const string leaderboardID = "1";

	public enum ResponseType{
		LOGIN=0,
		MATCH=1,
		FRIENDS_CHALLENGE=2,
		FRIENDS_MATCH=3,
		NetWork=4,
		REMATCH=5,
	}

	/// <summary>
	/// Slot 0 always holds the host and slot 1 the guest; EventSendOriginGameInfo and
	/// SpendResponseMessage index both slots directly, so the list must hold two entries before
	/// they run.
	/// </summary>
	[HideInInspector] public static List<MazePlayer> s_aPlayers = new List<MazePlayer>();
	[HideInInspector] public static LANSGameMgr s_pLANSGameMgr;
	/// <summary>
	/// -1 means no seed yet; the host draws a seed, and the guest copies it from the host's SEED
	/// message.
	/// </summary>
	[HideInInspector] public static int m_iHosterRandSeed = -1;
	/// <summary>
	/// True while the host is timing CHECK_TIME round trips; FixedUpdate adds each fixed step to
	/// checkTimeStamp only while this is set.
	/// </summary>
	private static bool checkTime = false;
	private static int checkCount = 0;
	private static float checkTimeStamp = 0;
	private static bool readyStart = false;
	private static float delayStart = 0;
	/// <summary>
	/// Seconds since the last handshake message; any CHECK_GAMEINIT or CHECK_TIME resets it, and
	/// FixedUpdate force-starts the game at 15.
	/// </summary>
	private static float checkTimeOut = 0;
	private static bool finishCheck = true;
	/// <summary>
	/// Integer mean of both players' win counts, filled from the SEED exchange or, in bot games,
	/// from the local win count alone.
	/// </summary>
	[HideInInspector] public static int averagePlayTimes = 0;
	[HideInInspector] public static int m_iP1WinCount = 0;
	[HideInInspector] public static int m_iP2WinCount = 0;
	/// <summary>
	/// -255 is a sentinel for not waiting; any other value is the countdown before the host resends
	/// CHECK_GAMEINIT, and the host ignores replies while the sentinel is set.
	/// </summary>
	private static float waitInitGame = -255;
	private static bool readyGame = false;
	/// <summary>
	/// Once true, FixedUpdate skips every start timer, so the game cannot be started twice by the
	/// timeout, delay or message paths.
	/// </summary>
	private static bool isGame = false;
	public event Action<ResponseType, bool> onResponse;
	public event Action<ResponseType, bool> onLANSResponse;
	public event Action<List<PVPSdk.PVP.SocialFriend>> onUpdateFriendList;
	public event Action<PVPSdk.AppPlayerInfo> onUpdatePlayerInfo;
	public event Action<PVPSdk.Leaderboards.LeaderboardData> onUpdateLeaderboard;
	/// <summary>
	/// The challenge this client is dealing with; the receive, cancel and finish broadcasts compare
	/// keys against it to ignore other players' challenges.
	/// </summary>
	[HideInInspector] public SocialChallengeInfo cacheChallenge;
	[HideInInspector] public ulong targetPlayerID;
	[HideInInspector] public static bool IsConnectPVP {get; set;}
	[HideInInspector] public static bool IsGameGuide {get; set;}
	[HideInInspector] public static bool IsGameLocal {get; set;}
	[HideInInspector] public static bool IsGameBot {get; set;}
	[HideInInspector] public static  bool IsGameFacebook {get; set;}
	[HideInInspector] public static bool IsPlayerMatched {get; set;}
	[HideInInspector] public static bool IsPlayerHost {get; set;}
	[HideInInspector] public static bool IsP2Connected {get; set;}
	private MazeGame m_pMazeGame;
	/// <summary>
	/// True for single-player, bot and LAN play, or when no MazeGame is in the scene; used to leave
	/// a leftover online room after reconnecting.
	/// </summary>
	private bool IsNotInPVPGame{
		get{return m_pMazeGame==null||m_pMazeGame.isSinglePlayer||IsGameBot||IsGameLocal;}
	}

	/// <summary>
	/// Creates the LAN manager once per process, because it is static, then subscribes every SDK
	/// callback; OnDestroy removes the same handlers so a destroyed instance is not called back.
	/// </summary>
	void Awake(){
		m_pMazeGame = FindObjectOfType<MazeGame> ();
		if(s_pLANSGameMgr==null){
			s_pLANSGameMgr = new LANSGameMgr ();
		}
		PVPGlobal.Init ("YOUR_PVP_APP_KEY");
		PVPGlobal.handlerRegister.loginOrRegisterResponseHandler += OnLoginOrRegister;
		PVPGlobal.handlerRegister.autoLoginOrRegisterResponseHandler += OnLoginOrRegister;
		PVPGlobal.handlerRegister.startConnectToGameServerEventHandler += OnStartConnectToGameServer;
		PVPGlobal.handlerRegister.connectedToGameServerEventHandler += OnConnectedToGameServer;
		PVPGlobal.handlerRegister.gameServerNetworkErrorEventHandler += OnNetworkError;
		PVPGlobal.handlerRegister.socialGetFriendListHandler += OnGetFriendList;
		PVPGlobal.handlerRegister.socialGetAppPlayerInfoHandler += OnGetAppPlayerInfo;
		PVPGlobal.handlerRegister.leaderboardGetListResponseHandler += OnLeaderboardGetListResponse;
		PVPGlobal.handlerRegister.socialReceivedChallengeBroadcastHandler += OnRecChallengeBroadcast;
		PVPGlobal.handlerRegister.socialOtherCancelChallengeBroadcastHandler += OnOtherCancelChallengeBroadcast;
		PVPGlobal.handlerRegister.socialTakeUpChallengeFinishedBroadcastHandler += OnTakeUpChallengeFinished;
		PVPGlobal.handlerRegister.roomMatchOpponentResponseHandler += OnMatchResponse;
		PVPGlobal.handlerRegister.roomMatchOpponentFinishedBroadcastHandler += OnMatchFinishedBroadcast;
		PVPGlobal.handlerRegister.leaveRoomResponseHandler += OnLeaveRoom;
		PVPGlobal.handlerRegister.roomNewMessageBroadcastHandler += OnRoomNewMessageBroadcast;
		PVPGlobal.handlerRegister.otherMemberLeaveRoomBroadcastHandler += OnOtherLeaveRoom;
		PVPGlobal.handlerRegister.otherConnectionLosedBroadcastHandler += OnLosedConnection;
		s_pLANSGameMgr.NodeSceneChanged (this);
	}

	void OnDestroy(){
		PVPGlobal.handlerRegister.loginOrRegisterResponseHandler -= OnLoginOrRegister;
		PVPGlobal.handlerRegister.autoLoginOrRegisterResponseHandler -= OnLoginOrRegister;
		PVPGlobal.handlerRegister.startConnectToGameServerEventHandler -= OnStartConnectToGameServer;
		PVPGlobal.handlerRegister.connectedToGameServerEventHandler -= OnConnectedToGameServer;
		PVPGlobal.handlerRegister.gameServerNetworkErrorEventHandler -= OnNetworkError;
		PVPGlobal.handlerRegister.socialGetFriendListHandler -= OnGetFriendList;
		PVPGlobal.handlerRegister.socialGetAppPlayerInfoHandler -= OnGetAppPlayerInfo;
		PVPGlobal.handlerRegister.leaderboardGetListResponseHandler -= OnLeaderboardGetListResponse;
		PVPGlobal.handlerRegister.socialReceivedChallengeBroadcastHandler -= OnRecChallengeBroadcast;
		PVPGlobal.handlerRegister.socialOtherCancelChallengeBroadcastHandler -= OnOtherCancelChallengeBroadcast;
		PVPGlobal.handlerRegister.socialTakeUpChallengeFinishedBroadcastHandler -= OnTakeUpChallengeFinished;
		PVPGlobal.handlerRegister.roomMatchOpponentResponseHandler -= OnMatchResponse;
		PVPGlobal.handlerRegister.roomMatchOpponentFinishedBroadcastHandler -= OnMatchFinishedBroadcast;
		PVPGlobal.handlerRegister.leaveRoomResponseHandler -= OnLeaveRoom;
		PVPGlobal.handlerRegister.roomNewMessageBroadcastHandler -= OnRoomNewMessageBroadcast;
		PVPGlobal.handlerRegister.otherMemberLeaveRoomBroadcastHandler -= OnOtherLeaveRoom;
		PVPGlobal.handlerRegister.otherConnectionLosedBroadcastHandler -= OnLosedConnection;
		s_pLANSGameMgr.NodeOnDestroy ();
	}

	/// <summary>
	/// Login success only starts the game-server connection; listeners hear the LOGIN result later
	/// from OnConnectedToGameServer, and here only on failure.
	/// </summary>
	private void OnLoginOrRegister(int errorCode){
		if (errorCode == 0) {
			EventConnectToGameServer ();
		} else if (onResponse != null) {
			onResponse (ResponseType.LOGIN, false);
		}
	}

	private void OnStartConnectToGameServer(){
		NetWorkUtil.PVPLog ("尝试连接游戏服务器");
		IsConnectPVP = false;

	}

	private void OnConnectedToGameServer(int errorCode){
		if (errorCode == 0) {
			NetWorkUtil.PVPLog ("连接游戏服务器成功");
			IsConnectPVP = true;
			// A reconnect can leave the player in a room from an earlier session, so the room is
			// left unless a PVP match is running.
			if(PVPGlobal.isInRoom && IsNotInPVPGame){
				PVPGlobal.room.OpLeaveRoom (5);
			}
		} else {
			NetWorkUtil.PVPLog ("连接游戏服务器失败");
			IsConnectPVP = false;
		}
		if (onResponse != null) {
			onResponse (ResponseType.LOGIN, IsConnectPVP);
		}

	}
		
	private void OnNetworkError()
	{
		NetWorkUtil.PVPLog ("网络异常");
		IsConnectPVP = false;
		if (onResponse != null) {
			onResponse (ResponseType.NetWork, false);
		}
	}

	private void OnGetFriendList(int errorCode, List<PVPSdk.PVP.SocialFriend> sfs){
		if (errorCode == 0 && onUpdateFriendList != null && sfs != null) {
			
			onUpdateFriendList (sfs);
		}
	}

	private void OnGetAppPlayerInfo(int errorCode, PVPSdk.AppPlayerInfo info){
		if (errorCode == 0 && onUpdatePlayerInfo != null && info != null) {
			onUpdatePlayerInfo (info);
		}
	}

	private void OnLeaderboardGetListResponse(int errorCode, PVPSdk.Leaderboards.LeaderboardData l){
		if(errorCode == 0 && onUpdateLeaderboard!=null && l != null){
			onUpdateLeaderboard (l);
		}

	}

	private void OnRecChallengeBroadcast(int errorCode, PVPSdk.PVP.SocialChallengeInfo c){
		NetWorkUtil.PVPLog ("对方已接受挑战");
		// Accepts the challenge when no challenge is tracked and either no target was chosen or
		// the challenger is the chosen target, or when the key matches the tracked challenge.
		// Challenges are never taken during the guide.
		if (!IsGameGuide && ((targetPlayerID == 0 && cacheChallenge == null) || (targetPlayerID == c.challengePlayerId && cacheChallenge == null) || (cacheChallenge != null && cacheChallenge.key == c.key))) {
			cacheChallenge = c;
			if (onResponse != null) {
				onResponse (ResponseType.FRIENDS_CHALLENGE, errorCode == 0);
			}
		}
	}

	private void OnOtherCancelChallengeBroadcast(int errorCode, string key,  ulong challengePlayerId){
		NetWorkUtil.PVPLog (string.Format ("挑战已被拒绝:{0}", key));
		// Matches either by the player this client challenged or by the key of the tracked
		// challenge, so both sender and receiver react.
		if (targetPlayerID == challengePlayerId || (cacheChallenge != null && cacheChallenge.key == key)) {
			if (onResponse != null) {
				onResponse (ResponseType.FRIENDS_MATCH, false);
			}
			if (PVPGlobal.isInRoom) {
				PVPGlobal.room.OpLeaveRoom (5);
			}
		}
	}

	private void OnTakeUpChallengeFinished(int errorCode, string key, string challengePlayerId){
		NetWorkUtil.PVPLog (string.Format ("双方已接收挑战，准备开始游戏:{0}", key));
		if (cacheChallenge != null && cacheChallenge.key == key) {
			if (errorCode == 0) {
				if (onResponse != null) {
					onResponse (ResponseType.FRIENDS_MATCH, true);
				}
				// IsPlayerMatched must be set before EventMatchFinished, which otherwise leaves
				// the room.
				IsPlayerMatched = true;
				IsGameFacebook = true;
				EventMatchFinished ();
			} else if (onResponse != null) {
				onResponse (ResponseType.FRIENDS_MATCH, false);
			}
		}
	}

	private void OnMatchResponse(int errorCode, bool isMatchFinished, List<PVPSdk.PlayerMiniInfo> PlayerMiniInfos){
		// The match can finish in this response; if not, the result arrives later through
		// OnMatchFinishedBroadcast.
		bool success = errorCode == 0 && isMatchFinished;
		NetWorkUtil.PVPLog (string.Format ("当前是否有可匹配玩家：{0}", success));

		if (success) {
			IsGameFacebook = false;
			EventMatchFinished ();
		}
	}

	private void OnMatchFinishedBroadcast(int errorCode){
		NetWorkUtil.PVPLog (string.Format ("最终匹配结果： {0}", errorCode == 0));
		if (errorCode == 0) {
			IsGameFacebook = false;
			EventMatchFinished ();
		}else if (onResponse != null) {
			onResponse(ResponseType.MATCH, false);
		}
	}

	private void OnLeaveRoom(int errorCode){
		IsPlayerMatched = false;
	}

	private void OnOtherLeaveRoom(int errorCode, ulong otherPlayerId){
		NetWorkUtil.PVPLog (string.Format ("玩家离开房间: {0} 离开原因: {1}", otherPlayerId, errorCode));
		// LAN games report departures through OnLocalPlayerLeave instead, so online room events
		// are ignored here.
		if (IsGameLocal) {
			return;
		}
		IsP2Connected = false;
		if (onResponse != null) {
			onResponse(ResponseType.MATCH, false);
		}
	}

	public void OnLocalPlayerLeave(){
		if (IsGameLocal) {
			IsP2Connected = false;
			if (onLANSResponse != null) {
				onLANSResponse(ResponseType.MATCH, false);
			}
		}
	}

	private void OnLosedConnection(int errorCode, ulong otherPlayerId){
		NetWorkUtil.PVPLog (string.Format ("玩家网络断开离开房间: {0} 离开原因: {1}", otherPlayerId, errorCode));
		if (IsGameLocal) {
			return;
		}
		IsP2Connected = false;
		if (onResponse != null) {
			onResponse(ResponseType.MATCH, false);
		}
	}

	private void OnRoomNewMessageBroadcast(int errorCode, PVPSdk.PVP.RoomNewMessage meta){
		// Online room messages are dropped in single-player, bot and LAN games, which have their
		// own message paths.
		if ((m_pMazeGame == null)
		    || (m_pMazeGame != null && !m_pMazeGame.isSinglePlayer)) {
			if(!IsGameBot && !IsGameLocal){
				SpendResponseMessage (meta.message);
			}
		}
	}

	private void OnLocalRoomNewMessageBroadcast(LocalEvent meta){
		if ((m_pMazeGame == null)
			|| (m_pMazeGame != null && !m_pMazeGame.isSinglePlayer)) {
			// Unlike the online path, LAN messages are still handled when IsGameLocal is set,
			// since that is their only source.
			if(!IsGameBot){
				SpendResponseMessage (meta.playerEvent);
			}
		}
	}

	private void EventConnectToGameServer(){
		PVPGlobal.player.OpConnectGameServer ();
	}

	public void EventAutoLogin(){
		// Falls back to a guest login when auto-login cannot be started.
		if (!Player.OpAutoLogin (10, 10)) {
			EventLogin ();
		}
	}

	public void EventLogin(){
		Player.OpLoginOrRegister (LoginType.Guest, string.Empty, string.Empty, string.Empty, 0, 10, 10);
	}

	public void EventLoginFacebook(string accessToken, long facebookExpirationTime){
		Player.OpLoginOrRegister (LoginType.Facebook, string.Empty, string.Empty, accessToken, facebookExpirationTime, 10, 10);
	}

	public void EventLoginOut(){
		if(PVPGlobal.player != null){
			PVPGlobal.player.OpLoginOut ();
		}
	}

	public bool EventDownloadFriendsInfo(){
		return PVPSdk.Social.OpGetFriendList ();
	}

	public bool GetFriendsLeaderboardList(){
		return Leaderboard.OpLeaderboardGetList (leaderboardID, PVPSdk.Leaderboards.SpatialDimension.Friends, PVPSdk.Leaderboards.TimeDimension.AllTime, -1, -1, 5, 5);
	}
	public bool GetGlobalLeaderboardList(int startIndex, int length){
		return Leaderboard.OpLeaderboardGetList (leaderboardID, PVPSdk.Leaderboards.SpatialDimension.World, PVPSdk.Leaderboards.TimeDimension.AllTime, startIndex, length, 5, 5);
	}

	public void GetPlayerInfo(string playerInfoAccessToken){
		PVPSdk.Social.OpGetAppPlayerInfo (playerInfoAccessToken, 5);
	}

	public bool SubmitLeaderboard(uint score){
		return Leaderboard.OpLeaderboardSubmitScore (leaderboardID, score, PVPSdk.Leaderboards.UpdateType.TotalScore, 0, 5);
	}

	public static void UpdateInfo(Dictionary<string, byte[]> info){
		PVPGlobal.localAppPlayer.OpUpdateAppUserCustomData (lobbyID, info, null, null, null);
	}

	public static Dictionary<string, byte[]> GetInfo(){
		return PVPGlobal.localAppPlayer.customData;
	}

	public static Player GetPlayer(){
		return PVPGlobal.player;
	}

	/// <summary>
	/// Eventmatchs the game.
	/// </summary>
	/// <returns><c>true</c>, if game was eventmatched, <c>false</c> otherwise.</returns>
	/// <param name="versionCode">Version code.</param>
	public bool EventMatchingGame(int versionCode){
		if (!NetWorkUtil.IsConnectInternet ()) {
			return false;
		}
		if (!IsConnectPVP) {
			return false;
		}
		// Win-count window, read from native config and clamped at 0; any parse failure falls back
		// to 10.
		int winVal = 10;
		try
		{
			winVal = int.Parse(VectorNative.invokeNative(128, "{\"key\":\"match_range\"}"));
			if(winVal < 0){
				winVal = 0;
			}
		}catch(Exception)
		{
			winVal = 10;
		}

		int time = 5;
		try
		{
			time = int.Parse(VectorNative.invokeNative(128, "{\"key\":\"match_range_time\"}"));
			if(time < 0){
				time = 0;
			}
		}catch(Exception)
		{
			time = 5;
		}
		int score = GameUser.Instance ().winCount;
		// Example: 3 wins with a window of 10 gives a range of 0 to 13, because the lower bound is
		// clamped at 0 rather than going to -7.
		int minScore = GameUser.Instance ().winCount - winVal < 0 ? 0 : GameUser.Instance ().winCount - winVal;
		int maxScore = GameUser.Instance ().winCount + winVal;

		int minSpeed = -1;
		int maxSpeed = -1;
		int gameMode = 0;
		// IsPlayerMatched records that matching is in progress; EventStopMatchingGame clears it so
		// a late match result leaves the room.
		if (Lobby.OpMatchOpponentWithLobbyId (lobbyID, score, minScore, maxScore, time, minSpeed, maxSpeed, gameMode, 0, versionCode)) {
			IsPlayerMatched = true;
		} else {
			IsPlayerMatched = false;
		}
		return IsPlayerMatched;
	}

	public bool EventStopMatchingGame(){
		// Cleared first so a match that still completes is turned away by EventMatchFinished even
		// if the cancel request cannot be sent.
		IsPlayerMatched = false;
		if (NetWorkUtil.IsConnectInternet () && IsConnectPVP && PVPGlobal.lobby != null) {
			return PVPGlobal.lobby.OpCancelMatchOpnnent (5);
		}
		return false;
		
	}

	public void EventMatchAgain(){
		if (!IsGameLocal) {
			// Online rematches rebuild both slots from the room order but keep the win counters,
			// which EventClearAgainGameData leaves alone.
			EventClearAgainGameData ();
			List<ulong> players = PVPGlobal.room.randomSequence;
			for (int i = 0; i < players.Count; i++) {
				s_aPlayers.Add (new MazePlayer (players [i]));
			}
			IsPlayerHost = players [0] == PVPGlobal.player.playerId;
		} else {
			// The LAN branch keeps the existing slots and host role and resets only the handshake
			// timers and theme.
			m_iHosterRandSeed = -1;
			checkTime = false;
			checkCount = 0;
			checkTimeStamp = 0;
			readyStart = false;
			delayStart = 0;
			averagePlayTimes = 0;
			IsP2Connected = true;
			finishCheck = true;
			checkTimeOut= 0;
			waitInitGame = -255;
			isGame = false;
			readyGame = false;
			UI3DEnv.curIndex = GameUser.Instance().CurBuildTheme;
		}
		EventSendOriginGameInfo ();
	}

	private void EventMatchFinished(){
		// A match that arrives after matching was stopped is refused by leaving its room.
		if (!IsPlayerMatched) {
			if (PVPGlobal.isInRoom) {
				PVPGlobal.room.OpLeaveRoom (5);
			}
			return;
		}
		EventClearGameData ();
		List<ulong> players = PVPGlobal.room.randomSequence;
		for (int i = 0; i < players.Count; i++) {
			s_aPlayers.Add (new MazePlayer (players [i]));
		}
		// The room's random sequence decides the host: whoever is listed first plays host and sits
		// in slot 0.
		IsPlayerHost = players [0] == PVPGlobal.player.playerId;
		EventSendOriginGameInfo ();
	}

	private void EventSendOriginGameInfo(){
		// Only the host sends the SEED message; the guest fills its own slot and waits for the
		// host's SEED to reply.
		if (IsPlayerHost) {
			s_aPlayers [0].name = GameUser.Instance ().name;
			s_aPlayers [0].imgUrl = GameUser.Instance ().imgUrl;
			s_aPlayers [0].rolePath = GameUser.Instance ().CurUseRole;
			s_aPlayers [0].m_iEnvIndex = UI3DEnv.curIndex;

            MazeGame.themeIndex = UI3DEnv.curIndex;

            m_iHosterRandSeed = Math.Abs(Guid.NewGuid().GetHashCode()) + new DateTime().Millisecond;
			MazeEvent newEvent = new MazeEvent ();
			newEvent.type = MazeEventType.SEED;
			newEvent.extraInt = m_iHosterRandSeed;
			// Six pipe-separated fields, in order name, role, image, wins, theme and version; the
			// guest reads the version at index 5 and the theme at index 4.
			newEvent.extraStr = string.Format ("{0}|{1}|{2}|{3}|{4}|{5}", s_aPlayers [0].name, s_aPlayers [0].rolePath, s_aPlayers[0].imgUrl, GameUser.Instance().winCount, MazeGame.themeIndex, InitScript.versionCode);
			SendNetMessage (newEvent);
		} else {
			s_aPlayers [1].name = GameUser.Instance ().name;
			s_aPlayers [1].imgUrl = GameUser.Instance ().imgUrl;
			s_aPlayers [1].rolePath = GameUser.Instance ().CurUseRole;
		}
	}

	private void EventClearGameData(){
		s_aPlayers.Clear ();
		IsPlayerHost = false;
		m_iHosterRandSeed = -1;
		checkTime = false;
		checkCount = 0;
		checkTimeStamp = 0;
		readyStart = false;
		delayStart = 0;
		averagePlayTimes = 0;
		IsP2Connected = true;
		finishCheck = true;
		checkTimeOut= 0;
		waitInitGame = -255;
		isGame = false;
		readyGame = false;
		m_iP1WinCount = 0;
		m_iP2WinCount = 0;
	}

	/// <summary>
	/// Same reset as EventClearGameData except the win counters survive and the theme is reloaded
	/// from the user's chosen build theme.
	/// </summary>
	private void EventClearAgainGameData(){
		s_aPlayers.Clear ();
		IsPlayerHost = false;
		m_iHosterRandSeed = -1;
		checkTime = false;
		checkCount = 0;
		checkTimeStamp = 0;
		readyStart = false;
		delayStart = 0;
		averagePlayTimes = 0;
		IsP2Connected = true;
		finishCheck = true;
		checkTimeOut= 0;
		waitInitGame = -255;
		isGame = false;
		readyGame = false;
		UI3DEnv.curIndex = GameUser.Instance().CurBuildTheme;
	}

	public bool SendNetMessage(MazeEvent newEvent){
		// Bot games hand the event straight to the bot, LAN games go through the LAN client, and
		// online games send only while in a room; otherwise the message is dropped and false is
		// returned.
		if(IsGameBot){
			LuckyEgg.instance.GotMessageFromPlayer (newEvent);
			return true;
		}else if(IsGameLocal){
			return SendLocalNetMessage (newEvent);
		}else if (PVPGlobal.isInRoom) {
			newEvent.id = PVPGlobal.player.playerId;
			MemoryStream ms = new MemoryStream();
			Serializer.Serialize<MazeEvent>(ms, newEvent);
			// GetBuffer returns the whole internal buffer, so it is cut to the written length
			// before sending.
			PVPGlobal.room.OpSendNewMessage (0, ms.GetBuffer().SubArray(0, Convert.ToInt32(ms.Length)), 5);
			return true;
		}else{
			return false;
		}
	}

	/// <summary>
	/// Spends the response message.
	/// </summary>
	/// <param name="msg">Message.</param>
	private void SpendResponseMessage(byte[] msg){
		MemoryStream memory = new MemoryStream (msg) { Position = 0 };
		MazeEvent ev = Serializer.Deserialize<MazeEvent>(memory);
		NetWorkUtil.PVPLog (string.Format ("接收到 {0} 发来的消息:{1}", ev.id, ev.type));

		if (ev.type == MazeEventType.SEED) {
			if (IsPlayerHost) {
				//接受其他玩家的基础信息
				string[] extraData = (ev.extraStr ?? string.Empty).Split ("|" [0]);
				int otherWinCount;
				// The guest's reply holds five fields with its version at index 4; a missing
				// field, a version mismatch or a bad win count fails the match.
				if (extraData.Length < 5 || extraData [4] != (InitScript.versionCode.ToString()) || !int.TryParse (extraData [3], out otherWinCount)) {
					if (onResponse != null) {
						onResponse (ResponseType.MATCH, false);
					}
					return;
				}

				s_aPlayers [1].name = extraData [0];
				s_aPlayers [1].rolePath = extraData [1];
				s_aPlayers [1].imgUrl = extraData [2];

				// Integer division: 7 and 4 wins give an average of 5.
				averagePlayTimes = ((GameUser.Instance ().winCount + otherWinCount) / 2);

				if (onResponse != null) {
					onResponse (ResponseType.MATCH, true);
				}

			} else {
				//传递随机数种子，设定自己的地图信息，回复主机玩家的确认信息
				m_iHosterRandSeed = ev.extraInt;
				string[] exData = (ev.extraStr ?? string.Empty).Split ("|" [0]);
				int hostWinCount;
				int hostThemeIndex = 0;
				// Six fields are required; the theme at index 4 only has to parse in LAN and
				// friend-challenge games, the only cases that adopt the host's theme.
				if (exData.Length < 6 || !int.TryParse (exData [3], out hostWinCount)
				    || ((IsGameLocal || IsGameFacebook) && !int.TryParse (exData [4], out hostThemeIndex))) {
					if (onResponse != null) {
						onResponse (ResponseType.MATCH, false);
					}
					return;
				}

				s_aPlayers [0].name = exData [0];
				s_aPlayers [0].rolePath = exData [1];
				s_aPlayers [0].imgUrl = exData [2];

				averagePlayTimes = (GameUser.Instance ().winCount + hostWinCount) / 2;
				if (IsGameLocal || IsGameFacebook) {
					MazeGame.themeIndex = hostThemeIndex;
				}
				MazeEvent newEvent = new MazeEvent ();
				newEvent.type = MazeEventType.SEED;
				newEvent.extraStr = string.Format ("{0}|{1}|{2}|{3}|{4}", GameUser.Instance().name, s_aPlayers [1].rolePath, GameUser.Instance().imgUrl, GameUser.Instance().winCount, InitScript.versionCode);
				// The reply is sent before the version check, so a host with a different version
				// also fails when it reads this reply's version field.
				SendNetMessage (newEvent);

				if (exData [5] != InitScript.versionCode.ToString()) {
					if (onResponse != null) {
						onResponse (ResponseType.MATCH, false);
					}

					return;
				}
				if (onResponse != null) {
					onResponse (ResponseType.MATCH, true);
				}
			}
		}else if (ev.type == MazeEventType.CHECK_GAMEINIT) {
			if (IsPlayerHost) {
				// Only the first reply after a CHECK_GAMEINIT is acted on; setting the sentinel
				// stops the resend loop and ignores duplicates.
				if (waitInitGame != -255) {
					waitInitGame = -255;
					checkCount = 0;
					checkTime = true;
					checkTimeStamp = 0;
					MazeEvent newEvent = new MazeEvent ();
					newEvent.type = MazeEventType.CHECK_TIME;
					SendNetMessage (newEvent);
				}
			} else {
				// The guest answers only after its own ReadyGame, so the host keeps resending
				// until both sides are ready.
				if (readyGame) {
					MazeEvent newEvent = new MazeEvent ();
					newEvent.type = MazeEventType.CHECK_GAMEINIT;
					SendNetMessage (newEvent);
				}
			}
			checkTimeOut = 0;
		}else if (ev.type == MazeEventType.CHECK_TIME) {
			checkTimeOut = 0;
			if (IsPlayerHost) {
				++checkCount;
				// The third echo ends timing; checkTimeStamp then covers three round trips, so
				// dividing by 6 gives half the mean round trip. Example: 0.6 s over three trips
				// gives a 0.1 s delay before the host starts.
				if (checkCount == 3) {
					checkTime = false;
					delayStart = checkTimeStamp / 6;
					readyStart = true;
					MazeEvent newEvent = new MazeEvent ();
					newEvent.type = MazeEventType.PLAY_START;
					SendNetMessage (newEvent);
				} else if (checkCount < 3) {
					MazeEvent newEvent = new MazeEvent ();
					newEvent.type = MazeEventType.CHECK_TIME;
					SendNetMessage (newEvent);
				}
			} else {
				MazeEvent newEvent = new MazeEvent ();
				newEvent.type = MazeEventType.CHECK_TIME;
				SendNetMessage (newEvent);
			}
		} else if (ev.type == MazeEventType.PLAY_START) {
			m_pMazeGame.ReadyGame ();
			isGame = true;
		} else if (ev.type == MazeEventType.PLAY_EVENT) {
			// A move can arrive before PLAY_START, so the game is started here first and
			// PLAY_START then only repeats ReadyGame.
			if (!isGame) {
				//local玩家反应比较快，提前check到结束
				m_pMazeGame.ReadyGame ();
				isGame = true;
			} 
			m_pMazeGame.OnReceiveMessage (ev);
		}else if (ev.type == MazeEventType.CHALLENGEREPLY) {
			if (s_pLANSGameMgr != null) {
				s_pLANSGameMgr.OnChallengeReply (ev.extraBool);
			}
		} else if (ev.type == MazeEventType.REMATCH) {
			if (onResponse != null) {
				onResponse(ResponseType.REMATCH, ev.extraBool);
			}
		}
		
	}

	/// <summary>
	/// Submits the challenge to friend.
	/// </summary>
	/// <returns><c>true</c>, if challenge to friend was submited, <c>false</c> otherwise.</returns>
	/// <param name="playerId">Player identifier.</param>
	public bool SubmitChallengeToFriend(ulong playerId){
		// Remembered so the receive and cancel broadcasts can match replies from this player.
		targetPlayerID = playerId;
		return PVPSdk.Social.OpSubmitChallenge (lobbyID, playerId);
	}

	public void CancelChallenge(){
		if (cacheChallenge != null) {
			PVPSdk.Social.OpCancelChallenge (cacheChallenge.key);
		}
	}

	public void ResetChallenge(){
		cacheChallenge = null;
		targetPlayerID = 0;
	}

	/// <summary>
	/// Answers the challenge to friend.
	/// </summary>
	/// <param name="accept">If set to <c>true</c> accept.</param>
	public void AnswerChallengeToFriend(bool accept){
		// Needs cacheChallenge to be set by OnRecChallengeBroadcast first.
		PVPSdk.Social.OpTakeUpChallenge (cacheChallenge.key, accept);
	}

	public void ReadyGame(){
		// The host starts a 2-second countdown; when it expires FixedUpdate calls this method
		// again, which resends CHECK_GAMEINIT until the guest answers.
		if (IsPlayerHost) {
			//让testPlayer多等待2秒钟
			waitInitGame = 2.0f;
			MazeEvent newEvent = new MazeEvent ();
			newEvent.type = MazeEventType.CHECK_GAMEINIT;
			SendNetMessage (newEvent);
		}
		// The timeout clock starts only on the first call, so resends do not reset it.
		if (!readyGame) {
			finishCheck = false;
			checkTimeOut = 0;
		}
		readyGame = true;
	}

	/// <summary>
	/// Leaves the game.
	/// </summary>
	public void LeaveGame(){
		if (IsGameBot) {
			LuckyEgg.ReleaseGame ();
		}
		IsGameBot = false;
		IsGameGuide = false;
		if (IsGameLocal) {
			if (s_pLANSGameMgr != null) {
				s_pLANSGameMgr.EventShutDownLocalGame ();
			}
		}else if (PVPGlobal.isInRoom) {
			PVPGlobal.room.OpLeaveRoom (5);
		}
	}

	///冒名顶替
	/// <summary>
	/// Actives the lucky egg.
	/// </summary>
	public void ActiveLuckyEgg(){
		// Builds a bot match locally: this player becomes host in slot 0 with the bot in slot 1,
		// both using fixed ids 0 and 1, and listeners are told the match succeeded without any
		// network exchange.
		EventClearGameData ();
		IsGameBot =true;

		LuckyEgg.HandsGame (GameUser.Instance ().winCount);
		IsPlayerHost = true;
		if (IsGameGuide) {
			MazeGame.themeIndex = GameRes.THEME_DESERT;
		} else {
			MazeGame.themeIndex = UI3DEnv.curIndex;
		}

		m_iHosterRandSeed = Mathf.Abs(Guid.NewGuid().GetHashCode()) + new DateTime().Millisecond;
		averagePlayTimes = GameUser.Instance ().winCount;
		s_aPlayers.Add(new MazePlayer(0));
		s_aPlayers.Add(new MazePlayer(1));

		s_aPlayers [0].rolePath = GameUser.Instance ().CurUseRole;
		s_aPlayers [0].name = GameUser.Instance ().name;
		s_aPlayers [0].imgUrl = GameUser.Instance ().imgUrl;
		s_aPlayers [1].rolePath = IsGameGuide ? RolesRes.roles [0].roleId : LuckyEgg.instance.rolePath;
		s_aPlayers [1].name = LuckyEgg.instance.name;
		s_aPlayers [1].imgUrl = string.Empty;
		if (onResponse != null) {
			onResponse.Invoke (ResponseType.MATCH, true);
		}
	}
	public void InsertLuckyEgg(){
		// Switches a running match to the bot once, copying the second player's name and role from
		// the current game so the opponent looks the same.
		if (LuckyEgg.instance == null) {
			LuckyEgg.HandsGame (GameUser.Instance ().winCount);
			LuckyEgg.instance.name = m_pMazeGame.p2Role.name;
			LuckyEgg.instance.rolePath = m_pMazeGame.p2Role.rolePath;
			LuckyEgg.instance.ReadyLuckyEgg();
			IsGameBot = true;
		}
	}

	/// <summary>
	/// Bots the message.
	/// </summary>
	/// <param name="ev">The bot's event.</param>
	public void BotMessage(MazeEvent ev){
		if (ev.type == MazeEventType.PLAY_START) {
			m_pMazeGame.ReadyGame ();
			isGame = true;
		} else if (ev.type == MazeEventType.PLAY_EVENT) {
			m_pMazeGame.OnReceiveMessage (ev);
		} 
	}

	/// <summary>
	/// Locals the connect finished.
	/// </summary>
	/// <param name="isHost">If set to <c>true</c> is host.</param>
	/// <param name="playerID0">Player I d0.</param>
	/// <param name="playerID1">Player I d1.</param>
	/// <param name="envIndex">Env index.</param>
	public void LocalConnectFinished(bool isHost, ulong playerID0, ulong playerID1, int envIndex){
		EventClearGameData ();
		IsPlayerHost = isHost;
		IsGameLocal = true;
		IsGameFacebook = false;

		//当前固定玩家在前
		if (isHost) {
			s_aPlayers.Add(new MazePlayer(playerID0));
			s_aPlayers.Add(new MazePlayer(playerID1));
		} else {
			s_aPlayers.Add(new MazePlayer(playerID1));
			s_aPlayers.Add(new MazePlayer(playerID0));
		}
		EventSendOriginGameInfo ();
	}

	/// <summary>
	/// Sends the local challenge reply.
	/// </summary>
	/// <param name="isAccept">If set to <c>true</c> is accept.</param>
	public void SendLocalChallengeReply(bool isAccept){
		// Does nothing without a LAN client; the reply is queued through the local player at index
		// 0.
		if (s_pLANSGameMgr.m_pLocalClient == null) {
			return;
		}
		MazeEvent newEvent = new MazeEvent ();
		newEvent.type = MazeEventType.CHALLENGEREPLY;
		newEvent.id = 0;
		newEvent.extraBool = isAccept;
		MemoryStream ms = new MemoryStream();
		Serializer.Serialize<MazeEvent>(ms, newEvent);
		//自己是0，对手始终是1
		LocalEvent step = ((LANSPlayer)s_pLANSGameMgr.m_pLocalClient.m_aPlayers [0]).BuildEvent (LocalMsgType.PLAYER_EVENT, ms.GetBuffer ().SubArray (0, Convert.ToInt32 (ms.Length)));
		((LANSPlayer)s_pLANSGameMgr.m_pLocalClient.m_aPlayers [0]).EnqueueRequestEvent (step);
	}

	private bool SendLocalNetMessage(MazeEvent newEvent){
		if (!s_pLANSGameMgr.IsRoomError) {
			if (s_pLANSGameMgr.m_pLocalClient != null) {
				// LAN messages carry role ids, 0 for host and 1 for guest, instead of online
				// player ids.
				newEvent.id = (ulong)(IsPlayerHost ? 0 : 1);
				MemoryStream ms = new MemoryStream();
				Serializer.Serialize<MazeEvent>(ms, newEvent);
				//自己是0，对手始终是1
				LocalEvent step = ((LANSPlayer)s_pLANSGameMgr.m_pLocalClient.m_aPlayers [0]).BuildEvent (LocalMsgType.PLAYER_EVENT, ms.GetBuffer ().SubArray (0, Convert.ToInt32 (ms.Length)));
				((LANSPlayer)s_pLANSGameMgr.m_pLocalClient.m_aPlayers [0]).EnqueueRequestEvent (step);
				return true;
			}
		}
		return false;
	}

	private void FixedUpdate(){
		if (!NetWorkUtil.IsConnectInternet ()) {
			IsConnectPVP = false;
		}
		if (s_pLANSGameMgr != null) {
			s_pLANSGameMgr.NodeUpdate ();
		}

		if (IsGameLocal && s_pLANSGameMgr.m_pLocalClient != null) {
			// The opponent counts as gone when the room reports an error or only the local player
			// remains.
			if (s_pLANSGameMgr.IsRoomError || s_pLANSGameMgr.m_pLocalClient.m_aPlayers.Count <= 1) {
				IsP2Connected = false;
			} else {
				// Index 0 is the local player, so only the remaining players' queues are drained,
				// and only while they are online.
				for (int id = 1; id < s_pLANSGameMgr.m_pLocalClient.m_aPlayers.Count; id++) {
					LANSPlayer p2 = (LANSPlayer)s_pLANSGameMgr.m_pLocalClient.m_aPlayers [id];
					if (p2.IsOnline ()) {
						while(p2.CountResponseEvent() > 0){
							LocalEvent step = p2.DequeueResponseEvent();
							if(step.msgType == LocalMsgType.PLAYER_EVENT){
								OnLocalRoomNewMessageBroadcast (step);
							}
						}
					}
				}
			}
		}

		if (isGame) {
			return;
		}
		if (waitInitGame > 0) {
			waitInitGame -= Time.fixedDeltaTime;
			if (waitInitGame <= 0) {
				ReadyGame ();
			}
		}

		if (!finishCheck) {
			checkTimeOut += Time.fixedDeltaTime;
			// A wait indicator shows after 2 seconds without handshake traffic; at 15 the game
			// starts anyway with the opponent marked disconnected.
			if (checkTimeOut >= 2) {
				m_pMazeGame.readyPanel.SwitchWaitGO (true);
			} else {
				m_pMazeGame.readyPanel.SwitchWaitGO (false);
			}
			if (checkTimeOut >= 15) {
				Debug.Log ("gamestart by checktimeout");
				IsP2Connected = false;
				m_pMazeGame.ReadyGame ();
				isGame = true;
			}
		}

		//最终游戏定时器
		if (checkTime) {
			checkTimeStamp += Time.fixedDeltaTime;
		} else if (readyStart) {
			delayStart -= Time.fixedDeltaTime;
			if (delayStart <= 0) {
				m_pMazeGame.ReadyGame ();
				isGame = true;
			}
		}
	}
}

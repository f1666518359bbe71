using System;
using System.Collections.Generic;
using com.vector.NetworkData;

namespace PVPSdk.PVP
{
    /// <summary>
    /// Parameterless, so a network error carries no code at this level.
    /// </summary>
    internal delegate void NetworkErrorEventHandler();
    internal delegate void StartConnectEventHandler();
    /// <summary>
    /// Received messages reach listeners as a single ReceivedProtoEventArgs argument.
    /// </summary>
    internal delegate void ReceivedProtoEventHandler(ReceivedProtoEventArgs e);
}

namespace PVPSdk.PVP.Handler
{
    #region EventArgs

    /// <summary>
    /// Represents the method that respond to an asynchronous login/register action.
    /// </summary>
    /// <param name="errorCode">The error code that indicates the success or failure of the action.</param>
    public delegate void LoginOrRegisterResponHandler(int errorCode);

    /// <summary>
    /// Represents the method that respond to an asynchronous autologin/register action.
    /// </summary>
    /// <param name="errorCode">The error code that indicates the success or failure of the action.</param>
    public delegate void AutoLoginOrRegisterResponseHandler(int errorCode);


    /// <summary>
    /// Represents the method that respond to an asynchronous connect game server  action.
    /// </summary>
    /// <param name="errorCode">The error code that indicates the success or failure of the action.</param>
    public delegate void ConnectedToGameServerEventHandler(int errorCode);

    /// <summary>
    /// Carries no arguments, only that a connection attempt started; outcome codes use
    /// ConnectedToGameServerEventHandler.
    /// </summary>
    public delegate void StartConnectToGameServerEventHandler();

    /// <summary>
    /// Parameterless, unlike most handlers here, so listeners receive no error code.
    /// </summary>
    public delegate void GameServerNetworkErrorEventHandler();

    /// <summary>
    /// Represents the method that handles AppPlayerHandler.GetPlayerInfo response
    /// </summary>
    /// <param name="errorCode">The error code that indicates the success or failure of the action.
    /// </param>
    public delegate void AppPlayerGetPlayerInfoResponseHandler(
        int errorCode, List<ulong> playerId);

    /// <summary>
    /// SDK exceptions reach listeners as a code only, with no exception object.
    /// </summary>
    public delegate void PVPSdkExceptionEventHandler(int errorCode);

    #region Payment

    /// <summary>
    /// errorCode covers the request itself; isValid carries the verdict on purchaseData.
    /// </summary>
    public delegate void PaymentCheckGooglePlayBillingHandler(
            int errorCode, bool isValid, String purchaseData);

    #endregion

    #region Leaderboard

    /// <summary>
    /// Only a code comes back; standings are read through LeaderboardGetListResponseHandler.
    /// </summary>
    public delegate void LeaderboardSubmitScoreResponseHandler(
        int errorCode);

    /// <summary>
    /// Represents the method that handles LeaderboardHandler.GetList response.
    /// </summary>
    /// <param name="errorCode">The error code that indicates the success or failure of the action.
    /// </param>
    public delegate void LeaderboardGetListResponseHandler(
        int errorCode, Leaderboards.LeaderboardData l);
    #endregion

    #region Lobby

    /// <summary>
    /// Represents the method that handles LobbyHandler.GetLobbyList response
    /// </summary>
    /// <param name="errorCode">The error code that indicates the success or failure of the action.
    /// </param>
    internal delegate void LobbyGetLobbyListResponHandler(
        int errorCode, List<Lobby> lobbyInfoList);

    /// <summary>
    /// Represents the method that handles LobbyHandler.EnterLobby response
    /// </summary>
    /// <param name="errorCode">The error code that indicates the success or failure of the action.
    /// </param>
    internal delegate void EnterLobbyResponseHandler(int errorCode);
    #endregion

    #region Metadata

    /// <summary>
    /// Represents the method that handles MetadataHandler.UpdateCustomData compete.
    /// </summary>
    /// <param name="errorCode">The error code that indicates the success or failure of the action.
    /// </param>
    public delegate void AppPlayerUpdateCustomDataResponseHandler(
        int errorCode, NewCustomData meta);

    /// <summary>
    /// Shaped like the custom-data response but carries an UpdateAppPlayerInfoResult.
    /// </summary>
    public delegate void AppPlayerUpdateInfoResponseHandler(
        int errorCode, UpdateAppPlayerInfoResult meta);

    /// <summary>
    /// Each Response handler in this group has a Broadcast twin with the same parameter types, so
    /// one method can be bound to both.
    /// </summary>
    public delegate void RoomCustomDataResponseHandler(int errorCode, NewCustomData meta);

    public delegate void RoomCustomDataBroadcastHandler(int errorCode, NewCustomData meta);

    public delegate void RoomNewMessageResponseHandler(int errorCode, RoomNewMessage meta);

    public delegate void RoomNewMessageBroadcastHandler(int errorCode, RoomNewMessage m);

    public delegate void RoomMemberCustomDataResponseHandler(int errorCode, NewCustomData meta);

    public delegate void RoomMemberCustomDataBroadcastHandler(int errorCode, NewCustomData meta);
    #endregion

    #region Room

    public delegate void LeaveRoomResponseHandler(int errorCode);

    /// <summary>
    /// newMembers is a list, so one broadcast can announce several arrivals.
    /// </summary>
    public delegate void OtherMemberEnterRoomBroadcastHandler(
            int errorCode, List<Room.MemberInfo> newMembers);

    /// <summary>
    /// Departures arrive as one player id per broadcast.
    /// </summary>
    public delegate void OtherMemberLeaveRoomBroadcastHandler(
            int errorCode, ulong memberPlayerId);

    /// <summary>
    /// Jitter, loss and recovery of another player's connection each arrive as a separate broadcast
    /// keyed by player id.
    /// </summary>
    public delegate void OtherConnectionJitterBroadcastHandler(int errorCode, ulong otherPlayerId);
    public delegate void OtherConnectionLosedBroadcastHandler(int errorCode, ulong otherPlayerId);
    public delegate void OtherConnectingRecoveryBroadcastHandler(
            int errorCode, ulong otherPlayerId);

    #endregion

    #region RoomUtil

    public delegate void RoomCancelMatchOpponentResonseHandler(int errorCode);

    /// <summary>
    /// isMatchFinished reports whether matching is complete; the list carries matched players'
    /// summaries.
    /// </summary>
    public delegate void RoomMatchOpponentResponseHandler(int errorCode, bool isMatchFinished,
                        List<PlayerMiniInfo> PlayerMiniInfos);

    /// <summary>
    /// One call carries both a reported player and a leavedPlayerId.
    /// </summary>
    public delegate void RoomMatchOpponentBroadcastHandler(int errorCode,
            PlayerMiniInfo playerMiniInfo, ulong leavedPlayerId);

    public delegate void RoomMatchOpponentFinishedBroadcastHandler(int errorCode);
    #endregion

    #region Social

    /// <summary>
    /// fromPlayerId is a list, so one response can settle several requests; isFriend gives the
    /// outcome.
    /// </summary>
    public delegate void SocialAcceptFriendResponseHandler(
        int errorCode, List<UInt64> fromPlayerId, bool isFriend);

    public delegate void SocialGetFriendListHandler(
        int errorCode, List<SocialFriend> sfs);

    /// <summary>
    /// This and the next delegate both take errorCode, isAll and a stranger list, so one method
    /// fits either.
    /// </summary>
    public delegate void SocialNewFriendNeedDeterminedBroadcastHandler(
        int errorCode, bool isAll, List<SocialStranger> ss);

    public delegate void SocialNewFriendNeedDeleterminiedBroadcastHandler(
        int errorCode, bool isAll, List<SocialStranger> ss);

    public delegate void SocialAcceptFriendBroadcastHandler(
        int errorCode, UInt64 toPlayerId, bool isFriend);

    public delegate void SocialAddFriendResponseHanlder(
        int errorCode, UInt64 playerId);

    public delegate void SocialSearchStrangerListHandler(
        int errorCode, List<SocialStranger> sss);

    public delegate void SocialGetAppInfoHandler(int errorCode, AppPlayerInfo info);

    public delegate void SocialSubmitChallengeResponseHandler(int errorCode);

    public delegate void SocialCancelChallengeResponse(int errorCode);

    /// <summary>
    /// key is the same string that identifies the challenge in the cancel and finished broadcasts.
    /// </summary>
    public delegate void SocialTakeUpChallengeResponseHandler(
        int errorCode, string key, bool isTakeUped);

    public delegate void SocialReceivedChallengeBroadcastHandler(
        int errorCode, SocialChallengeInfo c);

    public delegate void SocialOtherCancelChallengeBroadcastHandler(
        int errorCode, String key, ulong challengePlayerId);

    /// <summary>
    /// challengePlayerId is a String here but a ulong in the cancel broadcast, so convert it before
    /// comparing.
    /// </summary>
    public delegate void SocialTakeUpChallengeFinishedBroadcastHandler(
        int errorCode, String key, String challengePlayerId);
    #endregion

    #region Socket

    public delegate void SocketCheckTokenResponseHandler(int errorCode);
    #endregion

    #endregion
}

using com.vector.NetworkData;
using PVPSdk.PVP.Handler;

namespace PVPSdk.PVP
{
    /// <summary>
    /// State of connected to Server.
    /// </summary>
    public enum ConnectServerState
    {
        /// <summary>
        /// Has not logined and connected.
        /// </summary>
        NotLogined = 1,

        /// <summary>
        /// Connect thread is not running.
        /// </summary>
        NotConnected = 2,

        /// <summary>
        /// Connect thread is running.
        /// </summary>
        ConnectingOrChecking = 3,

        /// <summary>
        /// Already connected and checked
        /// </summary>
        Checked = 4,
    }

    /// <summary>
    /// Values follow the order given by each state's comment, from None up to Closed.
    /// </summary>
    internal enum SocketClientState
    {
        /// <summary>
        /// When beginning.
        /// </summary>
        None = 0,

        /// <summary>
        /// After receive "BeginConnect" message, change into this state and waiting for ConnectThread finished.
        /// </summary>
        WaitForConnectThread = 1,

        /// <summary>
        /// After receive "StartConnection" message, change into this state.
        /// </summary>
        StartConnect = 2,

        /// <summary>
        /// After connected to network, change into this state.
        /// </summary>
        Connected = 3,

        /// <summary>
        /// Lies between Connected and Closed; named for the token check that follows connecting.
        /// </summary>
        CheckTokened = 4,

        /// <summary>
        /// After setting ClosePlease, change into this state.
        /// </summary>
        Closed = 5
    }

    /// <summary>
    /// Unknown is 0, so an unset LoginType is Unknown by default.
    /// </summary>
    public enum LoginType
    {
        Unknown = 0,
        Account = 1,
        Guest = 2,
        Facebook = 3,
    }

    /// <summary>
    /// OTHER is 99, not 4; casting any other unlisted integer still yields a DeviceType that has no
    /// name.
    /// </summary>
    internal enum DeviceType
    {
        Android = 1,
        IOS = 2,
        Mobile = 3,
        OTHER = 99
    }

    /// <summary>
    /// Specify the ways to find a player in our game.
    /// </summary>
    public enum SocialSourceFromType
    {
        /// <summary>
        /// Find by our game's social system.
        /// </summary>
        _internal = 1,


        /// <summary>
        /// Find by game's facebook is facbook's way.
        /// </summary>
        facebook = 3,
    }


    /// <summary>
    /// Update leaderboard.
    /// </summary>
    public enum UpdateCustomDataRange
    {
        /// <summary>
        /// Don't update.
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Update all data use metaData.
        /// </summary>
        All = 1,
        
        /// <summary>
        /// Update data contained in this structure.
        /// </summary>
        Sended = 2,
    }
}

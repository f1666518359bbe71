/*
 * Hosts a two-player LAN room: EventStartUp resets state and starts three background threads, one
 * announcing the host over UDP, one accepting TCP joins and one polling the connected players. The
 * gate thread admits players into m_aPlayers. The manager thread reads length-prefixed LocalEvent
 * messages from each player, answers heartbeats, drops silent players and sends each player's
 * queued responses back to its stream. Both threads and the public calls share m_aPlayers under
 * m_pTrdLockObj, while plain bool properties switch each thread's loop off. When the room fills,
 * broadcasting stops and onReceivedChallenge asks the caller to answer through OnChallengeReply;
 * EventShutDown closes everything.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ProtoBuf;
using System.Collections.Generic;
using com.vector.NetworkData;

public class LANSService
{
    // Public
    public delegate void OnReceivedChallenge(string name);

    /// <summary>
    /// UDP destination port for room announcements; the TCP room port is not fixed but chosen by
    /// the system, see ThreadRoomGate.
    /// </summary>
    public const int c_iLOCAL_PORT = 1901;

    // private
    private const int c_iTimeTrdBroadcast = 200;
    /// <summary>
    /// Idle limit counted in room-manager cycles, not milliseconds: timeCount rises once per cycle
    /// in which no data arrived, and each cycle sleeps c_iTimeTrdTCPCycle, so a player who never
    /// answers is dropped after 7000 such cycles.
    /// </summary>
    private const int c_iTimeOutConnected = 7000;
    private const int c_iTimeTrdTCPCycle = 1;
    /// <summary>
    /// The room counts as full at two entries; reaching this count raises IsReadyGame and the
    /// challenge callback.
    /// </summary>
    private const int c_iRoomMaxPeople = 2;

    /// <summary>
    /// EventShutDown, running on the caller's thread, closes this client and sets the field to
    /// null.
    /// </summary>
    private UdpClient m_pBroadcastClt = null;
    /// <summary>
    /// Bound to port 0; once it starts, its real port is written into ServiceLHost.m_iPort.
    /// </summary>
    private TcpListener m_pPlayService = null;
    /// <summary>
    /// Guards m_aPlayers and each player's response queue across the gate thread, the manager
    /// thread, OnChallengeReply and EventShutDown.
    /// </summary>
    private object m_pTrdLockObj = new object();
    /// <summary>
    /// Keyed by player id; null before startup and after shutdown, which the thread catch blocks
    /// use to tell a shutdown from a real error.
    /// </summary>
    private Dictionary<ulong, LANSPlayer> m_aPlayers = null;

    /// <summary>
    /// Stored at startup and cleared at shutdown, so every use checks for null first.
    /// </summary>
    private ErrorData.OnErrorOccur onServiceStartError= null;
    private ErrorData.OnErrorOccur onBroadCastError = null;
    private ErrorData.OnErrorOccur onEnterRoomError = null;
    private ErrorData.OnErrorOccur onInRoomError = null;
    private OnReceivedChallenge onReceivedChallenge = null;
    /// <summary>
    /// Public and never cleared by EventShutDown; it is raised on the manager thread while the lock
    /// is held, after each removal or disconnection.
    /// </summary>
    public Action onPlayerLeave = null;

    //Constructor
    public LANSService()
    {

    }

    //Property
    public bool IsInGame { get; set; }
    /// <summary>
    /// Set when the room reaches two players and cleared when someone leaves or a challenge is
    /// refused; while it is set, the gate turns away every newcomer.
    /// </summary>
    public bool IsReadyGame { get; set; }
    /// <summary>
    /// These flags are read by their threads' loops; setting one false ends that loop at its next
    /// check, not at once.
    /// </summary>
    private bool IsRunning { get; set; }
    private bool IsBroadcast { get; set; }
    private bool IsOpenRoomGate { get; set; }
    private bool IsRoomMgrAvailable { get; set; }
    /// <summary>
    /// ThreadBroadcast announces this record through ToUDPString.
    /// </summary>
    public LANSHost ServiceLHost { get; set; }

    // Public Event
    public void EventStartUp(LANSHost localHost,ErrorData.OnErrorOccur serviceStartError, ErrorData.OnErrorOccur broadCastError
                                , ErrorData.OnErrorOccur enterRoomError, ErrorData.OnErrorOccur inRoomError
                                , OnReceivedChallenge receivedChallenge)
    {
        // A second call while running does nothing, and the callbacks passed to it are ignored.
        if (!IsRunning)
        {
            try
            {
                NetWorkUtil.Log("LANS-Service: StartUp !!");
                // IsRunning must be true and the other flags false before the EXE calls below,
                // because each EXE call starts its thread only when switching from off to on while
                // the service runs.
                IsRunning = true;
                IsInGame = false;
                IsReadyGame = false;
                IsBroadcast = false;
                IsOpenRoomGate = false;
                IsRoomMgrAvailable = false;
                m_aPlayers = new Dictionary<ulong, LANSPlayer>();
                onServiceStartError = serviceStartError;
                onBroadCastError = broadCastError;
                onEnterRoomError = enterRoomError;
                onInRoomError = inRoomError;
                onReceivedChallenge = receivedChallenge;

                // The record is rebuilt from localHost, then given InitScript.versionCode and this
                // machine's IP address from UnityEngine.Network.player.
                ServiceLHost = new LANSHost();
                ServiceLHost.CopyInstance(localHost);
                ServiceLHost.m_iVersion = InitScript.versionCode;
                ServiceLHost.m_sIpAddress = UnityEngine.Network.player.ipAddress;

                // Each call starts its own thread, so this method returns without waiting for the
                // listener or the first broadcast.
                EXERoomGate(true);
                EXEBroadCast(true);
                EXERoomMgr(true);
            }
            catch (Exception ex)
            {
                // Startup failures are reported through this callback instead of being thrown.
                if (onServiceStartError != null)
                    onServiceStartError(string.Format("LANS-Service-Start-ERROR: {0}", ex.Message));
            }
        }
    }

    public void EventShutDown()
    {
        if (IsRunning == true)
        {
            // With the field null, ThreadBroadcast skips its sends, since it checks the field
            // before each send; its loop ends once IsRunning is cleared below.
            if (m_pBroadcastClt != null)
            {
                m_pBroadcastClt.Close();
                m_pBroadcastClt = null;
            }

            try
            {
                lock (m_pTrdLockObj)
                {
                    // Only connections that NetWorkUtil.IsOnline reports open are closed; entries
                    // already marked offline are simply dropped by Clear.
                    if (m_aPlayers != null && m_aPlayers.Count > 0)
                    {
                        foreach (LANSPlayer player in m_aPlayers.Values)
                        {
                            if (NetWorkUtil.IsOnline(ref player.tcpClient))
                            {
                                player.tcpClient.GetStream().Close();
                                player.tcpClient.Close();
                            }
                        }
                        m_aPlayers.Clear();
                    }
                }
            }
            catch (Exception ) { }
            finally { m_aPlayers = null; }

            // m_aPlayers is already null when the listener stops, so the gate thread's blocked
            // AcceptTcpClient throws into a catch that sees null and stays silent; the manager
            // thread ends either at its loop check or through the same silent catch on its next
            // use of the dictionary.
            if (m_pPlayService != null)
            {
                m_pPlayService.Stop();
                m_pPlayService = null;
            }

            // The flags are cleared only after every connection and socket has been released.
            IsRunning = false;
            IsInGame = false;
            IsReadyGame = false;
            IsBroadcast = false;
            IsOpenRoomGate = false;
            IsRoomMgrAvailable = false;
            onServiceStartError = null;
            onBroadCastError = null;
            onEnterRoomError = null;
            onInRoomError = null;
            onReceivedChallenge = null;
            NetWorkUtil.Log("LANS-Service: Stop !!");
        }
    }

    /// <summary>
    /// Accepting only marks the game as started; refusing drops the guest and reopens the room to
    /// broadcasting.
    /// </summary>
    public void OnChallengeReply(bool isAccept)
    {
        if (isAccept == true) IsInGame = true;
        else
        {
            try
            {
                lock (m_pTrdLockObj)
                {
                    // Refusing acts only with two players present: the entry keyed 1 is closed,
                    // removed and announced as a LEAVE to the player who remains.
                    if (m_aPlayers.Count > 1)
                    {
                        IsReadyGame = false;
                        LANSPlayer oldGuy = m_aPlayers[1];
                        TcpClient tcpClient = m_aPlayers[oldGuy.id].tcpClient;
                        tcpClient.GetStream().Close();
                        tcpClient.Close();
                        m_aPlayers.Remove(1);
                        // Filling the room switched broadcasting off, so this starts a new
                        // broadcast thread.
                        EXEBroadCast(true);
                        EventUpdateRoomPlayersInfo(oldGuy, LocalMsgType.LEAVE);
                    }
                }
            }
            catch (Exception ) { }
        }

    }

    // Sending-Service Event
    private void EventSendClientData(LocalEvent info, NetworkStream stream)
    {
        // Writes a protobuf LocalEvent with a fixed 4-byte length prefix, the format
        // EventReceiveClientData reads.
        if (!IsRunning) return;
        if (stream == null) return;
        if (stream.CanWrite == true) Serializer.SerializeWithLengthPrefix(stream, info, PrefixStyle.Fixed32);
    }

    // Receiving-Service Event
    private LocalEvent EventReceiveClientData(NetworkStream stream)
    {
        if (!IsRunning) return null;
        if (stream == null) return null;
        // Deserializing blocks until a whole length-prefixed LocalEvent has been read from the
        // stream.
        if (stream.CanWrite == true) return Serializer.DeserializeWithLengthPrefix<LocalEvent>(stream, PrefixStyle.Fixed32);
        else return null;
    }

    // Request Event
    private bool EventDispatchRequest(LANSPlayer lp, LocalEvent request)
    {
        // Returns true for every message, so the manager keeps reading this player's stream.
        switch (request.msgType)
        {
            case LocalMsgType.HEARTBEAT:    // HeartBeat
                // A heartbeat answer clears the wait and zeroes the idle count, so the next
                // heartbeat goes out only after another 1000 idle cycles.
                lp.isWaitHeartBeat = false; // receive heart beat
                lp.timeCount = 0;           // reset up time out count
                break;
            case LocalMsgType.PLAYER_EVENT: // Players Event
                if (request.id == lp.id)    // events are relayed only for the connection's own player
                    EventUpdateRoomPlayersEvent(request);
                break;
            default:
                break;
        }

        return true;
    }

    // Update Event
    private void EventUpdateRoomPlayersInfo(LANSPlayer player, LocalMsgType status)
    {
        // The gate calls this before adding the new player, so every current entry except one with
        // the same id (a rejoin) is an existing member; both sides get each other's JOIN through
        // their response queues, which the manager thread sends.
        if (status == LocalMsgType.JOIN)//player joining
        {
            foreach (LANSPlayer others in m_aPlayers.Values)
            {
                if (others.id != player.id)// send the others info. to the new guy
                {
                    LocalEvent responseInfo = player.BuildEvent(status, null);                
                    others.EnqueueResponseEvent(responseInfo);
                    
                    responseInfo = others.BuildEvent(status, null);
                    player.EnqueueResponseEvent(responseInfo);
                }
            }
        }
        else if (status == LocalMsgType.LEAVE)// kick out 
        {
            // Callers run this after removing the player or marking him offline; when he stays in
            // the dictionary during a game, the id check keeps his own LEAVE from being queued to
            // him.
            foreach (LANSPlayer others in m_aPlayers.Values)
            {
                if (others.id != player.id)// Let him go..... TC       (o´ω`o)ﾉ
                {
                    LocalEvent responseInfo = player.BuildEvent(status, null);
                    others.EnqueueResponseEvent(responseInfo);
                }
            }
        }
    }

    // Update Event
    private void EventUpdateRoomPlayersEvent(LocalEvent request)
    {
        // The sender's event is rebuilt as a PLAYER_EVENT from its own entry and queued to every
        // other online player; for example, with ids 1 and 2 in the room, an event from 2 is
        // queued only to 1.
        foreach (ulong playersId in m_aPlayers.Keys)
        {
            if (m_aPlayers.ContainsKey(playersId) && m_aPlayers[playersId].IsOnline() && playersId != request.id)
            {
                LANSPlayer other = m_aPlayers[playersId];

                LocalEvent responseInfo = m_aPlayers[request.id].BuildEvent(LocalMsgType.PLAYER_EVENT, request.playerEvent);
                other.EnqueueResponseEvent(responseInfo);
            }
        }
    }

    // Foyer
    // Control the BroadCast Switcher
    public void EXEBroadCast(bool isOpen)
    {
        // Turning a running switch off only clears the flag, and the thread leaves its loop at its
        // next check; turning a stopped switch on starts a new thread, but only while the service
        // runs.
        if (IsBroadcast)    // if broad casting(on) ? switch the on/off
            IsBroadcast = isOpen;
        else
        {
            IsBroadcast = isOpen;
            if (IsBroadcast && IsRunning)
            {
                new Thread(ThreadBroadcast).Start();
            }
        }
    }

    // control the room switcher
    public void EXERoomGate(bool isOpen)
    {
        // Same switching rule as EXEBroadCast; the gate thread sees a cleared flag only after its
        // blocking accept returns.
        if (IsOpenRoomGate) // if OpenRoomGate is on ? switch the on/off
            IsOpenRoomGate = isOpen;
        else
        {
            IsOpenRoomGate = isOpen;
            if (IsOpenRoomGate && IsRunning)
            {
                new Thread(ThreadRoomGate).Start();
            }
        }
    }

    // control the room switcher
    public void EXERoomMgr(bool isOpen)
    {
        // Same switching rule; the manager thread checks the flag once per cycle.
        if (IsRoomMgrAvailable) // if RoomMgr is on ? switch the on/off
            IsRoomMgrAvailable = isOpen;
        else
        {
            IsRoomMgrAvailable = isOpen;
            if (IsRoomMgrAvailable && IsRunning)
            {
                new Thread(ThreadRoomMgr).Start();
            }
        }
    }

    // BroadCast
    private void ThreadBroadcast()
    {
        NetWorkUtil.Log("LANS-Service: Start Broadcasting Room !!");
        try
        {
            // EnableBroadcast is required to send to a broadcast address.
            m_pBroadcastClt = new UdpClient(new IPEndPoint(IPAddress.Any, 0)) { EnableBroadcast = true }; // Any IP(random one), port 0 (random port)
            // Without the variable, announcements go to the limited broadcast address
            // IPAddress.Broadcast.
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("MAZE_LAN_BROADCAST") ?? IPAddress.Broadcast.ToString()), c_iLOCAL_PORT); // MAZE_LAN_BROADCAST: where the room is announced

            while (IsBroadcast && IsRunning)
            {
                // The announcement is rebuilt on every pass, so later broadcasts carry changes to
                // ServiceLHost, such as the port set by the gate thread.
                byte[] sendBytes = Encoding.UTF8.GetBytes(ServiceLHost.ToUDPString());

                if (m_pBroadcastClt != null)
                    m_pBroadcastClt.Send(sendBytes, sendBytes.Length, endPoint);

                Thread.Sleep(c_iTimeTrdBroadcast);  // sleep 200 ms
            }
        }
        catch (Exception ex)
        {
            // Any exception ends this thread and is passed to the broadcast-error callback.
            if (onBroadCastError != null)
                onBroadCastError(string.Format("LANS-Service-BroadCast-ERROR: {0}", ex.Message));
        }
        finally
        {
            NetWorkUtil.Log("LANS-Service: Stop Broadcasting Room !!");
            if (m_pBroadcastClt != null)
            {
                m_pBroadcastClt.Close();
                m_pBroadcastClt = null;
            }
        }
    }

    // Room-Gate
    private void ThreadRoomGate()
    {
        NetWorkUtil.Log("LANS-Service: Open Room Gate !!");
        try
        {
            // Port 0 lets the system pick a free port, which is read back on the next lines.
            m_pPlayService = new TcpListener(new IPEndPoint(IPAddress.Any, 0));
            m_pPlayService.Start();             // Open Room Gate
            ServiceLHost.m_iPort = ((IPEndPoint)m_pPlayService.LocalEndpoint).Port;
            while (IsOpenRoomGate && IsRunning)
            {
                TcpClient newClient = m_pPlayService.AcceptTcpClient();    // Waiting for TCP Request
                // The first message must be a JOIN LocalEvent; until a whole message arrives the
                // read blocks, and no other connection is accepted meanwhile.
                LocalEvent originInfo = EventReceiveClientData(newClient.GetStream());   // read before the lock: the room manager goes on while it waits

                lock (m_pTrdLockObj)
                {
                    // Worked case: with one player present and no game pending, a JOIN from a new
                    // id is added, bringing the count to 2, which raises IsReadyGame, stops
                    // broadcasting and raises the challenge with the name taken from playerEvent;
                    // a JOIN from a third id while two are present fails the inner test and is
                    // closed.
                    if (m_aPlayers.Count <= c_iRoomMaxPeople && !IsInGame && !IsReadyGame)
                    {
                        if (originInfo != null && originInfo.msgType == LocalMsgType.JOIN)//standard LJC format
                        {
                            if (m_aPlayers.Count < c_iRoomMaxPeople // First Join Room                                 
                                || (m_aPlayers.Count == c_iRoomMaxPeople && m_aPlayers.ContainsKey(originInfo.id)))// rejoin
                            {
                                LANSPlayer player = new LANSPlayer(originInfo.id);

                                EventUpdateRoomPlayersInfo(player, LocalMsgType.JOIN);

                                player.tcpClient = newClient;

                                // A rejoining id replaces its old entry, so the new connection
                                // takes over.
                                if (m_aPlayers.ContainsKey(originInfo.id))
                                {
                                    m_aPlayers[player.id] = player;
                                    NetWorkUtil.Log(string.Format("LANS-Service-Update-Client:{0}", player.id));
                                }
                                else
                                {
                                    m_aPlayers.Add(player.id, player);
                                    NetWorkUtil.Log(string.Format("LANS-Service-Add-NewClient:{0}", player.id));
                                }


                                if (m_aPlayers.Count == c_iRoomMaxPeople)
                                {
                                    // Without a name in playerEvent, the challenge shows "???".
                                    String name = "???";
                                    if (originInfo.playerEvent != null)
                                        name = Encoding.UTF8.GetString(originInfo.playerEvent);

                                    IsReadyGame = true;
                                    EXEBroadCast(false);
                                    if (onReceivedChallenge != null) onReceivedChallenge(name);
                                }

                                // continue skips the closing lines below, which every rejected
                                // connection reaches.
                                continue;
                            }
                        }
                    }

                    newClient.GetStream().Close();  //  could not see us... 
                    newClient.Close(); // bye bye~ yeah~
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, including a failed first read, ends the gate thread and stops its
            // listener.
            if (onEnterRoomError != null && m_aPlayers != null) // no error once EventShutDown has closed the room
                onEnterRoomError(string.Format("LANS-Service-RoomGate-ERROR: {0}", ex.Message));
        }
        finally
        {
            NetWorkUtil.Log("LANS-Service: Close Room Gate !!");
            if (m_pPlayService != null)
            {
                m_pPlayService.Stop();
                m_pPlayService = null;
            }
        }
    }

    // Room-Manager
    private void ThreadRoomMgr()
    {
        NetWorkUtil.Log("LANS-Service: RoomMgr Is Available!!");
        try
        {
            // Each cycle holds the lock for one receive pass and one send pass, then sleeps
            // outside it so the gate and the public calls can take the lock.
            while (IsRoomMgrAvailable && IsRunning)
            {                     
                // RECEIVE
                lock (m_pTrdLockObj)
                {                
                    bool allIsDone = false;
                    // Enumerating a Dictionary after it has been changed throws, so each removal
                    // leaves the foreach and restarts the pass; the loop ends when a full pass
                    // removes no one.
                    while (m_aPlayers.Count > 0 && !allIsDone)
                    {
                        allIsDone = true;
                        foreach (LANSPlayer player in m_aPlayers.Values)
                        {                            
                            bool removeThisPlayer = false;

                            if (NetWorkUtil.IsOnline(ref player.tcpClient))//USE TCP login new guy
                            {
                                NetworkStream stream = player.tcpClient.GetStream();
                                if (stream.DataAvailable)// receive
                                {                    
                                    // Reads every message waiting on this stream before moving on
                                    // to the next player.
                                    while (stream.DataAvailable)
                                    {
                                        LocalEvent request = EventReceiveClientData(stream);
                                        if (request != null)
                                        {
                                            if (!EventDispatchRequest(player, request))
                                            {
                                                allIsDone = false; // out of enume
                                                break;
                                            }
                                        }
                                    }

                                    if (!allIsDone) break;
                                }
                                else
                                {
                                    if (player.IsOnline())           // if player is connected
                                    {
                                        // timeCount counts idle cycles; only a heartbeat answer
                                        // resets it, and other messages leave it as it is.
                                        player.timeCount++;
                                        if (player.timeCount >= c_iTimeOutConnected)
                                            removeThisPlayer = true;
                                    }
                                }
                            }
                            else
                            {  removeThisPlayer = player.IsOnline();}  // a player let go in game (DisAbleOnline) is let go once

                            // A closed connection is handled once: outside a game the entry is
                            // removed and the room reopened; inside a game it is kept and marked
                            // offline, so later passes, seeing IsOnline false, do not remove it
                            // again.
                            if (removeThisPlayer) //Leave                            
                            {
                                TcpClient tcpClient = m_aPlayers[player.id].tcpClient;
                                tcpClient.GetStream().Close();
                                tcpClient.Close();

                                if (!IsInGame) // if in game ? just give up
                                {
                                    m_aPlayers.Remove(player.id);
                                    IsReadyGame = false;
                                    EXEBroadCast(true);
                                }
                                else
                                {
                                    m_aPlayers[player.id].DisAbleOnline();
                                }                                

                                                                
                                // The other players hear the LEAVE in both cases, and the foreach
                                // is then left because the dictionary may have changed.
                                EventUpdateRoomPlayersInfo(player, LocalMsgType.LEAVE);
                                allIsDone = false;
                                if (onPlayerLeave != null)
                                    onPlayerLeave();
                                NetWorkUtil.Log("LANS-Service: Leave One Client");
                                break;
                            }
                        }
                    }

                    // SEND
                    foreach (LANSPlayer player in m_aPlayers.Values)
                    {
                        // After 1000 idle cycles one heartbeat is sent, and isWaitHeartBeat blocks
                        // more until the reply; a player who never replies is removed at
                        // c_iTimeOutConnected.
                        if (!player.isWaitHeartBeat && player.timeCount >= 1000)   // 1 seconds
                        {
                            player.isWaitHeartBeat = true;
                            // HeartBeat
                            EventSendClientData(player.BuildEvent(LocalMsgType.HEARTBEAT, null), player.tcpClient.GetStream());
                        }
                        // Sends every response queued by the gate, by dispatch or by relay to this
                        // player's stream, in queue order.
                        while (player.CountResponseEvent() > 0)
                        {
                            EventSendClientData(player.DequeueResponseEvent(), player.tcpClient.GetStream());
                        }
                    }
                }
                Thread.Sleep(c_iTimeTrdTCPCycle);            // sleep 1ms
            }
        }
        catch (Exception ex)
        {
            if (onInRoomError != null && m_aPlayers != null) // no error once EventShutDown has closed the room
                onInRoomError(string.Format("LANS-Service-RoomMgr-ERROR :{0}", ex.Message));
        }
        finally
        {
            NetWorkUtil.Log("LANS-Service: RoomMgr Is UnAvailable!!");
        }
    }
}

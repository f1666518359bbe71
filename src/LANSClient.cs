/*
 * Runs the joining side of a LAN match on background threads. EventStartUp starts a search thread
 * that listens for UDP host broadcasts, keeps the hosts it hears in m_aHosts and drops those that
 * go quiet. EventJoinHost starts a TCP thread that connects to the chosen host and sends a JOIN
 * event. That thread then reads length-prefixed protobuf LocalEvent messages into per-player
 * response queues and sends the local player's queued requests. The flags IsRunning, IsSearching
 * and IsInRoom are shared between threads without locks, and they are the only signals that end
 * the loops. The local player is added to m_aPlayers first, and the code treats index 0 as that
 * player.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ProtoBuf;
using com.vector.NetworkData;

public class LANSClient 
{
	/// <summary>
	/// Sleep per search pass. Together with the 12-count limit in ThreadSearch, a host that stops
	/// broadcasting is dropped after about 13 passes, roughly 1.3 seconds.
	/// </summary>
	private const int c_iTimeTrdSearch = 100;			//搜索线程时间周期
	private const int c_iTimeTrdTCPCycle = 1;			//Tcp通信线程时间周期
	/// <summary>
	/// Counted in idle TCP loop passes, not milliseconds. After 5000 passes in a row with no
	/// incoming data, each sleeping at least c_iTimeTrdTCPCycle ms, the room thread throws a
	/// timeout.
	/// </summary>
	private const int c_iTimeOutConnected = 5000;		//连接超时时间


	private int m_iConnectedTime;							//连接超时计时器
	/// <summary>
	/// Created, polled and closed only by the search thread.
	/// </summary>
	private UdpClient m_pSearchClt;
	/// <summary>
	/// Replaced by each new room thread and closed by EventLeaveHost; the room thread stops once
	/// this no longer holds its own client.
	/// </summary>
	private TcpClient m_pPlayClt;
	/// <summary>
	/// Kept so that EventLeaveHost can wait for the room thread to end.
	/// </summary>
	private Thread m_pTcpTrd;								//房间接收线程
	/// <summary>
	/// Compared with each broadcast's sender address so that this device's own room is not listed.
	/// </summary>
	private string m_sLocalIp;

	private ErrorData.OnErrorOccur onSearchError;
	private ErrorData.OnErrorOccur onInRoomError;
	public System.Action onNetworkError;
	/// <summary>
	/// Carries the socket and endpoint into OnSearchReceived, which gets them back through
	/// IAsyncResult.AsyncState.
	/// </summary>
	public class UdpState{
		public UdpClient m_pUdpClt;
		public IPEndPoint m_pIpEP;
		public UdpState(UdpClient udpClient, IPEndPoint ipEP)
		{
			m_pUdpClt = udpClient;
			m_pIpEP = ipEP;
		}
	}

	public ArrayList m_aHosts = ArrayList.Synchronized(new ArrayList());		//找到的所有主机信息
	/// <summary>
	/// Index 0 is the local player added by EventJoinHost; the other entries come from JOIN events.
	/// </summary>
	public ArrayList m_aPlayers = ArrayList.Synchronized(new ArrayList());		//找到的所有玩家,客户端0为
	private bool IsRunning{get; set;}
	private bool IsSearching{get; set;}
	private bool IsSearchReceived{get; set;}
	private bool IsInRoom{ get; set;}
	public LANSHost RoomLHost{get; set;}

	public LANSClient()
	{
	}

	/// <summary>
	/// Does nothing while already running. The error callbacks are stored before the search thread
	/// starts, because that thread may report through onSearchError at once.
	/// </summary>
	public void EventStartUp(ErrorData.OnErrorOccur searchError, ErrorData.OnErrorOccur inRoomError)
	{
		if(!IsRunning)
		{
			NetWorkUtil.Log("LANS-Client: StartUp !!");
			IsRunning = true;
			IsSearching = false;
			IsSearchReceived = false;
			IsInRoom = false;
			this.onSearchError = searchError;
			this.onInRoomError = inRoomError;
			m_iConnectedTime = 0;
			m_sLocalIp = Network.player.ipAddress;
			EXESearch(true);
		}
	}

	/// <summary>
	/// Leaving the room waits for the TCP thread. The search thread is only signalled; it closes
	/// its own socket and clears m_aHosts when its loop next sees the flags.
	/// </summary>
	public void EventShutDown()
	{
		if(IsRunning)
		{
			EXESearch(false);
			EventLeaveHost();
			IsRunning = false;
			IsSearching = false;
			IsSearchReceived = false;
			IsInRoom = false;
			this.onSearchError = null;
			this.onInRoomError = null;
			m_iConnectedTime = 0;
			NetWorkUtil.Log("LANS-Client: Stop !!");
		}
	}

	/// <summary>
	/// Leaves any current room first, so a second join replaces the first. Returns false only when
	/// the client is not running. The local player's id is the last dot-separated part of this
	/// device's IP address, parsed as a number.
	/// </summary>
	public bool EventJoinHost(LANSHost lh)
	{
		EventLeaveHost();
		if(IsRunning && !IsInRoom)
		{
			NetWorkUtil.Log("LANS-Client: Join Room !!");
			this.RoomLHost = lh;
			string[] ips = Network.player.ipAddress.Split(new char[]{'.'});
			m_aPlayers.Add(new LANSPlayer(ulong.Parse(ips[ips.Length-1])));	
			// The room thread connects through RoomLHost and reads m_aPlayers[0], so both must be
			// set before this call.
			EXETCPRoomReceived(true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clearing IsInRoom first ends the TCP loop and silences its error callback. Closing the
	/// socket unblocks a pending read. The player list is cleared only after the join.
	/// </summary>
	public void EventLeaveHost()
	{
		if(IsRunning && IsInRoom)
		{
			EXETCPRoomReceived(false);
			this.RoomLHost = null;
			if(m_pPlayClt != null)
			{
				if(NetWorkUtil.IsOnline(ref m_pPlayClt)){
					m_pPlayClt.GetStream().Close();
				}
				m_pPlayClt.Close();
				m_pPlayClt = null;
			}
			// Skips the join when called on the TCP thread itself, which would otherwise wait on
			// itself forever.
			if(m_pTcpTrd != null && m_pTcpTrd != Thread.CurrentThread)
			{
				m_pTcpTrd.Join();	// the room's receive thread ends before another room is joined
			}
			if(m_aPlayers != null){
				m_aPlayers.Clear();
			}
			NetWorkUtil.Log("LANS-Client: Leave Room !!");
		}
	}

	/// <summary>
	/// Writes one event in the fixed 4-byte length-prefix framing that EventReceiveTCPServiceData
	/// reads back. Does nothing when the client is stopped or not connected.
	/// </summary>
	private void EventSendTCPServiceData(LocalEvent info)
	{
		if(!IsRunning){
			return;
		}
		if(m_pPlayClt == null){
			return;
		}
		if(m_pPlayClt.GetStream().CanWrite)
		{	

			Serializer.SerializeWithLengthPrefix(m_pPlayClt.GetStream(), info, PrefixStyle.Fixed32);
		}
	}

	/// <summary>
	/// Blocks until one whole framed message is read. Returns null when the client is stopped, not
	/// connected, or the stream cannot be read.
	/// </summary>
	private LocalEvent EventReceiveTCPServiceData()
	{
		if(!IsRunning){
			return null;
		}
		if(m_pPlayClt == null){
			return null;
		}
		if(m_pPlayClt.GetStream().CanRead)
		{
			return Serializer.DeserializeWithLengthPrefix<LocalEvent>(m_pPlayClt.GetStream(), PrefixStyle.Fixed32);

		}
		return null;
	}

	/// <summary>
	/// The TCP thread sends queued requests on its next pass. The event is dropped when there is no
	/// local player yet.
	/// </summary>
	public void EventAddRequest(LocalEvent request)
	{
		if(m_aPlayers.Count >= 1)
		{
			((LANSPlayer)m_aPlayers[0]).EnqueueRequestEvent(request);
		}
	}

	/// <summary>
	/// JOIN replaces the player with the same id or appends a new one. LEAVE removes the matching
	/// player. HEARTBEAT is answered by queuing a heartbeat from the local player and goes no
	/// further. Every other event, and JOIN as well, then lands in the matching player's response
	/// queue; after a LEAVE that player is gone, so nothing is queued.
	/// </summary>
	private void EventDispatchResponse(LocalEvent response)
	{
		bool isNew = true;
		switch(response.msgType)
		{
		case LocalMsgType.JOIN:
			{
				isNew = true;
				LANSPlayer lPlayer = new LANSPlayer(response.id);
				for(int i=0; i<m_aPlayers.Count; ++i)
				{
					LANSPlayer oldPlayer = ((LANSPlayer)m_aPlayers[i]);
					if(oldPlayer.id == lPlayer.id)
					{
						// The fresh LANSPlayer starts with empty queues, so anything queued on the
						// old one is dropped.
						m_aPlayers[i] = lPlayer;
						isNew = false;
						break;
					}
				}
				if(isNew)
				{
					m_aPlayers.Add(lPlayer);
				}
			}
			break;
		case LocalMsgType.LEAVE:
			{
				for(int i=0; i<m_aPlayers.Count; ++i)
				{
					LANSPlayer oldPlayer = ((LANSPlayer)m_aPlayers[i]);
					if(oldPlayer.id == response.id)
					{
						m_aPlayers.Remove(oldPlayer);
						break;
					}
				}
			}
			break;
		case LocalMsgType.HEARTBEAT:
			{
				EventAddRequest(((LANSPlayer)m_aPlayers[0]).BuildEvent(LocalMsgType.HEARTBEAT));
				return;
			}
		default:
			break;
		}

		for(int i=0; i<m_aPlayers.Count; ++i)
		{
			LANSPlayer dispatchPlayer = ((LANSPlayer)m_aPlayers[i]);
			if(dispatchPlayer.id == response.id)
			{
				dispatchPlayer.EnqueueResponseEvent(response);
				break;
			}
		}

	}

	#region 搜索主机事件
	/// <summary>
	/// Starts a thread only when the flag changes from false to true; calling it twice with true
	/// starts one thread. Passing false only clears the flag, and the running thread ends on its
	/// next pass.
	/// </summary>
	public void EXESearch(bool isOpen)
	{
		if(IsSearching)
		{
			IsSearching = isOpen;
		}
		else
		{
			IsSearching = isOpen;
			if(IsSearching && IsRunning)
			{
				Thread searchThread = new Thread(new ThreadStart(ThreadSearch));
				searchThread.Start();
			}
		}
	}

	private void ThreadSearch()
	{
		NetWorkUtil.Log("LANS-Client: Start Search Host !!");
		try
		{
			// Starting at true lets the first pass post a receive. OnSearchReceived sets it again
			// when done, so only one BeginReceive is pending at a time.
			IsSearchReceived = true;
			// Binds LANSService.c_iLOCAL_PORT on every interface. A bind failure goes to the catch
			// below and is reported through onSearchError.
			m_pSearchClt = new UdpClient(new IPEndPoint(IPAddress.Any, LANSService.c_iLOCAL_PORT));
			AsyncCallback callBack = new AsyncCallback(OnSearchReceived);
			UdpState udpState = new LANSClient.UdpState(m_pSearchClt, new IPEndPoint(IPAddress.Any, 0));
			while(IsSearching && IsRunning)
			{
				if(IsSearchReceived)
				{
					IsSearchReceived = false;
					m_pSearchClt.BeginReceive(callBack, udpState);
				}
				Thread.Sleep(c_iTimeTrdSearch);
				// Walks backward so that Remove does not shift entries not yet visited. A host's
				// count is reset to 0 whenever it is heard; it reaches 12 after 12 silent passes
				// and is removed on the 13th.
				for(int i=m_aHosts.Count-1; i>=0; --i)
				{
					LANSHost lHost = (LANSHost)(m_aHosts[i]);
					if(lHost.m_iTimeCount >= 12)
					{
						m_aHosts.Remove(lHost);
						NetWorkUtil.Log("LANS-Client: Delete TimeOut Host !!");
					}
					else
					{
						lHost.m_iTimeCount++;
					}
				}
			}
		}
		catch(System.Exception error)
		{
			if(onSearchError != null)
			{
				onSearchError(string.Format("LANS-Client-Search-ERROR: {0}",error.Message));
			}
		}
		finally
		{
			NetWorkUtil.Log("LANS-Client: Stop Search Host !!");
			if(m_pSearchClt != null)
			{
				m_pSearchClt.Close();
				m_pSearchClt = null;
			}
			if(m_aHosts != null)
			{
				// Emptied so that the next search starts with no stale hosts.
				m_aHosts.Clear();
			}
		}
	}
	#endregion

	#region 加入房间事件
	/// <summary>
	/// Same on/off pattern as EXESearch. The new thread is recorded in m_pTcpTrd so that
	/// EventLeaveHost can join it.
	/// </summary>
	public void EXETCPRoomReceived(bool isOpen)
	{
		if(IsInRoom)
		{
			IsInRoom = isOpen;
		}
		else
		{
			IsInRoom = isOpen;
			if(IsInRoom && IsRunning)
			{
				Thread tcpReceived = new Thread(new ThreadStart(ThreadTCPRoomReceived));
				tcpReceived.Start();
				m_pTcpTrd = tcpReceived;
			}
		}
	}
	private void ThreadTCPRoomReceived()
	{
		NetWorkUtil.Log("LANS-Client: Start Receive TCP Data !!");
		TcpClient mine = m_pPlayClt = new TcpClient();	// this thread's connection, until EventJoinHost/EventLeaveHost replace it
		try
		{
			m_pPlayClt.Connect(RoomLHost.GetEndPoint());
			// The first message announces the local player, with the user's name encoded in the
			// platform's default encoding as the body.
			EventSendTCPServiceData(((LANSPlayer)m_aPlayers[0]).BuildEvent(LocalMsgType.JOIN, System.Text.Encoding.Default.GetBytes(GameUser.Instance().name)));

			while(IsInRoom && IsRunning && m_pPlayClt == mine)
			{
				if(NetWorkUtil.IsOnline(ref m_pPlayClt))
				{
					NetworkStream stream = m_pPlayClt.GetStream();
					if(stream.DataAvailable)
					{
						// Drains every buffered message before sending anything; each read blocks
						// until a full frame arrives.
						while(stream.DataAvailable){
							LocalEvent response = EventReceiveTCPServiceData();
							if(response != null)
							{
								EventDispatchResponse(response);
							}
						}
						m_iConnectedTime = 0;
					}
					else
					{
						m_iConnectedTime ++;
					}

					if(m_iConnectedTime >= c_iTimeOutConnected)
					{
						throw new System.Exception("time out Lost connected");
					}
					// All socket writes happen on this thread, after the incoming data for the
					// pass has been handled.
					LANSPlayer sPlayer = ((LANSPlayer)m_aPlayers[0]);

					while(sPlayer.CountRequestEvent() > 0){
						EventSendTCPServiceData(sPlayer.DequeueRequestEvent());
					}
				}
				else
				{
					throw new System.Exception("online Lost connected");
				}

				Thread.Sleep(c_iTimeTrdTCPCycle);
			}
		}
		catch(System.Exception error)
		{
			if(onInRoomError != null && IsInRoom && m_pPlayClt == mine)	// a room left on purpose is no error
			{
				onInRoomError(string.Format("LANS-Client-ReceiveTCPData-ERROR: {0}",error.Message));
			}
		}	
		finally
		{
			NetWorkUtil.Log("LANS-Client: Stop Receive TCP Data !!");
			// Runs on every exit of the loop, including a deliberate leave.
			if(onNetworkError != null)
			{
				onNetworkError();
			}
		}
	}

	#endregion

	#region 接收搜索回调
	/// <summary>
	/// Runs on a thread-pool thread. Keeps hosts whose version equals InitScript.versionCode and
	/// whose address is not this device's. A host already listed under the same address is updated
	/// in place with its count reset to 0; otherwise a copy is added. Any exception, such as a
	/// malformed number in the message, goes to onSearchError.
	/// </summary>
	private void OnSearchReceived(System.IAsyncResult ar)
	{
		try
		{
			if(IsSearching && IsRunning)
			{
				UdpClient udpClient = ((UdpState)ar.AsyncState).m_pUdpClt;
				IPEndPoint ipEndPoint = ((UdpState)ar.AsyncState).m_pIpEP;

				string receiveString = System.Text.Encoding.UTF8.GetString(udpClient.EndReceive(ar, ref ipEndPoint));
				LANSHost newHost = LANSHost.ParseUDPData(receiveString, ipEndPoint.Address.ToString());

				if(newHost != null && newHost.m_iVersion == InitScript.versionCode  && m_sLocalIp != newHost.m_sIpAddress)
				{
					bool isNew = true;
					for(int i=0; i<m_aHosts.Count; ++i)
					{
						LANSHost oldHost = (LANSHost)(m_aHosts[i]);
						if(oldHost.m_sIpAddress == newHost.m_sIpAddress)
						{
							isNew = false;
							oldHost.CopyInstance(newHost);
							oldHost.m_iTimeCount = 0;
							break;
						}
					}
					if(isNew)
					{
						NetWorkUtil.Log(string.Format("LANS-Client-Search: {0}", newHost.ToString()));
						LANSHost newLHost = new LANSHost();
						newLHost.CopyInstance(newHost);
						newLHost.m_iTimeCount = 0;
						m_aHosts.Add(newLHost);
					}
				}
			}
		}
		catch(System.Exception error)
		{
			if(onSearchError != null)
			{
				onSearchError(string.Format("SearchReceiveCallback ERROR:{0}", error.Message));
			}
		}
		// Set even after an error, so the search thread posts the next receive.
		IsSearchReceived = true;
	}
	#endregion
}

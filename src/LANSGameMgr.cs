/*
 * Drives a local-network match from the game side, using one LANSService that hosts a room and one
 * LANSClient, polled every frame by NodeUpdate. EventReStartMgr builds both, starts the service
 * and joins the client to its own room, so this device hosts. It stops hosting when
 * EventSubmitChallengeToPlayer joins another host and shuts the service down. Error callbacks from
 * the service and client only set flags and stop those objects. NodeUpdate reads the flags, counts
 * c_iTimeRestart updates and then restarts. Once the client lists two players, their ids go to the
 * NetWorkManager, and its MATCH response moves the UI to the next scene.
 */
using UnityEngine;
using com.vector.NetworkData;
using System;

public class LANSGameMgr {
	/// <summary>
	/// Counted in NodeUpdate calls, not seconds: while the game is unsupported, the restart happens
	/// on the 301st update.
	/// </summary>
	private const int c_iTimeRestart = 300;

	private int m_iTimeForRestart;
	private string m_sChallengeName;

	private NetWorkManager m_pNWMgr;
	private UIManager m_pUIMgr;
	
	public LANSService m_pLocalService;
	public LANSClient m_pLocalClient;

	/// <summary>
	/// IsSupportGame false means the service and client are stopped and NodeUpdate is counting
	/// toward a restart. IsConnected marks a room handshake under way. IsInGame is set once the two
	/// player ids have been handed to the NetWorkManager.
	/// </summary>
	private bool IsRunning{ get; set;}			
	private bool IsSupportGame{ get; set;}		
	private bool IsHostTheGame{ get; set; }		
	private bool IsConnected{ get; set; }
	private bool IsInGame{ get; set;}			
	public bool IsRoomError{ get; set;}			
	public bool IsRoomGateError{ get; set;}		
	private bool IsSearchError{ get; set; }
	private bool IsNeedShowCDialog{get; set;}

	public LANSGameMgr()
	{
	}

	/*#公共方法#*/
	public bool CheckBusy()
	{
		// Stays true from the start of a connection until EventReStartMgr clears both flags.
		return this.IsInGame || this.IsConnected;
	}
    /// <summary>
    /// Each call adds one subscription to onResponse, so it must be paired with NodeOnDestroy.
    /// </summary>
    public void NodeSceneChanged(NetWorkManager nwMgr)
	{
		this.m_pNWMgr = nwMgr;
		this.m_pNWMgr.onResponse += this.OnResponse;
		this.m_pUIMgr = UnityEngine.Object.FindObjectOfType<UIManager>();
	}

	/// <summary>
	/// While IsInGame is set, the service and client are left running.
	/// </summary>
	public void NodeOnDestroy()
	{
		this.m_pNWMgr.onResponse -= this.OnResponse;
		this.m_pNWMgr = null;
		this.m_pUIMgr = null;
		if(!this.IsInGame)
		{
			this.EventShutDownLocalGame();
		}
	}

	public void NodeUpdate()
	{
		if(!this.IsRunning)
		{
			return;
		}

		//游戏环境不ok。直接计时，超过重启周期后进行重启，要是重启成功，IsSupportGame会为true
		if(!this.IsSupportGame)
		{
			this.m_iTimeForRestart ++;
			if(this.m_iTimeForRestart > c_iTimeRestart)
			{
				this.EventReStartMgr();
			}
			return;
		}

		//当时本地主机，并且还没有开始连接的时候
		if(this.IsHostTheGame && !this.IsConnected)
		{
            //是自己创建了Room，对方也想连接我的room，我就会收到对方的通知，接受后即可开始连接
			if(this.m_pLocalService.IsReadyGame && IsNeedShowCDialog)
			{
				// Cleared before the dialog opens, so each challenge shows it once.
				IsNeedShowCDialog = false;
				this.PopChallengeDialog();
				return;
			}

            //是服务器成功建立了，返回标记，开始等待客户端连接
			if(this.m_pLocalService.IsInGame && !this.IsConnected)
			{
				// Runs once, because the enclosing condition needs IsConnected to be false.
				this.IsConnected = true;
				if(this.m_pUIMgr != null)
				{
					WaitingPanel.ShowWaiting(this.m_pUIMgr.gameObject);
				}
			}

		}
		//当已经开始连接的时候
		if(this.IsConnected)
		{
            //比赛过程中发现自己以外没有玩家
			if(this.IsRoomGateError || this.IsRoomError)
			{
				// Returns without restarting. PopLocalNetworkError clears IsSupportGame, so later
				// updates count toward a restart.
				this.PopLocalNetworkError();
				return;
			}

			//找到客户端里的两个玩家
			if(this.m_pLocalClient.m_aPlayers.Count >= 2 && !this.IsInGame)
			{
				//告诉服务器自己与BMatch2Player是通讯的，这个通信结束后，游戏真正的开始了
				this.IsInGame = true;
				// Player 0 is this device and player 1 the first other player to join. The
				// environment index is taken from RoomLHost, the host the client joined. IsInGame
				// was set just above, so this call happens once.
				this.m_pNWMgr.LocalConnectFinished(this.IsHostTheGame, ((LANSPlayer)(this.m_pLocalClient.m_aPlayers[0])).id, ((LANSPlayer)(this.m_pLocalClient.m_aPlayers[1])).id, m_pLocalClient.RoomLHost.m_iEnvIndex);
			}
		}
	}

	public void EventEnterBroadcastPage()
	{
		this.EventReStartMgr();
	}

	//关闭本地对战，会关闭service和client
	public void EventShutDownLocalGame()
	{
		NetWorkUtil.Log("EventShutDownLocalGame");
		NetWorkManager.IsGameLocal = false;
		// With IsRunning false, NodeUpdate returns at once and no automatic restart happens until
		// EventReStartMgr runs.
		this.IsRunning = false;
		if(m_pLocalClient != null)
		{
			m_pLocalClient.EventShutDown();
			m_pLocalClient = null;
		}
		if(m_pLocalService != null)
		{
			m_pLocalService.EventShutDown();
			m_pLocalService = null;
		}
	}

	/// <summary>
	/// The service starts before the client because the client joins m_pLocalService.ServiceLHost.
	/// Every flag is reset, and this device starts as host, not connected.
	/// </summary>
	private void EventReStartMgr()
	{

		NetWorkUtil.Log("EventReStartMgr");
		this.EventShutDownLocalGame();
		this.IsRunning = true;
		IsSupportGame = true;
		IsHostTheGame = true;
		this.IsConnected = false;
		this.IsInGame = false;
		this.IsRoomError = false;
		this.IsRoomGateError = false;
		this.IsSearchError = false;
		this.IsNeedShowCDialog = false;
		this.m_iTimeForRestart = 0;
		this.m_pLocalClient = new LANSClient();
		// A lost client connection and a player leaving the service both go to
		// OnPlayerLostConnect.
		this.m_pLocalClient.onNetworkError += OnPlayerLostConnect;
		this.m_pLocalService = new LANSService();
		this.m_pLocalService.onPlayerLeave += OnPlayerLostConnect;
		this.m_pLocalService.EventStartUp(new LANSHost(GameUser.Instance().name, GameUser.Instance().imgUrl, GameUser.Instance().winCount, GameUser.Instance().lostCount, UI3DEnv.curIndex), 
			new ErrorData.OnErrorOccur(this.OnServiceStartCatchError),
			new ErrorData.OnErrorOccur(this.OnServiceBroadCastError),
			new ErrorData.OnErrorOccur(this.OnServiceEnterRoomError),
			new ErrorData.OnErrorOccur(this.OnServiceInRoomError),
			new LANSService.OnReceivedChallenge(OnReceivedChallenge));

		this.m_pLocalClient.EventStartUp(new ErrorData.OnErrorOccur(this.OnClientSearchCatchError), new ErrorData.OnErrorOccur(this.OnClientInRoomCatchError));
		this.m_pLocalClient.EventJoinHost(m_pLocalService.ServiceLHost);
	}

	/// <summary>
	/// An index beyond the list is ignored. A successful join makes this device a guest: searching
	/// stops and its own service is shut down.
	/// </summary>
	public void EventSubmitChallengeToPlayer(int index)
	{
		if(m_pLocalClient.m_aHosts.Count <= 0 || index >= m_pLocalClient.m_aHosts.Count)
		{
			return;
		}
		if(m_pLocalClient.EventJoinHost((LANSHost)m_pLocalClient.m_aHosts[index]))
		{
			IsConnected = true;
			m_pLocalClient.EXESearch(false);
			IsHostTheGame = false;
			if(m_pLocalService != null)
			{
				m_pLocalService.EventShutDown();
				m_pLocalService = null;
			}
		}
	}

	/// <summary>
	/// Fills one list row from the host at index. Odd rows get a clear background and even rows
	/// white. A cached head image is shown; otherwise a download is queued with no callback, and
	/// the row shows the image only when it is filled again after the download.
	/// </summary>
	public void EventPassValue(ref WifiItem item, int index)
	{
		if(m_pLocalClient == null)
		{
			return;
		}
		if(index % 2 == 1)
		{
			item.bkg.color = Color.clear;
		}
		else
		{
			item.bkg.color = Color.white;
		}
		item.name.text = ((LANSHost)m_pLocalClient.m_aHosts[index]).m_sName;
		item.wins.text = ((LANSHost)m_pLocalClient.m_aHosts[index]).m_iWinCount.ToString();
		item.loses.text = ((LANSHost)m_pLocalClient.m_aHosts[index]).m_iLostCount.ToString();

		string url = ((LANSHost)m_pLocalClient.m_aHosts[index]).m_sHeadUrl;
		if(url != null && url != string.Empty)
		{
			if(ImageLoader.GetImage(url) == null)
			{
				ImageLoader.AddDownLoadImage(url, null);
			}
			else
			{
				item.headImg.texture = ImageLoader.GetImage(url);
			}
		}
	}


	/*#回调函数#*/

	//接收到邀请
	public void OnReceivedChallenge(string name)
	{
		// Only records the name; NodeUpdate opens the dialog on its next pass.
		this.m_sChallengeName = name;
		this.IsNeedShowCDialog = true;
	}

	//取消邀请
	public void OnCancelChallenge()
	{
		// Cancelling rebuilds service and client from scratch.
		this.EventReStartMgr();
	}

	//接受or拒绝 对方的邀请
	public void OnChallengeReply(bool isAccept)
	{
		// Accepting only shows the waiting panel. Refusing restarts the manager and then shows the
		// refusal dialog.
		if (isAccept) {
			if(this.m_pUIMgr != null)
			{
				WaitingPanel.ShowWaiting(this.m_pUIMgr.gameObject);
			}	
		}else{
			this.EventReStartMgr();
			this.PopRefuseDialog();
		}
	}

	/// <summary>
	/// Acts only during a connected match. A successful MATCH starts the UI manager's
	/// EventWifiNextScene coroutine by name, and a failed MATCH shows the error dialog. Other
	/// response types are ignored.
	/// </summary>
	public void OnResponse(NetWorkManager.ResponseType type, bool isSuccessful) {
		if(this.IsInGame && this.IsConnected)
		{
			if(this.m_pUIMgr == null)
			{
				return;
			}
			if (isSuccessful && type == NetWorkManager.ResponseType.MATCH) {
				this.m_pUIMgr.StartCoroutine("EventWifiNextScene");
				
			} else if (!isSuccessful && type == NetWorkManager.ResponseType.MATCH) {
				this.PopLocalNetworkError();
			}
		}
	}

	/// <summary>
	/// A search failure shuts everything down only when no connection or game is under way. Because
	/// IsSupportGame is then false, NodeUpdate counts toward a restart.
	/// </summary>
	public void OnClientSearchCatchError(string descript)
	{
		NetWorkUtil.Log(descript);
		IsSearchError = true;
		if(!IsConnected && !IsInGame)
		{
			this.EventShutDownLocalGame();
			IsSupportGame = false;
		}
	}

	/// <summary>
	/// An in-room failure is ignored once the game has started.
	/// </summary>
	public void OnClientInRoomCatchError(string descript)
	{
		NetWorkUtil.Log(descript);
		if(!IsInGame)
		{
			this.EventShutDownLocalGame();
			IsSupportGame = false;
		}
	}

	/// <summary>
	/// Unlike EventShutDownLocalGame, this leaves IsRunning true, so NodeUpdate keeps counting and
	/// restarts after c_iTimeRestart updates.
	/// </summary>
	public void OnServiceStartCatchError(string descript)
	{
		NetWorkUtil.Log(descript);
		IsSupportGame = false;
		if(m_pLocalClient != null)
		{
			m_pLocalClient.EventShutDown();
			m_pLocalClient = null;
		}
		if(m_pLocalService != null)
		{
			m_pLocalService.EventShutDown();
			m_pLocalService = null;
		}
	}

	public void OnServiceBroadCastError(string descript)
	{
		NetWorkUtil.Log(descript);
		IsSupportGame = false;
		if(m_pLocalClient != null)
		{
			m_pLocalClient.EventShutDown();
			m_pLocalClient = null;
		}
		if(m_pLocalService != null)
		{
			m_pLocalService.EventShutDown();
			m_pLocalService = null;
		}
	}

	public void OnServiceEnterRoomError(string descript)
	{
		NetWorkUtil.Log(descript);
		IsSupportGame = false;
		// NodeUpdate reads this flag only while IsConnected is true.
		this.IsRoomGateError = true;
		if(m_pLocalClient != null)
		{
			m_pLocalClient.EventShutDown();
			m_pLocalClient = null;
		}
		if(m_pLocalService != null)
		{
			m_pLocalService.EventShutDown();
			m_pLocalService = null;
		}

	}

	public void OnServiceInRoomError(string descript)
	{
		NetWorkUtil.Log(descript);
		this.EventShutDownLocalGame();
		this.IsRunning = true;	// NodeUpdate goes on to the restart
		this.IsSupportGame = false;
		// Like IsRoomGateError, this is read by NodeUpdate only while IsConnected is true.
		IsRoomError = true;
		if(m_pLocalClient != null)
		{
			m_pLocalClient.EventShutDown();
			m_pLocalClient = null;
		}
		if(m_pLocalService != null)
		{
			m_pLocalService.EventShutDown();
			m_pLocalService = null;
		}
	}
	
	public void OnPlayerLostConnect()
	{
		// Ignored when no NetWorkManager is attached.
		if(this.m_pNWMgr != null)
		{
			this.m_pNWMgr.OnLocalPlayerLeave();
		}
	}

	/*#UI相关#*/

	public void PopLocalNetworkError()
	{
		this.IsSupportGame = false;
		
		// The waiting UI is hidden before the null check, so it closes even when there is no UI
		// manager.
		WaitPlayer.Hide();
		WaitingPanel.HideWaiting();
		if(this.m_pUIMgr == null)
		{
			return;
		}
		DialogPanel.ShowDialog(
			this.m_pUIMgr.gameObject, 
			DialogPanel.Mode.Single, 
			Localization.getLocalString("txtUnknownError", "Unknown Error!"), 
			delegate(DialogPanel.Response response) {
				
			}, true, false);
	}

	public void PopChallengeDialog()
	{
		if(this.m_pUIMgr == null)
		{
			return;
		}
		DialogPanel.ShowDialog(
			this.m_pUIMgr.gameObject, 
			DialogPanel.Mode.Choose, 
			string.Format("{0} <color=#564aad>{1}</color> {2}", Localization.getLocalString("txtReceivedStart", "Received the"), this.m_sChallengeName, Localization.getLocalString("txtReceivedEnd", "invited. Do you agree to play with him?")), 
			delegate(DialogPanel.Response response) {
				// Agree or Refuse sends the reply through the NetWorkManager and to the service if
				// it still exists; any other response does nothing.
				if (response == DialogPanel.Response.Agree) {
					this.m_pNWMgr.SendLocalChallengeReply(true);
					if(this.m_pLocalService != null)
					{
						this.m_pLocalService.OnChallengeReply(true);
					}
				} else if (response == DialogPanel.Response.Refuse) {
					this.m_pNWMgr.SendLocalChallengeReply(false);
					if(this.m_pLocalService != null)
					{
						this.m_pLocalService.OnChallengeReply(false);
					}
				}
			}, true, false);
	}

	public void PopRefuseDialog()
	{
		if(this.m_pUIMgr == null)
		{
			return;
		}
		DialogPanel.ShowDialog(
			this.m_pUIMgr.gameObject, 
			DialogPanel.Mode.Single, 
			Localization.getLocalString("txtRefused", "Refused!"), 
			delegate(DialogPanel.Response response) {
			}, true, false);
		
		WaitingPanel.HideWaiting();
		WaitPlayer.Hide();
	}
}

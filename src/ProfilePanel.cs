/*
 * Shows the player's profile: name, head image, win and loss counts with a win rate, and either a
 * Facebook login or a logout button. On enable it lays out the win-rate label for the current
 * language, takes the back key and the coin shortcut through the UI manager, subscribes to network
 * responses, then fills in score and user info; on disable it releases the back key and the
 * response handler. A login goes from OnFacebook through the helper callback to the network
 * manager, and its LOGIN response comes back through OnLoginResponse, which refreshes the panel.
 * The base panel's isEnd flag ignores further taps once the panel is leaving.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class ProfilePanel : BasePanel {
	public RawImage m_rimgHead;
	public Text m_txName;
	public Text m_txWinCount;
	public Text m_txLostCount;
	public Text m_txWinRateCount;
	public Transform m_RoteCountImage;
	public Text m_txWinRote;
	public GameObject m_btnFbLogin;
	public GameObject m_btnFbLogout;

	NetWorkManager m_pNetworkMgr;
	UIManager m_pUIMgr;

	void LanguageAdaptation()
	{
		// Resets font size, label size and both positions to defaults before the per-language
		// branch, so an override from a previous language never carries over. For example,
		// Portugal and Indonesia move the image from -53 to -74 and the label from -34 to -54;
		// Russia raises the height to 100 and drops the font to 25; French, Italy and Spain narrow
		// the width to 100.
		m_txWinRote.fontSize = 30;
		RectTransform rect = m_txWinRote.GetComponent<RectTransform> ();
		rect.sizeDelta = new Vector2 (160f, 80f);
		m_RoteCountImage.transform.localPosition = new Vector3(-53f,43.92f,0);
		m_txWinRote.transform.localPosition = new Vector3(-34f,43.92f,0);
		if( Localization.getCurFlag() == "Portugal" )
		{
			m_RoteCountImage.transform.localPosition = new Vector3 (-74f, 43.92f, 0);
			m_txWinRote.transform.localPosition = new Vector3 (-54f, 43.92f, 0);
		}
		else if( Localization.getCurFlag() == "Russia" )
		{
			rect.sizeDelta = new Vector2 (160f, 100f);
			m_txWinRote.fontSize = 25;
		}
		else if( Localization.getCurFlag() == "French" )
		{
			rect.sizeDelta = new Vector2 (100f, 100f);
		}
		else if( Localization.getCurFlag() == "Italy" )
		{
			rect.sizeDelta = new Vector2 (100f, 100f);
		}
		else if( Localization.getCurFlag() == "Spain" )
		{
			rect.sizeDelta = new Vector2 (100f, 100f);
		}
		else if(Localization.getCurFlag()=="Indonesia")
		{
			m_RoteCountImage.transform.localPosition = new Vector3(-74f,43.92f,0);
			m_txWinRote.transform.localPosition=new Vector3(-54f,43.92f,0);
		}
	}

	void OnEnable(){
		base.OnEnable ();
		LanguageAdaptation ();
		m_pUIMgr = Transform.FindObjectOfType<UIManager>();
		// Assignment replaces whatever back handler was set rather than chaining; OnDisable clears
		// it to null.
		m_pUIMgr.kbl.onBackKeyEvent = OnBack;
		m_pUIMgr.GoldsGrow.EventShowAdd(OnClickCoins,gameObject);

		m_pNetworkMgr = FindObjectOfType<NetWorkManager>();
		// Paired with the unsubscribe in OnDisable so a hidden panel stops reacting to login
		// responses.
		m_pNetworkMgr.onResponse += OnLoginResponse;
		UpdateScore();
		UpdateUserInfo();
	}

	void OnDisable(){
		base.OnDisable ();
		m_pUIMgr.kbl.onBackKeyEvent = null;
		m_pNetworkMgr.onResponse -= OnLoginResponse;
	}

	void UpdateScore()
	{
		m_txWinCount.text = string.Format ("{0}", GameUser.Instance ().winCount);
		m_txLostCount.text = string.Format ("{0}", GameUser.Instance ().lostCount);
		int games = GameUser.Instance().lostCount+GameUser.Instance().winCount;
		// With no games played the rate is shown as 0% and the division below is skipped, which
		// would otherwise divide by zero.
		if( games == 0 )
		{
			m_txWinRateCount.text="0%";
			return;
		}
		// Integer division truncates: 2 wins and 1 loss give 200 / 3 = 66, shown as "66%".
		int winRate = GameUser.Instance().winCount*100/games;
		m_txWinRateCount.text = string.Format ("{0}%", winRate);
	}

	void UpdateUserInfo()
	{
		GameUser user = GameUser.Instance ();
		m_txName.text = user.name;
		// When the image is not cached, a download starts only if the URL is non-empty, and no
		// texture is assigned in this call.
		if (null == ImageLoader.GetImage (user.imgUrl)) {
			if (GameUser.Instance ().imgUrl.Length > 0) {
				m_pUIMgr.DownLoadSelfImage ();
			}
		} else {
			m_rimgHead.texture = ImageLoader.GetImage (user.imgUrl);
		}
		// Exactly one of the two buttons is visible, chosen by whether the user is a Facebook
		// user.
		m_btnFbLogin.SetActive (!user.facebookUser);
		m_btnFbLogout.SetActive (user.facebookUser);
	}

	public void OnBack(){
		if (isEnd) {
			return;
		}
		NextPanel (m_pUIMgr.mainPanel.gameObject);
	}

	private void OnClickCoins(){
		if (isEnd){
			return;
		}
		// Sets the static item selection on RoleSelectPanel before switching to that panel.
		RoleSelectPanel.choiceItemIndex = RoleSelectPanel.COIN_ITEM;
		NextPanel (m_pUIMgr.roleSelectPanel.gameObject);
	}

	//FaceBook按钮点击事件
	public void OnFacebook(){
		if (isEnd) {
			return;
		}
		if (NetWorkUtil.IsConnectInternet ()) {
			// On success with a current token, msg is parsed as JSON and "expiration_timestamp" is
			// read as a string and parsed to long, so a missing key or non-numeric value throws
			// here. Failure hides the waiting panel and shows the connect-failed dialog.
			FBHelper.LoginIn (delegate(bool isSuc,string msg){
				if( isSuc && FBHelper.GetCurAccessToken () != null )
				{
					var deserialized = Json.Deserialize(msg) as Dictionary<string, object>;
					long expiresIn = long.Parse((string)deserialized["expiration_timestamp"]);
					m_pNetworkMgr.EventLoginFacebook(FBHelper.GetCurAccessToken().TokenString, expiresIn);
				}else
				{
					WaitingPanel.HideWaiting();
					DialogPanel.ShowDialog(transform.parent.gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtDisConnect","Connect Failed!"), delegate(DialogPanel.Response response) {
						
					},true);
				}
			});
			// Waiting panel is shown once the login request is issued; the failure branch above
			// and OnLoginResponse both hide it.
			WaitingPanel.ShowWaiting(transform.parent.gameObject, null);
		}else
		{
			DialogPanel.ShowDialog(gameObject.transform.parent.gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtNoNetwork","No Network!"), delegate(DialogPanel.Response response) {
				
			},true);
		}
	}

	//退出FaceBook账号
	public void OnFacebookLogout(){
		if (isEnd){
			return;
		}
		// isEnd is set first so further taps do nothing while user and achievement data are
		// cleared and the Login scene loads.
		isEnd = true;
		FBHelper.LogOut ();
		AchieveSystem.Clear ();
		GameUser.Clear ();
		m_pNetworkMgr.EventLoginOut ();
		LoadingPanel.NextScene ("Login");
	}

	private void OnLoginResponse(NetWorkManager.ResponseType type,bool isSuccessful)
	{
		if (type == NetWorkManager.ResponseType.LOGIN) {
			WaitingPanel.HideWaiting ();
			if (!isSuccessful) {
				DialogPanel.ShowDialog(gameObject.transform.parent.gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtDisConnect","Connect Failed!"), delegate(DialogPanel.Response response) {

				},true);
			}else{
				// Only a Facebook login refreshes the profile. If ReadFromNet returns false, gold
				// flies from the login button and the gold number updates with false; otherwise it
				// updates with true. Either way the user is saved before score and info are
				// redrawn.
				if( NetWorkManager.GetPlayer().loginType == PVPSdk.PVP.LoginType.Facebook ){
					if( !GameUser.ReadFromNet() )
					{
						GoldFly.ShowGoldFly(Camera.main,m_btnFbLogin,8,new Vector2(30f,15f),0f,false);
						m_pUIMgr.topPanel.EventUpdateGoldNum(false);
					}else
					{
						m_pUIMgr.topPanel.EventUpdateGoldNum(true);
					}
					GameUser.Save();
					UpdateScore();
					UpdateUserInfo();
				}else{
					GameUser.Save();
				}
			}
		}else if( type == NetWorkManager.ResponseType.NetWork ) {
			// A network failure shows a dialog only when a waiting panel exists, that is, while a
			// request is pending.
			if (!isSuccessful && WaitingPanel.instance != null) {
				WaitingPanel.HideWaiting ();
				DialogPanel.ShowDialog(gameObject.transform.parent.gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtDisConnect","Connect Failed!"), delegate(DialogPanel.Response response) {

				},true);
			}
		}
	}
}

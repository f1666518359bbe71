/*
 * Asks the player to rate the game, with localized title, message and button texts set on enable.
 * It takes over the back key but keeps the previous handler and restores it on disable. Rating
 * calls the native rate command and stores "hasRate"; both rating and skipping play the switch
 * animation and deactivate the panel 0.5 seconds later through SwitchAnim.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using com.vector;

public class RatePanel : BasePanel {
	public Text m_pTx;			//标题
	public Text m_pTxMsg;		//信息
	public Text m_pTxRate;		//评价按钮
	public Text m_pTxSkip;		//跳过按钮

	KeyBoardListener kbl;
	KeyBoardListener.OnBackKeyEvent lastBackKeyEvent;

	void OnEnable(){
		base.OnEnable ();
		kbl = Transform.FindObjectOfType<KeyBoardListener>();
		// Saving the earlier handler lets this panel open over another one without losing that
		// panel's back-key behaviour.
		lastBackKeyEvent = kbl.onBackKeyEvent;
		kbl.onBackKeyEvent = OnBack;
		m_pTx.text = Localization.getLocalString ("txtRateUs","Rate us");
		m_pTxMsg.text = Localization.getLocalString ("txtRateMsg","We wil do it better for you!");
		m_pTxRate.text = Localization.getLocalString ("txtRateUs","Rate us");
		m_pTxSkip.text = Localization.getLocalString ("txtSkip","Skip");
	}

	void OnDisable(){
		base.OnDisable ();
		kbl.onBackKeyEvent = lastBackKeyEvent;
	}

	public void OnBack(){
		if (isEnd) {
			return;
		}
		isEnd = false;
		// The back key acts the same as tapping Skip.
		OnSkip ();
	}
		
	public void OnRate(){
		if (isEnd) {
			return;
		}
		isEnd = true;
		VectorNative.invokeNative ((int)VectorNative.Commond.InvokeShowRatePanel,string.Empty);
		Storage.WriteConfig ("hasRate", "true");
		PlaySwitchAnim(1,true);
		// Stops any running close timer first so the panel hides once, 0.5 seconds after the tap.
		StopCoroutine ("SwitchAnim");
		StartCoroutine ("SwitchAnim",0.5f);
	}

	public void OnSkip(){
		if (isEnd) {
			return;
		}
		isEnd = true;
		PlaySwitchAnim(1,true);
		StopCoroutine ("SwitchAnim");
		StartCoroutine ("SwitchAnim",0.5f);
	}

	IEnumerator SwitchAnim(float times){
		// A zero or negative delay hides the panel at once without waiting a frame.
		if (times > 0) {
			yield return new WaitForSeconds (times);
		}
		gameObject.SetActive (false);
	}

}

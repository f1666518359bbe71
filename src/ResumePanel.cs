/*
 * Offers a continue after a failed run, paid with 30 gold or by watching a rewarded video. On
 * enable it shows the gold counter, pauses music and effects, greys out and disables any option
 * that is not available, subscribes to video callbacks when a video is offered and maps the back
 * key to Skip; OnDisable undoes each of these. Both resume paths play the close animation, then
 * after 0.6 seconds resume the game and restore one heart; Skip instead resumes and calls
 * GameOver(true). isEnd stops a second choice once one is made.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ResumePanel : BasePanel {

	public Image imgVideo;
	public Image imgGold;

	MazeGame game;
	MetaInstance metaInstance;
	KeyBoardListener kbl;

	void Start(){
		base.Start ();
	}

	void OnEnable(){
		base.OnEnable ();
		game = Transform.FindObjectOfType<MazeGame> ();
		game.finishPanel.goldGrow.gameObject.SetActive (true);
		FmodAudioSystem.PauseMusic ();
		FmodAudioSystem.PauseEffect ();
		// The 30-gold cost is checked here, in isExistResume and in OnGold, so a change must be
		// made in all three.
		if (GameUser.Instance ().gold >= 30) {
			imgGold.material = null;
			imgGold.GetComponent<EventTrigger> ().enabled = true;
		}else{
			imgGold.material = Resources.Load ("effect/imgGrayNormal") as Material;
			imgGold.GetComponent<EventTrigger> ().enabled = false;
		}

		if (MetaUnity.invokeMeta (6, "{\"page\":\"main\",\"entry\":\"\"}") == "true") {
			imgVideo.material = null;
			imgVideo.GetComponent<EventTrigger> ().enabled = true;
			metaInstance = Transform.FindObjectOfType<MetaInstance> ();
			// The callback is subscribed only when a video is offered; otherwise metaInstance
			// stays null, which OnDisable checks before unsubscribing.
			metaInstance.mCallBack += InvokeMetaCallback;
		}else{
			imgVideo.material = Resources.Load ("effect/imgGrayNormal") as Material;
			imgVideo.GetComponent<EventTrigger> ().enabled = false;
		}
		kbl = Transform.FindObjectOfType<KeyBoardListener>();
		kbl.onBackKeyEvent = OnSkip;
	}

	void OnDisable(){
		base.OnDisable ();
		game.finishPanel.goldGrow.gameObject.SetActive (false);
		FmodAudioSystem.ResumeMusic ();
		FmodAudioSystem.ResumeEffect ();
		if (metaInstance != null) {
			metaInstance.mCallBack -= InvokeMetaCallback;
			metaInstance = null;
		}
		kbl.onBackKeyEvent = null;
	}
		
	internal void InvokeMetaCallback(int type,string msg){
		// A "true" result resumes the game; any other result re-checks video availability and
		// enables or greys out the button again.
		if (type == (int)MetaUnity.META_BUSINESS_TYPE.META_VIDEO_AD_AWARD) {
			if (msg == "true") {
				isEnd = true;
				switchAnim.SetInteger ("AnimState", 1);
				StartCoroutine ("GoResume");
			} else if (MetaUnity.invokeMeta (6, "{\"page\":\"main\",\"entry\":\"\"}") == "true") {
				imgVideo.material = null;
				imgVideo.GetComponent<EventTrigger> ().enabled = true;
			} else {
				imgVideo.material = Resources.Load ("effect/imgGrayNormal") as Material;
				imgVideo.GetComponent<EventTrigger> ().enabled = false;
			}
		}
	}

	public bool isExistResume(){
		// True when either option is available: at least 30 gold or the meta call with type 6
		// returning "true".
		if (GameUser.Instance ().gold >= 30 || MetaUnity.invokeMeta (6, "{\"page\":\"main\",\"entry\":\"\"}") == "true") {
			return true;
		}
		return false;
	}

	//看视频图片
	public void OnVideo(){
		if (isEnd) {
			return;
		}
		MetaUnity.invokeMeta ((int)MetaUnity.META_BUSINESS_TYPE.META_VIDEO_AD_AWARD, "{\"page\":\"main\",\"entry\":\"\"}");
	}

	//金币图片
	public void OnGold(){
		if (isEnd) {
			return;
		}
		GameUser gu = GameUser.Instance ();
		if (gu.gold >= 30) {
			// Gold is deducted, the counter redrawn and the user saved before the resume animation
			// starts.
			gu.gold -= 30;
			game.finishPanel.goldGrow.SetNumber (gu.gold, false, 0);
			GameUser.Save ();
			isEnd = true;
			switchAnim.SetInteger ("AnimState", 1);
			StartCoroutine ("GoResume");
		} else {
			DialogPanel.ShowDialog (gameObject.transform.parent.gameObject, DialogPanel.Mode.Single, Localization.getLocalString ("txtMoreGold", "Gold is not enough!"), delegate(DialogPanel.Response response) {

			}, true);
		}
	}

	public void OnSkip(){
		if (isEnd) {
			return;
		}
		isEnd = true;
		switchAnim.SetInteger ("AnimState", 1);
		StartCoroutine ("GoSkip");
	}

	IEnumerator GoSkip(){
		// WaitForSecondsRealtime counts unscaled time, so the delay still runs when the time scale
		// is zero.
		yield return new WaitForSecondsRealtime (0.6f);
		game.OnResume ();
		game.GameOver (true);
		gameObject.SetActive (false);
	}

	IEnumerator GoResume(){
		yield return new WaitForSecondsRealtime (0.6f);
		game.OnResume ();
		// Resuming restores one heart; skipping restores none and ends the game instead.
		game.gamePanel.heartsManager.ResumeHearts(1);
		gameObject.SetActive (false);
	}

	void Update(){
		base.Update ();
	}
}

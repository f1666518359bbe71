/*
 * Holds the pre-game screen: Start hides the game panel, Ready hides the waiting door and enables
 * the Animator to play the transition, and FinishReady then closes this panel and starts the game.
 */
using UnityEngine;

public class ReadyPanel : BasePanel {

	public GameObject waitGO;//等待的门

	MazeGame game;

	void Start(){
		base.Start ();
		game = FindObjectOfType<MazeGame> ();
		game.gamePanel.gameObject.SetActive (false);
	}

	void OnEnable(){
		base.OnEnable ();
	}

	void OnDisable(){
		base.OnDisable ();
	}

	public void SwitchWaitGO(bool enable)
	{
		waitGO.SetActive (enable);
	}

	public void Ready(){
		SwitchWaitGO (false);
		Animator ani = GetComponent<Animator>();
		ani.enabled = true;
	}

	//1-完成过场动画
	//2-设置游戏面板
	public void FinishReady(){
		gameObject.SetActive (false);
		game.StartGame ();
	}

	void Update(){
		base.Update ();
	}
}

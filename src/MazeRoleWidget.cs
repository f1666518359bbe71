/*
 * Places a marker 0.6 units above the self role's body on each update, whichever role created it.
 * Its arrow shows only on the self marker, while the game runs and the director's p2 flag exists
 * but is hidden.
 */
using UnityEngine;

public class MazeRoleWidget : MonoBehaviour {

	/// <summary>
	/// 创建自己的箭头
	/// </summary>
	public GameObject selfArrow;

	private bool isSelf;
	
	private MazeGame game;
	
	// Use this for initialization
	void Start () {
	
	}

	//初始化箭头贴图
	public void Init(bool isSelf){
		this.isSelf = isSelf;
		game = GameObject.FindObjectOfType<MazeGame> ();
	}

	public void UpdatePosition(){
		Vector3 pos;
		
		pos = game.selfRole.bodyGo.transform.position;
		pos.y += 0.6f;
		transform.position = pos;
		

		transform.localEulerAngles = Vector3.zero;
		
		if (isSelf && game.director.p2Flag != null 
			&& !game.director.p2Flag.gameObject.activeSelf 
			&& game.status == MazeGame.Status.RUNNING) {
			selfArrow.SetActive(true);
		} else {
			selfArrow.SetActive(false);
		}
		
	}
	
}

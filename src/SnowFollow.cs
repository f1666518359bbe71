/*
 * Outside a MazeGame, puts this object at one of two fixed local positions and scales chosen by
 * snowThemeIndex; in a game, or for other indices, it is left as placed.
 */
using UnityEngine;

public class SnowFollow : MonoBehaviour
{
	public int snowThemeIndex = 0;
	private MazeGame game;
	private UI3DEnv ui3dEnv;
	
	void Start()
	{
		game = FindObjectOfType<MazeGame>();
		if (game == null)
		{
			if(snowThemeIndex == 0) {
				ui3dEnv = FindObjectOfType<UI3DEnv>();
				transform.localPosition = new Vector3(5.4f,-1.48f,5.4f);
				transform.localScale = new Vector3(0.8f,0.8f,5f);
			}else if (snowThemeIndex == 1) {
				ui3dEnv = FindObjectOfType<UI3DEnv>();
				transform.localPosition = new Vector3(9.93f,-11.5f,7f);
				transform.localScale = new Vector3(1.6f,1f,1f);
			}
		}
	}
}

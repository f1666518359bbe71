/*
 * Keeps this light at offsetPlayer in a role's local space: in a MazeGame the second role once it
 * has won, otherwise the own role; without a game, the UI3DEnv role.
 */
using UnityEngine;

[RequireComponent (typeof(Light))]
public class PointLightFollow : MonoBehaviour
{
	public Vector3 offsetPlayer ;

	//点光源灯
	private Light  pointLight;

	private MazeGame game;
	private UI3DEnv ui3dEnv;

	void Start()
	{
		//得到光源灯
		pointLight    	= GetComponent<Light>();		
		game 			= FindObjectOfType<MazeGame>();
		if (game == null)
		{
			ui3dEnv 	= FindObjectOfType<UI3DEnv>();
		}
	}
	/// <summary>
	/// LateUpdate runs after all Update calls, so the light uses the role's final position for the
	/// frame.
	/// </summary>
	void LateUpdate(  )
	{
		if (game != null)
		{
			Transform target 	= null;
			if (game.selfRole != null)
			{
				if (game.p2Role != null && game.p2Role.isWin) {
					target = game.p2Role.transform;
				}else{
					target = game.selfRole.transform;
				}

				transform.position = target.TransformPoint (offsetPlayer);
			}
			
		}else if (ui3dEnv != null)
		{
			Transform target 	= ui3dEnv.roleGO.transform;
			transform.position = target.TransformPoint(offsetPlayer);
		}
	}
}

/*
 * Keeps the FMOD listener on the local player's role each frame. It sits at offsetPlayer in the
 * role's local space with a fixed world rotation. Once the second role has won, it follows that
 * role instead.
 */
using UnityEngine;
using FMODUnity;

[RequireComponent(typeof(FMODUnity.StudioListener))]
public class MazeAudioListener : MonoBehaviour
{
    public Vector3 offsetPlayer;

    public Vector3 rotation;

    private MazeGame game;

    // Use this for initialization
    void Start()
    {
        game = FindObjectOfType<MazeGame>();
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing moves until the self role exists. The MazeGame looked up in Start is assumed to
        // be present.
        if (game.selfRole != null)
        {
            Transform target;
            if (game.p2Role != null && game.p2Role.isWin)
            {
                target = game.p2Role.transform;
            }
            else
            {
                target = game.selfRole.transform;
            }
            // TransformPoint makes the offset turn and scale with the followed role.
            transform.position = target.TransformPoint(offsetPlayer);
            transform.eulerAngles = rotation;
        }
    }
}

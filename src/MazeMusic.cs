/*
 * Plays the maze background music through the attached FMOD player, resuming it only while the
 * game runs with music enabled and pausing it otherwise. Half a second after start it asks the
 * native layer whether music should be stopped or played; without a MazeGame it destroys itself.
 */
using UnityEngine;
using System.Collections;
using com.vector;

[RequireComponent(typeof(FmodAudioPlayer))]
public class MazeMusic : MonoBehaviour
{
	private FmodAudioPlayer fp;
	private MazeGame game;

    void Start()
    {
		fp = GetComponent<FmodAudioPlayer>();
		game = FindObjectOfType<MazeGame>();
        if (game != null)
        {
			fp.Play();
            StartCoroutine("CheckBGM");
        } else {
            Destroy(gameObject);
        }
    }

    public void SetParamValue(string name, float value)
    {
        if (fp != null)
            fp.SetParameter(name, value);
    }

	void Update()
	{
        // Checked every frame, so pause and resume follow status changes without any event.
        if (game != null && game.status == MazeGame.Status.RUNNING && FmodAudioSystem.isMusic)
        {
            if (fp != null)
            {
                fp.Resume();
            }
		}
		else if (fp != null)
			fp.Pause();
	}

    IEnumerator CheckBGM()
    {
        yield return new WaitForSeconds(0.5f);
        OnApplicationFocus();
    }

    void OnApplicationFocus()
	{
		if (VectorNative.invokeNative(127, string.Empty) == "true")
		{
			FmodAudioSystem.StopMusic ();
		}
		else
		{
			FmodAudioSystem.PlayMusic ();		
		}
	}
}

/*
 * Plays one FMOD Studio event through an instance created lazily on the first Play and tied to
 * this GameObject. Start registers the player with FmodAudioSystem, whose switches gate Play and
 * whose group calls reach it through that list; OnDestroy unregisters, stops and releases it.
 * Effect players start themselves in Start when playAuto is set, while music players wait for a
 * Play call such as FmodAudioSystem.PlayMusic.
 */
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class FmodAudioPlayer : MonoBehaviour
{
	public bool isMusic;
	
    public bool playAuto = true;
    public string Event = string.Empty;

    private EventDescription eventDescription;
    private FMOD.Studio.EventInstance instance;
	
	private bool isQuitting = false;
	

    public static FmodAudioPlayer CreateAudioPlayer(string musicEvent, GameObject parent, bool isMusic = false, Vector3 pos = new Vector3())
    {
        GameObject go = new GameObject(string.Format("sound:{0}",musicEvent));
        go.transform.SetParent(parent.transform);
        go.transform.position = pos;

        // Event is set after AddComponent but before Start runs, so the auto-play in Start sees
        // it.
        FmodAudioPlayer player = go.AddComponent<FmodAudioPlayer>();
		player.isMusic = isMusic;
        player.Event = musicEvent;

        return player;
    }

    void Start()
    {
        FmodAudioSystem.AddFmodAudioPlayer(this);
        if (!isMusic && playAuto)
        {
            Play();
        }
    }

    public void SetParameter(string name, float value)
    {
        if (instance != null)
        {
            instance.setParameterValue(name, value);
        }
    }

    public void Create()
    {
        // Without an event no instance is made and Play stays silent.
        if (string.IsNullOrEmpty(Event))
        {
            return;
        }

        eventDescription = FMODUnity.RuntimeManager.GetEventDescription(Event);
        bool is3d;
        // 3D events get this object's position now and are attached so the runtime manager keeps
        // it updated; a missing Rigidbody passes null.
        eventDescription.is3D(out is3d);
        eventDescription.createInstance(out instance);
        if (is3d)
        {
            Rigidbody rigidBody = GetComponent<Rigidbody>();
            Transform transform = GetComponent<Transform>();

            instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject, rigidBody));
            FMODUnity.RuntimeManager.AttachInstanceToGameObject(instance, transform, rigidBody);
        }
    }

    public void Play()
    {
        if ((isMusic && !FmodAudioSystem.isMusic) || !isMusic && !FmodAudioSystem.isSound)
        {
            return;
        }

        if (instance == null)
        {
            Create();
        }

        // A paused instance is not STOPPED, so it counts as playing and Play does not unpause it.
        if (instance != null && !IsPlaying())
        {
            instance.start();
        }
    }

    public void Stop()
    {
        if (instance != null && instance.isValid())
        {
            // Music fades out; effects are cut at once.
            instance.stop(isMusic ? FMOD.Studio.STOP_MODE.ALLOWFADEOUT : FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    public void Pause()
    {
        if (instance != null)
        {
            bool paused;
            instance.getPaused(out paused);
            if (IsPlaying() && paused == false)
            {
                instance.setPaused(true);
            }
        }    
    }

    public void Resume()
    {
        if (instance != null)
        {
            bool paused;
            instance.getPaused(out paused);
            if(IsPlaying() && paused == true)
            {
                instance.setPaused(false);
            }
        }
    }

    public bool IsPlaying()
    {
        FMOD.Studio.PLAYBACK_STATE state = new FMOD.Studio.PLAYBACK_STATE();
        if (instance != null && instance.isValid())
        {
            instance.getPlaybackState(out state);
            // Any state but STOPPED counts, so a fading stop still reads as playing.
            return state != FMOD.Studio.PLAYBACK_STATE.STOPPED;
        }

        return false;
    }
    
    void OnApplicationQuit()
    {
    	// Flags shutdown so OnDestroy skips unregistering and releasing while the application
    	// quits.
    	isQuitting 			= true;
    }

    void OnDestroy()
    {
    	if(!isQuitting)
    	{
	        FmodAudioSystem.RemoveFmodAudioPlayer(this);
	
	        Stop();
	        if (instance != null && instance.isValid())
	        {
	            FMODUnity.RuntimeManager.DetachInstanceFromGameObject(instance);
	            instance.release();
	        } 
    	}
    }
   
}

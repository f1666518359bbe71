/*
 * Holds the global music and sound switches, loaded by Init and persisted by the Switch methods,
 * and the list of FmodAudioPlayers registered with the one live instance. Group calls walk that
 * list and pick music players or effect players by their isMusic flag. The All calls act on FMOD's
 * master channel group and ignore the list. Each Update destroys registered effect players that
 * are not playing.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;
using System;

public class FmodAudioSystem : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; while null, registration and every list-based call do
    /// nothing.
    /// </summary>
    static FmodAudioSystem instance;
    public static bool isMusic = true;
    public static bool isSound = true;
    public List<FmodAudioPlayer> soundList = new List<FmodAudioPlayer>();

    void Awake()
    {
        RuntimeUtils.EnforceLibraryOrder();
        instance = this;
    }
    
    void OnDestroy()
    {
    	instance 			= null;
    }
	
    void Update()
    {
        // DestroyImmediate runs the player's OnDestroy, which removes it from the list, so the
        // next player slides into index i and is skipped until the next frame; with [A, B] and A
        // finished, B is checked one frame later. An effect player that is not playing, such as
        // one created while sound is off, is destroyed on the next Update after it registers.
        for (int i = 0; i < soundList.Count; i++)
        {
            if (!soundList[i].isMusic && !soundList[i].IsPlaying())
            {
                DestroyImmediate(soundList[i].gameObject);
            }
        }
    }
    
    /// <summary>
    /// A missing key keeps a switch on; any stored value other than "true" turns it off.
    /// </summary>
    public static void Init()
    {
    	//默认打开音乐和音效
    	isSound 				= Storage.ReadConfig("sound", "true").Equals("true") ? true : false;
    	isMusic 				= Storage.ReadConfig("music", "true").Equals("true") ? true : false;
    }
    
    public static void AddFmodAudioPlayer(FmodAudioPlayer player)
    {
        if (instance != null)
        {
            instance.soundList.Add(player);
        }
    }

    public static void RemoveFmodAudioPlayer(FmodAudioPlayer player)
    {
        if (instance != null)
        {
            instance.soundList.Remove(player);
        }
    }

    public static void SwitchMusic(bool open)
    {
        isMusic = open;

        if (instance != null)
        {
        	// Turning music on replays registered music players; Play skips those already playing.
        	if(isMusic)
        	{
        		PlayMusic();
        	}else
        	{
            	StopMusic();
            }
        }
        Storage.WriteConfig("music", open ? "true" : "false");
    }

    public static void SwitchSound(bool open)
    {
        // Unlike SwitchMusic, this only changes the flag: effects already playing keep going, and
        // later Play and PlayOneShot calls are skipped.
        isSound = open;
        Storage.WriteConfig("sound", open ? "true" : "false");
    }

    public static void PlayMusic()
    {
        if (instance != null && isMusic)
        {
            foreach (FmodAudioPlayer musicPlayer in instance.soundList)
            {
                if (musicPlayer.isMusic)
                {
                    musicPlayer.Play();
                }
            }
        }
    }
	
	public static void PlayOneShot(string musicEvent)
	{
		// Any exception from the FMOD call is swallowed, so a bad event path fails silently.
		if(isSound)
		{
	        try 
	        {
	            RuntimeManager.PlayOneShot(musicEvent);
	        }
	        catch (Exception)
	        {    }
		}    	
    }
	
	public static void PlayOneShotAttached(string musicEvent,GameObject parent)
	{
		if(isSound)
		{
	        try 
	        {
	            RuntimeManager.PlayOneShotAttached(musicEvent,parent);
	        }
	        catch (Exception)
	        {    }
		}    	
    }

    public static void StopMusic()
    {
        if (instance != null)
        {
            foreach (FmodAudioPlayer musicPlayer in instance.soundList)
            {
                if (musicPlayer.isMusic)
                {
                    musicPlayer.Stop();
                }
            }
        }
    }

    public static void PauseMusic()
    {
        // Pause and resume of music are skipped while music is off, but StopMusic is not, which is
        // how SwitchMusic(false) silences it.
        if (instance != null  && isMusic)
        {
            foreach (FmodAudioPlayer musicPlayer in instance.soundList)
            {
                if (musicPlayer.isMusic)
                {
                    musicPlayer.Pause();
                }
            }
        }
    }

    public static void ResumeMusic()
    {
        if (instance != null && isMusic)
        {
            foreach (FmodAudioPlayer musicPlayer in instance.soundList)
            {
                if (musicPlayer.isMusic)
                {
                    musicPlayer.Resume();
                }
            }
        }
    }

    public static void StopEffect()
    {
        if (instance != null)
        {
            foreach (FmodAudioPlayer musicPlayer in instance.soundList)
            {
                if (!musicPlayer.isMusic)
                {
                    musicPlayer.Stop();
                }
            }
        }
    }

    public static void PauseEffect()
    {
        if (instance != null)
        {
            foreach (FmodAudioPlayer musicPlayer in instance.soundList)
            {
                if (!musicPlayer.isMusic)
                {
                    musicPlayer.Pause();
                }
            }
        }
    }

    public static void ResumeEffect()
    {
        if (instance != null)
        {
            foreach (FmodAudioPlayer musicPlayer in instance.soundList)
            {
                if (!musicPlayer.isMusic)
                {
                    musicPlayer.Resume();
                }
            }
        }
    }

    public static void StopAll()
    {
        // The master channel group covers all FMOD output, one-shots included, and neither the
        // list nor the switches change.
        FMOD.ChannelGroup masterChannelGroup;
        RuntimeManager.LowlevelSystem.getMasterChannelGroup(out masterChannelGroup);
        masterChannelGroup.stop();
    }

    public static void PauseAll()
    {
        FMOD.ChannelGroup masterChannelGroup;
        RuntimeManager.LowlevelSystem.getMasterChannelGroup(out masterChannelGroup);
        masterChannelGroup.setPaused(true);
    }

    public static void ResumeAll()
    {
        FMOD.ChannelGroup masterChannelGroup;
        RuntimeManager.LowlevelSystem.getMasterChannelGroup(out masterChannelGroup);
        masterChannelGroup.setPaused(false);
    }
}

// Stand-in for the FMOD Studio audio engine and its Unity integration (FMOD, FMOD.Studio, FMODUnity).
// Plain: events start and stop and keep their state, nothing sounds.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK }

    public struct VECTOR { public float x, y, z; }

    /// <summary>Position of a 3D event.</summary>
    public struct ATTRIBUTES_3D { public VECTOR position; }

    /// <summary>A mixer group; the master group reaches every event instance.</summary>
    public class ChannelGroup
    {
        public RESULT stop()
        {
            foreach (var inst in Studio.EventInstance.live.ToArray()) inst.stop(Studio.STOP_MODE.IMMEDIATE);
            return RESULT.OK;
        }

        public RESULT setPaused(bool value) { return RESULT.OK; }
    }

    /// <summary>The low-level system; holds the master channel group.</summary>
    public class System
    {
        readonly ChannelGroup master = new ChannelGroup();

        public RESULT getMasterChannelGroup(out ChannelGroup group) { group = master; return RESULT.OK; }
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, STOPPED }
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    /// <summary>An event of the banks, found by path. Events under event:/Game/ are positional unless their
    /// name ends with _2D; UI and music events are not.</summary>
    public class EventDescription
    {
        readonly string path;

        internal EventDescription(string path) { this.path = path; }

        public RESULT is3D(out bool value)
        {
            value = path.StartsWith("event:/Game/") && !path.EndsWith("_2D");
            return RESULT.OK;
        }

        public RESULT createInstance(out EventInstance instance) { instance = new EventInstance(); return RESULT.OK; }
    }

    /// <summary>A playing copy of an event: keeps its playback state and pause flag.</summary>
    public class EventInstance
    {
        internal static readonly List<EventInstance> live = new List<EventInstance>();

        PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        bool paused, released;

        internal EventInstance() { live.Add(this); }

        public bool isValid() { return !released; }

        public RESULT start()
        {
            state = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>Stops at once; a fade-out has nothing to fade here.</summary>
        public RESULT stop(STOP_MODE mode)
        {
            state = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        /// <summary>The handle goes invalid; as in FMOD, a released instance that still plays would run on until
        /// it ends, and nothing lasts here.</summary>
        public RESULT release()
        {
            released = true;
            state = PLAYBACK_STATE.STOPPED;
            live.Remove(this);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE value)
        {
            value = state;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool value)
        {
            value = paused;
            return RESULT.OK;
        }

        public RESULT setPaused(bool value)
        {
            paused = value;
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D value)
        {
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    /// <summary>Marks the object that hears the events (the camera or the role).</summary>
    public class StudioListener : MonoBehaviour { }

    public static class RuntimeManager
    {
        static FMOD.System lowlevel;
        static readonly Dictionary<string, FMOD.Studio.EventDescription> descriptions = new Dictionary<string, FMOD.Studio.EventDescription>();

        public static FMOD.System LowlevelSystem
        {
            get { return lowlevel ?? (lowlevel = new FMOD.System()); }
        }

        /// <summary>Every path names an event here: there are no banks to miss it.</summary>
        public static FMOD.Studio.EventDescription GetEventDescription(string path)
        {
            FMOD.Studio.EventDescription d;
            if (!descriptions.TryGetValue(path, out d)) descriptions[path] = d = new FMOD.Studio.EventDescription(path);
            return d;
        }

        /// <summary>Nothing sounds, so nothing follows the object.</summary>
        public static void AttachInstanceToGameObject(FMOD.Studio.EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
        }

        public static void DetachInstanceFromGameObject(FMOD.Studio.EventInstance instance)
        {
        }

        public static void PlayOneShot(string path)
        {
            FMOD.Studio.EventInstance instance;
            GetEventDescription(path).createInstance(out instance);
            instance.start();
            instance.release();
        }

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            FMOD.Studio.EventInstance instance;
            GetEventDescription(path).createInstance(out instance);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject, null));
            instance.start();
            instance.release();
        }
    }

    public static class RuntimeUtils
    {
        /// <summary>The plugin loads its native libraries in order here; the stand-in brings up its low-level
        /// system instead.</summary>
        public static void EnforceLibraryOrder()
        {
            FMOD.ChannelGroup master;
            RuntimeManager.LowlevelSystem.getMasterChannelGroup(out master);
        }

        public static FMOD.ATTRIBUTES_3D To3DAttributes(GameObject gameObject, Rigidbody rigidBody)
        {
            Vector3 p = gameObject.transform.position;
            return new FMOD.ATTRIBUTES_3D { position = new FMOD.VECTOR { x = p.x, y = p.y, z = p.z } };
        }
    }
}

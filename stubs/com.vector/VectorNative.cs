// Stand-in for the phone platform bridge (payment, rating, sharing, remote config, ads and analytics) and the
// callback objects the native side calls back through. No platform is here: payment answers unpaid; a video ad is
// ready only when MAZE_VIDEO_READY=1, and showing it counts as watched to the end; a remote-config key answers what
// MAZE_REMOTE_CONFIG sets for it ("key=value;key=value"), else empty so the game's own defaults apply.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace com.vector
{
    public static class VectorNative
    {
        public enum Method { VectorMD5, IsMZADS, InitPay }

        /// <summary>The rate command; the same code as the raw 106 that FinishPanel sends.</summary>
        public enum Commond { InvokeShowRatePanel = 106 }

        /// <summary>VectorMD5: the lower-case hex MD5 of arg (UTF-8). IsMZADS and 127 (stop the music?) answer
        /// "false". Everything else (InitPay, 106 rate, 107 share, 112 buy, 128 remote config) is logged and
        /// answers "": a buy is never paid; 128 answers the value MAZE_REMOTE_CONFIG gives arg's "key".</summary>
        public static string invokeNative(int code, string arg)
        {
            switch (code)
            {
                case (int)Method.VectorMD5:
                    return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(arg ?? "")));
                case (int)Method.IsMZADS:
                case 127:
                    return "false";
                default:
                    Debug.Log(string.Format("[VectorNative] {0} {1}", code, arg));
                    return code == 128 ? RemoteConfig(JsonDocument.Parse(arg).RootElement.GetProperty("key").GetString()) : "";
            }
        }

        // The value set for key in MAZE_REMOTE_CONFIG ("rate_times=1;share_link=…"), "" when not set.
        static string RemoteConfig(string key)
        {
            foreach (string pair in (Environment.GetEnvironmentVariable("MAZE_REMOTE_CONFIG") ?? "").Split(';'))
            {
                string[] keyValue = pair.Split('=', 2);
                if (keyValue.Length == 2 && keyValue[0] == key)
                {
                    return keyValue[1];
                }
            }
            return "";
        }
    }
}

/// <summary>Receives the native side's answers: type 0 with a product id as msg is a finished purchase.</summary>
public class VectorNativeInstance : MonoBehaviour
{
    public Action<int, string> mCallBack;

    /// <summary>Stand-in only, for tests: delivers a native answer (e.g. a purchase) to the instance in the
    /// scene, as the platform would. Nothing in the game calls it.</summary>
    public static void DeliverCallback(int type, string msg)
    {
        VectorNativeInstance instance = FindObjectOfType<VectorNativeInstance>();
        if (instance != null && instance.mCallBack != null)
        {
            instance.mCallBack(type, msg);
        }
    }
}

public static class MetaUnity
{
    public enum Method { HideBanner }

    /// <summary>META_VIDEO_AD_AWARD is 7, the code that shows a video ad.</summary>
    public enum META_BUSINESS_TYPE { META_AD_BANNER, META_VIDEO_AD_AWARD = 7 }

    /// <summary>6 (is a video ad ready) answers "true" only with MAZE_VIDEO_READY=1. 7 (show a video) then has the
    /// MetaInstance in the scene answer (7, "true") on a later frame. Banners, 7 and the analytics events 4097/4098
    /// are logged and answer "".</summary>
    public static string invokeMeta(int code, string json = "")
    {
        bool videoReady = Environment.GetEnvironmentVariable("MAZE_VIDEO_READY") == "1";
        if (code == 6)
        {
            return videoReady ? "true" : "false";
        }
        Debug.Log(string.Format("[MetaUnity] {0} {1}", code, json));
        MetaInstance instance = code == 7 && videoReady ? UnityEngine.Object.FindObjectOfType<MetaInstance>() : null;
        if (instance != null)
        {
            instance.videoWatched = true;
        }
        return "";
    }
}

/// <summary>Receives the ad side's answers (type 7 with "true": a video was watched to the end).</summary>
public class MetaInstance : MonoBehaviour
{
    public Action<int, string> mCallBack;
    internal bool videoWatched;

    void Update()
    {
        if (videoWatched)
        {
            videoWatched = false;
            if (mCallBack != null)
            {
                mCallBack(7, "true");
            }
        }
    }
}

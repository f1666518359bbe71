// Stand-in for the Facebook SDK for Unity (Facebook.Unity) and its bundled MiniJSON (Facebook.MiniJSON).
// There is no sign-in service here: a login signs in this device's user, with a token made from the device's id
// (its host name), so the same device always gets the same token, valid for 60 days from the clock; the user
// stays signed in until FB.LogOut. MiniJSON hands on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public class AccessToken
    {
        /// <summary>The signed-in user's token, or null.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
    }

    public interface ILoginResult
    {
        /// <summary>Null on success, the reason otherwise.</summary>
        string Error { get; }
        /// <summary>The answer's JSON as the SDK received it.</summary>
        string RawResult { get; }
        AccessToken AccessToken { get; }
    }

    internal class LoginResult : ILoginResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>Answers on the next frame, as the SDK does after its dialog: this device's user is signed in,
        /// and the raw answer carries the token and its expiry (Unix seconds, as a string).</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var token = new AccessToken { TokenString = "fb" + Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))) };
            string expires = DateTimeOffset.UtcNow.AddDays(60).ToUnixTimeSeconds().ToString();
            var result = new LoginResult { AccessToken = token, RawResult = JsonConvert.SerializeObject(new Dictionary<string, object>
                { { "access_token", token.TokenString }, { "expiration_timestamp", expires } }) };
            FBCallbackRunner.Later(() =>
            {
                AccessToken.CurrentAccessToken = token;
                callback(result);
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }

    /// <summary>Runs the SDK's answers on the next frame, on a hidden object that outlives scene loads.</summary>
    internal class FBCallbackRunner : MonoBehaviour
    {
        static FBCallbackRunner runner;
        readonly List<Action> pending = new List<Action>();

        internal static void Later(Action action)
        {
            if (runner == null)
            {
                var go = new GameObject("UnityFacebookSDKPlugin");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<FBCallbackRunner>();
            }
            runner.pending.Add(action);
        }

        void Update()
        {
            var actions = pending.ToArray();
            pending.Clear();
            foreach (var action in actions)
            {
                action();
            }
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>Objects become Dictionary&lt;string,object&gt;, arrays List&lt;object&gt;, whole numbers long,
        /// other numbers double; strings, bools and null as they are. Invalid JSON gives null.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                return Convert(JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JToken token)
        {
            switch (token == null ? JTokenType.Null : token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in (JObject)token) dict[p.Key] = Convert(p.Value);
                    return dict;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray)token) list.Add(Convert(item));
                    return list;
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.String: return token.Value<string>();
                default: return null;
            }
        }
    }
}

// A small working replacement for Firebase Remote Config (a server that can't be had here):
// defaults set by SetDefaults, FetchAsync completes with nothing new (no server), ActivateFetched,
// GetValue(key).StringValue answers the activated value, else the default, else "".
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }
    public class FirebaseApp
    {
        /// <summary>
        /// This stub always reports Available, whereas Firebase first checks, and may try to fix,
        /// the device's Google Play services.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.RemoteConfig
{
    public class ConfigInfo { public DateTime FetchTime { get; internal set; } }
    public struct ConfigValue { public string StringValue { get; internal set; } }

    public class FirebaseRemoteConfig
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        static readonly Dictionary<string, string> fetched = new Dictionary<string, string>();
        static readonly Dictionary<string, string> active = new Dictionary<string, string>();
        static FirebaseRemoteConfig()
        {
            UnityEngine.UnityHost.OnReset += () => { lock (gate) { defaults.Clear(); fetched.Clear(); active.Clear(); Info = new ConfigInfo(); } };
        }
        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (gate) foreach (var kv in values) defaults[kv.Key] = kv.Value?.ToString() ?? "";
        }
        /// <summary>No server is reachable: the fetch completes and brings nothing new.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            lock (gate) Info.FetchTime = DateTime.Now;
            return Task.CompletedTask;
        }
        public static bool ActivateFetched()
        {
            lock (gate)
            {
                // Nothing in this stub fills fetched, so this always returns false. Firebase
                // activates values it fetched from the server.
                if (fetched.Count == 0) return false;
                foreach (var kv in fetched) active[kv.Key] = kv.Value;
                fetched.Clear();
                return true;
            }
        }
        public static ConfigValue GetValue(string key)
        {
            lock (gate)
            {
                if (active.TryGetValue(key, out var v) || defaults.TryGetValue(key, out v)) return new ConfigValue { StringValue = v };
                return new ConfigValue { StringValue = "" };
            }
        }
    }
}

// Stand-in for Firebase Remote Config (Firebase.RemoteConfig). The "server" is a local JSON file,
// a flat object of key -> value, at FirebaseRemoteConfig.FetchFilePath. Fetched values count only
// after ActivateFetched; until then GetValue gives the defaults. FetchAsync returns a finished
// task, so a ContinueWith on it runs at once on the thread pool: the state is locked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }

    public enum FetchFailureReason { Invalid, Throttled, Error }

    public sealed class ConfigInfo
    {
        public DateTime FetchTime { get; internal set; }
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    /// <summary>A value as text ("" when the key has none); numbers are 0 when it is not one.</summary>
    public struct ConfigValue
    {
        public string StringValue { get; internal set; }

        public long LongValue { get { return (long)DoubleValue; } }

        public double DoubleValue
        {
            get
            {
                double value;
                return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
        }
    }

    public static class FirebaseRemoteConfig
    {
        private static readonly object gate = new object();
        private static Dictionary<string, string> defaults = new Dictionary<string, string>();
        private static Dictionary<string, string> active = new Dictionary<string, string>();
        private static Dictionary<string, string> fetched;
        private static ConfigInfo info = new ConfigInfo();
        private static string fetchFilePath;

        /// <summary>Default: remote_config.json under Application.persistentDataPath.</summary>
        public static string FetchFilePath
        {
            get { return fetchFilePath ?? Path.Combine(Application.persistentDataPath, "remote_config.json"); }
            set { fetchFilePath = value; }
        }

        public static ConfigInfo Info
        {
            get { lock (gate) return info; }
        }

        public static void SetDefaults(IDictionary<string, object> defaultValues)
        {
            lock (gate)
            {
                defaults = new Dictionary<string, string>();
                foreach (var pair in defaultValues)
                    defaults[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>No file, or not a JSON object: the task faults and Info says Failure / Error.</summary>
        public static Task FetchAsync()
        {
            var values = new Dictionary<string, string>();
            try
            {
                using (var document = JsonDocument.Parse(File.ReadAllText(FetchFilePath)))
                {
                    foreach (var property in document.RootElement.EnumerateObject())
                        values[property.Name] = property.Value.ToString();
                }
            }
            catch (Exception e)
            {
                lock (gate)
                    info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error };
                return Task.FromException(e);
            }
            lock (gate)
            {
                fetched = values;
                info = new ConfigInfo { FetchTime = DateTime.UtcNow, LastFetchStatus = LastFetchStatus.Success };
            }
            return Task.CompletedTask;
        }

        /// <summary>False when no fetched set is waiting.</summary>
        public static bool ActivateFetched()
        {
            lock (gate)
            {
                if (fetched == null)
                    return false;
                active = fetched;
                fetched = null;
                return true;
            }
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            lock (gate)
            {
                if (!active.TryGetValue(key, out value) && !defaults.TryGetValue(key, out value))
                    value = string.Empty;
            }
            return new ConfigValue { StringValue = value };
        }

        /// <summary>Test hook: no defaults, no fetched or active values, default file path.</summary>
        public static void ResetForTests()
        {
            lock (gate)
            {
                defaults = new Dictionary<string, string>();
                active = new Dictionary<string, string>();
                fetched = null;
                info = new ConfigInfo();
                fetchFilePath = null;
            }
        }
    }
}

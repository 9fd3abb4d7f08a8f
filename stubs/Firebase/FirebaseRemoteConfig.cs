// Stands in for the remote config service (Firebase.RemoteConfig): a fetch holds the values a test
// supplied (none otherwise), ActivateFetched makes them active, GetValue reads active, then defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        // Only tests set it: the values the next fetch brings; null means a fetch brings nothing.
        public static Dictionary<string, string> fetchedValuesForTest;

        static Dictionary<string, string> fetched, active;
        static Dictionary<string, string> defaults;

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            fetched = fetchedValuesForTest == null ? new Dictionary<string, string>() : new Dictionary<string, string>(fetchedValuesForTest);
            Debug.Log("RemoteConfig: fetched " + fetched.Count + " values");
            return Task.CompletedTask;
        }

        // False when no fetch is waiting to be activated.
        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            fetched = null;
            return true;
        }

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> pair in defaults)
                values[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            FirebaseRemoteConfig.defaults = values;
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            if (active != null && active.TryGetValue(key, out value)) return new ConfigValue(value);
            if (defaults != null && defaults.TryGetValue(key, out value)) return new ConfigValue(value);
            return new ConfigValue("");
        }
    }

    public struct ConfigValue
    {
        internal ConfigValue(string value) { StringValue = value; }
        public string StringValue { get; }
    }
}

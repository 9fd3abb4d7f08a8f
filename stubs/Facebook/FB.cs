// Stands in for the social SDK's app events (Facebook.Unity.FB.LogAppEvent): prints the event asked for.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string text = "FB: LogAppEvent " + logEvent;
            if (valueToSum.HasValue) text += " value=" + valueToSum.Value.ToString(CultureInfo.InvariantCulture);
            if (parameters != null)
                foreach (KeyValuePair<string, object> pair in parameters)
                    text += " " + pair.Key + "=" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            // Only prints; the real SDK sends the event to the platform's analytics.
            Debug.Log(text);
        }
    }
}

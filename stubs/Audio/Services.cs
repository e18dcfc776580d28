// Stand-in for UnityEngine.Assertions, UnityEngine.CrashLog and UnityEngine.Analytics: Assert is there for a
// `using` line only, crash reporting does nothing, and an analytics event prints one line through Engine.Log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string apiKey, string appVersion, string userIdentifier)
        {
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var values = eventData == null ? "" : string.Join(", ", eventData.Select(pair => pair.Key + "=" + pair.Value));
            Engine.Log("Analytics " + customEventName + " {" + values + "}");
            return AnalyticsResult.Ok;
        }
    }
}

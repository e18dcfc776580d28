// Stand-in for UnityEngine.Assertions, UnityEngine.CrashLog and UnityEngine.Analytics: assertions throw, crash
// reporting does nothing, and an analytics event prints one line through Engine.Log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception
    {
        public AssertionException(string message) : base(message)
        {
        }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new AssertionException(message ?? "Assertion failed");
            }
        }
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

// Stand-in for the publisher's SDK analytics: nothing is sent; every event call writes one line to
// the log with its parameters, e.g. "Analytics: Map {Clicks=Privacy_Policy}".
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace TabTale.Analytics
{
    public interface IAnalyticsService
    {
        void LogEvent(string eventName, Dictionary<string, object> parameters, bool timed = false);

        void EndLogEvent(string eventName, Dictionary<string, object> parameters);
    }

    public class AnalyticsService : IAnalyticsService
    {
        // The game time at which each timed event still running started.
        readonly Dictionary<string, float> m_Timed = new Dictionary<string, float>();

        public void LogEvent(string eventName, Dictionary<string, object> parameters, bool timed = false)
        {
            if (timed) m_Timed[eventName] = Time.time;
            Debug.Log("Analytics: " + eventName + " " + Format(parameters) + (timed ? " (timed start)" : string.Empty));
        }

        public void EndLogEvent(string eventName, Dictionary<string, object> parameters)
        {
            float start;
            string duration = m_Timed.TryGetValue(eventName, out start)
                ? ", " + (Time.time - start).ToString("0.###", CultureInfo.InvariantCulture) + " s" : string.Empty;
            m_Timed.Remove(eventName);
            Debug.Log("Analytics: " + eventName + " " + Format(parameters) + " (timed end" + duration + ")");
        }

        static string Format(Dictionary<string, object> parameters)
        {
            if (parameters == null) return "{}";
            return "{" + string.Join(", ", parameters.Select(p => p.Key + "=" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
        }
    }
}

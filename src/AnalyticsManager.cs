using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Receives the game's analytics events and writes each one as a log line.
/// </summary>
public class AnalyticsManager : Singleton<AnalyticsManager>
{
    public void FireAnalyticsEvent(string eventName, float? amount, Dictionary<string, object> parameters, int level = 0)
    {
        string values = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log("Analytics: " + eventName + " amount " + (amount?.ToString() ?? "none") + " {" + values + "} level " + level);
    }
}

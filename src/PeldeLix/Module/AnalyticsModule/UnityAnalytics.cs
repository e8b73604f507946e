/*
 * Unity Analytics provider: it is ready whenever Analytics is enabled, needs no setup and forwards
 * each event as a custom event.
 */
using PeldeLix.Tools.Extensions;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace PeldeLix.Module.AnalyticsModule
{
    public class UnityAnalytics : IAnalyticsProvider
    {
        public UnityAnalytics()
        {
        }

        public bool IsReady => UnityEngine.Analytics.Analytics.enabled;

        public void Init()
        {
        }

        public void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            UnityEngine.Analytics.Analytics.CustomEvent(key, parameters);
        }
    }
}

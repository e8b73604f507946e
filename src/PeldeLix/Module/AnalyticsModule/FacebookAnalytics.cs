/*
 * Facebook App Events provider: readiness follows the SDK's initialisation, which FbWraper.Init
 * starts, and events are logged with no value to sum.
 */
using PeldeLix.Tools.Facebook;
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using PeldeLix.Tools.Extensions;
using PeldeLix.Tools.Unity;

namespace PeldeLix.Module.AnalyticsModule
{
    public class FacebookAnalytics : IAnalyticsProvider
    {
        public FacebookAnalytics()
        {
        }

        public bool IsReady => FB.IsInitialized;

        public void Init()
        {
            FbWraper.Init();
        }

        public void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            FB.LogAppEvent(key, null, parameters);
        }
    }
}

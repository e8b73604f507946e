/*
 * A Unity component that owns the Tenjin client used for purchase transactions; it always reports
 * ready and ignores generic events.
 */
using System.Collections.Generic;
using PeldeLix.Tools.Extensions;
using PeldeLix.Tools.Unity;
using UnityEngine;

namespace PeldeLix.Module.AnalyticsModule
{
    public class TenjinProvider : MonoBehaviour, IAnalyticsProvider
    {
        public bool IsReady => true;


        private static readonly string API_KEY = "YOUR_TENJIN_API_KEY";

        public BaseTenjin TenjinInstance;

        /// <summary>
        /// Connects as soon as the component is added, so a transaction can be sent at once.
        /// </summary>
        void Awake()
        {
            TenjinInstance = Tenjin.getInstance(API_KEY);
            TenjinInstance.Connect();
        }

        void IAnalyticsProvider.Init()
        {
        }

        public void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
        }

        /// <summary>
        /// Unity calls this with false on resume, so the client is fetched and connected again each
        /// time the app comes back to the foreground.
        /// </summary>
        void OnApplicationPause (bool pause) 
        {	
            if(!pause)
            {
                TenjinInstance = Tenjin.getInstance(API_KEY);
                TenjinInstance.Connect();
            }
        }
    }
}

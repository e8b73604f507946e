using System.Collections.Generic;

namespace PeldeLix.Module.AnalyticsModule
{
    /// <summary>
    /// An analytics service behind AnalyticsCenter, which sends events only once every provider
    /// is ready.
    /// </summary>
    public interface IAnalyticsProvider
    {
        bool IsReady { get; }

        void Init();
        void SendEvent(string key, Dictionary<string, object> parameters = null);
    }
}

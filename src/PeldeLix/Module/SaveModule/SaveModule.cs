/*
 * Base for saved player data. Each module converts itself to JSON for the data cache and back
 * again. The cache delay, time unit and logout flag are fixed at construction.
 */
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;
using System;

namespace PeldeLix.Module.SaveModule
{
    public abstract class SaveModule : JSONBasedClass
    {
        private long Delay;
        private TIME_UNIT TimeUnit;
        private bool KeepOnLogout;

        protected SaveModule(long delay, TIME_UNIT timeUnit, bool keepOnLogout)
        {
            Delay = delay;
            TimeUnit = timeUnit;
            KeepOnLogout = keepOnLogout;
            // Reset is virtual and runs here, before the subclass constructor body, so a subclass
            // Reset must not rely on state that body sets.
            this.Reset();
        }

        public virtual void Reset()
        {

        }

        protected void Save()
        {
            PlayerSaves.Instance.Cache(this);
        }

        public void Restore(string key, bool forceReset)
        {
            JSONObject json = DataCache.GetJSONObject(key, forceReset);
            if(json == null)
            {
                return;
            }
            // A null lookup leaves the current state alone. Otherwise Reset runs first, so Init
            // starts from defaults instead of adding to old data.
            this.Reset();
            Init(json);
        }

        public void Cache(string key)
        {
            DataCache.CacheJSONObject(this.ToJSON(), key, Delay, TimeUnit, KeepOnLogout);
        }

        public abstract void Init(JSONObject json);

        public abstract JSONObject ToJSON();

        public string GetPageIndex(string pageIndexKey)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Saves a single no-ads flag under the noads key. Reset, which the base constructor calls, starts
 * it at false.
 */
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;

namespace PeldeLix.Module.SaveModule
{
    public class IAPModule : SaveModule
    {
        public bool NoAds;
        /// <summary>
        /// Passes the same delay, unit and logout setting as ScoreModule.
        /// </summary>
        public IAPModule() : base(-1, TIME_UNIT.Seconds, false)
        {
        }

        public override void Init(JSONObject json)
        {
            NoAds = json["noads"].AsBool;
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject()
            {
                {"noads", this.NoAds }
            };
        }

        public override void Reset()
        {
            base.Reset();
            NoAds = false;
        }
    }
}

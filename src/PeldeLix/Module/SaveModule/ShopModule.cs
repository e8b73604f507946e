/*
 * Tracks which shop items are unlocked and which single one is active, and stores them as JSON. An
 * item can become active only after it has been unlocked. Reset runs in the base constructor and
 * before each restore, and leaves an empty list with no active item.
 */
using System.Collections.Generic;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;

namespace PeldeLix.Module.SaveModule
{
    public class ShopModule : SaveModule
    {
        public ShopModule() : base(-1, TIME_UNIT.Milliseconds, false)
        {
        }

        public string Activated { get { return this.activeElement; } }

        private string activeElement;
        private List<string> unlockedElements;

        public bool IsActive(string id)
        {
            if (this.activeElement == null)
            {
                return false;
            }
            return this.activeElement.Equals(id);
        }

        public bool IsUnlocked(string id)
        {
            if(this.unlockedElements == null || this.unlockedElements.Count == 0)
            {
                return false;
            }
            return this.unlockedElements.Contains(id);
        }

        /// <summary>
        /// Adding an id that is already present does nothing, so each id appears in the list only
        /// once.
        /// </summary>
        public void Unlock(string id)
        {
            if (this.unlockedElements.Contains(id))
            {
                return;
            }
            this.unlockedElements.Add(id);
        }

        /// <summary>
        /// Ids that are not unlocked are ignored and leave the current active item unchanged.
        /// </summary>
        public void Activate(string id)
        {
            if (!this.unlockedElements.Contains(id))
            {
                return;
            }
            this.activeElement = id;
        }

        public override void Reset()
        {
            base.Reset();

            activeElement = null;

            unlockedElements = new List<string>();
        }

        /// <summary>
        /// Adds to the list Reset created instead of replacing it, relying on Restore calling Reset
        /// first.
        /// </summary>
        public override void Init(JSONObject json)
        {
            activeElement = json["active_element"].AsString;
            JSONArray array = json["unlocked_elements"].AsArray;
            foreach(JSONNode node in array.Children)
            {
                unlockedElements.Add(node.AsString);
            }
        }

        /// <summary>
        /// Empty values are left out. Example: with a and b unlocked and a active, the object holds
        /// active_element a and unlocked_elements [a, b]; a fresh module gives an empty object.
        /// </summary>
        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            if(activeElement != null)
            {
                json.Add("active_element", activeElement);
            }
            if(unlockedElements != null && unlockedElements.Count > 0)
            {
                JSONArray array = new JSONArray();
                foreach(string e in unlockedElements)
                {
                    array.Add(e);
                }
                json.Add("unlocked_elements", array);
            }
            return json;
        }
    }
}

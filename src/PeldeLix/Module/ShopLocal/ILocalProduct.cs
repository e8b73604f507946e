/*
 * Describes a shop item asset whose unlock and active state are kept in the shared ShopModule from
 * the player saves.
 */
using PeldeLix.Module.SaveModule;
using System;
using UnityEngine;

namespace PeldeLix.Module.ShopLocal
{
    [Serializable]
    public abstract class ILocalProduct : ScriptableObject
    {
        public string Id;
        public Sprite Icon;
        public string Name;
        public string Descritption;
        [SerializeField]
        private bool DefaultActivation;

        /// <summary>
        /// Static, so every product shares one module. Init must run before any state property is
        /// read.
        /// </summary>
        protected static ShopModule module;

        public void Init()
        {
            if (module == null)
            {
                module = PlayerSaves.Instance.GetModule<ShopModule>(PlayerSaves.SHOPMODULE_KEY);
            }
        }

        /// <summary>
        /// A product with DefaultActivation is unlocked the first time this is read, if it is not
        /// unlocked already.
        /// </summary>
        public bool IsUnlocked
        {
            get {
                if(DefaultActivation && !module.IsUnlocked(Id))
                {
                    this.Unlock();
                }
                return module.IsUnlocked(Id); }
        }

        public bool IsActivated
        {
            get { return module.IsActive(Id); }
        }

        public virtual void Unlock()
        {
            module.Unlock(this.Id);
        }

        public virtual void Activate()
        {
            module.Activate(this.Id);
        }
    }
}

/*
 * Keeps a singleton registry of save modules keyed by string, makes sure a shop module is
 * registered, and moves module data between the local cache and optional server routes. Init must
 * run before Instance is used, and the routes are set only by the first Init call, since later
 * calls return early. Cache and Restore give each module a key built from USER_DATA and the module
 * key. Pull loads the response data into the modules by key and then caches them all, while Push
 * sends every module's JSON under user_data.
 */
using PeldeLix.Libs.JSON;
using PeldeLix.API;
using PeldeLix.API.NET;
using PeldeLix.Module.Cache;
using RSG;
using System;
using System.Collections.Generic;


namespace PeldeLix.Module.SaveModule
{
    public class PlayerSaves
    {
        public static PlayerSaves Instance { get; private set; }
        public static readonly string SHOPMODULE_KEY = "shop_module";
        private static readonly string KEY_CACHE = "USER_DATA";
        Dictionary<string, SaveModule> modules;
        private string pullRoute;
        private string pushRoute;

        private PlayerSaves()
        {
            // DataCache is initialized before any module can cache or restore.
            DataCache.Initialize();
            modules = new Dictionary<string, SaveModule>();
        }

        public static void Init ()
        {
            if (Instance != null)
                return;

            Instance = new PlayerSaves();
        }

        /// <summary>
        /// Iniciates the module. This needs to be called before using any other method
        /// </summary>
        public static void Init(Dictionary<string, SaveModule> modules, string pullRoute = null, string pushRoute = null)
        {
            if (Instance != null)
                return;

            // Creates the instance, so modules and routes passed to any later call are ignored
            // because of the early return above.
            Init();

            Instance.pullRoute = pullRoute;
            Instance.pushRoute = pushRoute;

            foreach (var entry in modules)
                Instance.AddModule(entry.Key, entry.Value);

            bool hasShopModule = false;
            // Only the first ShopModule found is considered. If it sits under another key, it is
            // moved to shop_module, replacing whatever module held that key. The loop breaks right
            // after the change, so enumeration does not continue over the modified dictionary.
            foreach (var entry in Instance.modules)
            {
                if (entry.Value is ShopModule)
                {
                    hasShopModule = true;
                    if (!entry.Key.Equals(SHOPMODULE_KEY))
                    {
                        Instance.modules.Remove(entry.Key);
                        Instance.modules[SHOPMODULE_KEY] = entry.Value;
                    }
                    break;
                }
            }

            // Without a supplied ShopModule, a new one is added under shop_module, unless that key
            // is already taken by another module.
            if (!hasShopModule)
                Instance.AddModule(SHOPMODULE_KEY, new ShopModule());
        }

        /// <summary>
        /// Adds a save module to the PlayerSaves instance
        /// </summary>
        /// <param name="key">The module key</param>
        /// <param name="module">The module to save</param>
        public PlayerSaves AddModule(string key, SaveModule module)
        {
            // An existing key keeps its module, and returning this lets calls be chained.
            if (!modules.ContainsKey(key))
                modules.Add(key, module);

            return this;
        }

        /// <summary>
        /// Returns null both for a missing key and when the stored module is not a T.
        /// </summary>
        public T GetModule<T>(string key) where T : SaveModule
        {
            SaveModule m;
            if (modules.TryGetValue(key, out m))
                return m as T;

            return null;
        }

        IPromise<APIResponse> Pull()
        {
            if (pullRoute == null)
                return Promise<APIResponse>.Rejected(new Exception("No pull route definied."));

            // The pull request sends no body. Its response data goes to Init(JSONObject), which
            // reloads and caches the matching modules before the promise resolves with the raw
            // response.
            return Request.Post(pullRoute, null, true)
                .Then(response =>
                {
                    var data = response.Data;
                    this.Init(data);
                    return response;
                });
        }

        IPromise<APIResponse> Push()
        {
            if (pushRoute == null)
                return Promise<APIResponse>.Rejected(new Exception("No push route definied."));

            JSONObject data = new JSONObject();
            data.Add("user_data", ToJSON());

            return Request.Post(pushRoute, data, true);
        }

        public void Reset(string key)
        {
            SaveModule m;
            if (modules.TryGetValue(key, out m))
                m.Reset();
        }

        /// <summary>
        /// For example, key shop_module gives USER_DATA_shop_module.
        /// </summary>
        public string GetCacheKey (string key)
        {
            return KEY_CACHE + "_" + key;
        }

        /// <summary>
        /// Saves all the modules locally
        /// </summary>
        public void Cache ()
        {
            foreach (var module in modules)
                module.Value.Cache(GetCacheKey(module.Key));
        }

        /// <summary>
        /// Saves a single module
        /// </summary>
        public void Cache (SaveModule module)
        {
            // Searches by value to find the key the module is cached under, and a module that is
            // not registered is ignored.
            if (!modules.ContainsValue(module))
                return;

            foreach (var m in modules)
            {
                if (m.Value.Equals(module))
                {
                    m.Value.Cache(GetCacheKey(m.Key));
                    break;
                }
            }
        }

        public void Restore (bool forceReset = false)
        {
            // forceReset is passed unchanged to each module's Restore.
            foreach (string key in modules.Keys)
                Restore(key, forceReset);
        }

        public void Restore(string key, bool forceReset)
        {
            if (modules.ContainsKey(key))
            {
                modules[key].Restore(GetCacheKey(key), forceReset);
            }
        }

        /// <summary>
        /// Only keys present both in the data and in modules are loaded, and each such module
        /// receives its own entry.
        /// </summary>
        void Init(JSONObject json)
        {
            foreach (string key in json.Keys)
            {
                if (modules.ContainsKey(key))
                {
                    // Each matching module is reset before Init loads its entry, and keys in the
                    // data without a registered module are skipped.
                    modules[key].Reset();
                    modules[key].Init(json[key].AsObject);
                }
            }

            // Caches every module, including those that had no entry in the data.
            this.Cache();
        }

        JSONObject ToJSON()
        {
            JSONObject data = new JSONObject();

            // Each registered module adds one entry under its key, the shape Init(JSONObject)
            // reads back.
            foreach (var module in modules)
                data.Add(module.Key, module.Value.ToJSON());

            return data;
        }
    }
}

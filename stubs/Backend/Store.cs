// Stand-in for the game's backend server: its database (data.json) and the players, sessions and products kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend
{
    public class Store
    {
        readonly Dictionary<string, JsonObject> users = new Dictionary<string, JsonObject>();
        readonly Dictionary<string, string> devices = new Dictionary<string, string>();

        public Store(JsonObject data)
        {
            Data = data;
        }

        public JsonObject Data { get; }

        public static string Now()
        {
            return DateTime.UtcNow.ToString("o");
        }

        #region Account
        /// <summary>The device's anonymous account (made on its first call) with a session for it.</summary>
        public JsonObject CreateAnonymous(Call call)
        {
            string deviceId = call.Required("deviceId");
            bool newUser = !devices.TryGetValue(deviceId, out string id);
            if (newUser)
            {
                id = "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
                devices[deviceId] = id;
                NewUser(id, call.Text("language"));
            }
            return new JsonObject { ["id"] = id, ["token"] = Token(id), ["now"] = Now(), ["isAnonymous"] = true, ["new_user"] = newUser };
        }

        /// <summary>
        /// The player whose session the request carries. A token is the signature of the player's id, so a
        /// session outlives a restart of this server (the player then starts again from the data's new user).
        /// </summary>
        public JsonObject UserOf(Call call)
        {
            string id = call.Text("id");
            string token = call.Text("token");
            if (null == id || token != Token(id))
                throw new Refused(403, "Invalid session.");
            return users.TryGetValue(id, out JsonObject user) ? user : NewUser(id, call.Text("language"));
        }

        public JsonObject Profile(JsonObject user)
        {
            return new JsonObject
            {
                ["id"] = (string)user["id"],
                ["name"] = (string)user["name"],
                ["slug"] = (string)user["id"],
                ["isAnonymous"] = true,
                ["language"] = (string)user["language"],
                ["coins"] = (int)user["coins"],
                ["best_score"] = (int)user["best_score"],
                ["not_seen"] = 0,
                ["friendship_friends"] = user["friends"].AsArray().Count,
                ["picture_url"] = "http://{host}/media/128/128/" + user["id"] + ".png"
            };
        }

        JsonObject NewUser(string id, string language)
        {
            JsonObject user = Data["new_user"].DeepClone().AsObject();
            user["id"] = id;
            user["name"] = "Guest " + (users.Count + 1);
            user["language"] = language ?? "en";
            user["owned"] = new JsonObject();
            users[id] = user;
            return user;
        }

        string Token(string id)
        {
            byte[] key = Encoding.UTF8.GetBytes((string)Data["token_secret"]);
            return Convert.ToHexString(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
        }
        #endregion

        #region Public
        /// <summary>Up to limit names of the list, leaving out those in exclude (a name or an array) and those starting with excludePrefix.</summary>
        public JsonObject Usernames(Call call)
        {
            JsonNode exclude = call.Field("exclude");
            HashSet<string> excluded = exclude is JsonArray array
                ? new HashSet<string>(array.Select(name => (string)name))
                : new HashSet<string> { call.Text("exclude") };
            string prefix = call.Text("excludePrefix");
            IEnumerable<string> names = Data["usernames"].AsArray().Select(name => (string)name)
                .Where(name => !excluded.Contains(name) && (string.IsNullOrEmpty(prefix) || !name.StartsWith(prefix, StringComparison.Ordinal)))
                .Take(Math.Max(0, call.Int("limit", 20)));
            return new JsonObject { ["usernames"] = new JsonArray(names.Select(name => (JsonNode)name).ToArray()) };
        }

        /// <summary>The applications of the organisations whose name starts with prefix.</summary>
        public JsonObject Hub(Call call)
        {
            string prefix = call.Text("prefix") ?? string.Empty;
            return new JsonObject
            {
                ["applications"] = Clones(Data["applications"].AsArray()
                    .Where(app => ((string)app["organization"]["name"]).StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
            };
        }

        /// <summary>The first other application that has a media of the asked format.</summary>
        public JsonObject CrossPromotion(Call call)
        {
            string format = call.Required("format");
            JsonNode app = Data["applications"].AsArray()
                .FirstOrDefault(a => (string)a["slug"] != call.Slug && null != a["cross_promotion"]["medias"][format]);
            if (null == app)
                throw new Refused(404, "No promotion for format " + format + ".");
            return new JsonObject { ["application"] = app.DeepClone() };
        }

        public JsonObject Configuration(Call call)
        {
            string key = call.Required("key");
            JsonNode configuration = Data["configurations"][key];
            if (null == configuration)
                throw new Refused(404, "No configuration " + key + ".");
            return new JsonObject { ["configuration"] = configuration.DeepClone() };
        }
        #endregion

        #region Ranks
        /// <summary>
        /// The page after the cursor page_index (the page_index of the last line received) of the leaderboard:
        /// the data's players and this server's, or only the player and their friends; with the player's own line.
        /// </summary>
        public JsonObject Ranks(Call call, JsonObject user, bool friends)
        {
            IEnumerable<JsonObject> lines = Data["leaderboard"].AsArray().Select(line => line.DeepClone().AsObject())
                .Concat(users.Values.Select(other => new JsonObject
                {
                    ["user_id"] = (string)other["id"],
                    ["username"] = (string)other["name"],
                    ["best_score"] = (int)other["best_score"]
                }));
            if (friends)
            {
                HashSet<string> ids = new HashSet<string>(user["friends"].AsArray().Select(id => (string)id)) { (string)user["id"] };
                lines = lines.Where(line => ids.Contains((string)line["user_id"]));
            }
            List<JsonObject> ranked = lines.OrderByDescending(line => (int)line["best_score"])
                .ThenBy(line => (string)line["user_id"], StringComparer.Ordinal).ToList();
            for (int i = 0; i < ranked.Count; i++)
            {
                ranked[i]["rank"] = i + 1;
                ranked[i]["page_index"] = (i + 1).ToString();
            }
            int after = int.TryParse(call.Text("page_index"), out int cursor) ? cursor : 0;
            return new JsonObject
            {
                ["ranks"] = Clones(ranked.Skip(Math.Max(0, after)).Take((int)Data["rank_page_size"])),
                ["my_rank"] = ranked.First(line => (string)line["user_id"] == (string)user["id"]).DeepClone()
            };
        }
        #endregion

        #region Shop
        public JsonObject AllProducts(JsonObject user)
        {
            return new JsonObject { ["products"] = ByCategory(Products(), user) };
        }

        public JsonObject OneProduct(Call call)
        {
            return new JsonObject { ["product"] = ProductJson(FindProduct(call), null) };
        }

        /// <summary>The category's products, or only those of the asked level.</summary>
        public JsonObject Category(Call call, bool byLevel)
        {
            string category = KnownCategory(call);
            int level = byLevel ? call.Int("level", 0) : 0;
            IEnumerable<JsonObject> products = Products()
                .Where(p => (string)p["category_id"] == category && (!byLevel || (int)p["level"] == level));
            return new JsonObject { ["product"] = new JsonArray(products.Select(p => (JsonNode)ProductJson(p, null)).ToArray()) };
        }

        public JsonObject Mine(JsonObject user)
        {
            return new JsonObject { ["products"] = ByCategory(Products().Where(p => null != Owned(user, p)), user) };
        }

        public JsonObject MineCategory(Call call, JsonObject user, bool activatedOnly)
        {
            string category = KnownCategory(call);
            IEnumerable<JsonObject> products = Products().Where(p => (string)p["category_id"] == category && null != Owned(user, p)
                && (!activatedOnly || (bool)Owned(user, p)["activated"]));
            return new JsonObject { ["product"] = new JsonArray(products.Select(p => (JsonNode)ProductJson(p, user)).ToArray()) };
        }

        /// <summary>
        /// Buys quantity of a product with coins (price_coins) or premium (price_app), refused when the player
        /// lacks them; a product that is not consumable is owned once.
        /// </summary>
        public JsonObject Buy(Call call, JsonObject user)
        {
            JsonObject product = FindProduct(call);
            int quantity = Math.Max(1, call.Int("quantity", 1));
            string currency = call.Text("currency");
            if (currency != "coins" && currency != "premium")
                throw new Refused(400, "Unknown currency " + currency + ".");
            int price = (int)product[currency == "coins" ? "price_coins" : "price_app"] * quantity;
            bool consumable = CategoryType(product) == "CONSUMABLE";
            JsonObject owned = Owned(user, product);
            if (null != owned && !consumable)
                throw new Refused(403, "Product already owned.");
            if ((int)user[currency] < price)
                throw new Refused(403, "Not enough " + currency + ".");
            user[currency] = (int)user[currency] - price;
            if (null == owned)
            {
                owned = new JsonObject { ["quantity"] = 0, ["activated"] = false };
                user["owned"][Key(product)] = owned;
            }
            owned["quantity"] = consumable ? (int)owned["quantity"] + quantity : 1;
            return new JsonObject { ["product"] = ProductJson(product, user), ["coins"] = (int)user["coins"], ["premium"] = (int)user["premium"] };
        }

        /// <summary>Activates an owned product of an ACTIVABLE category, deactivating the others of its category.</summary>
        public JsonObject Activate(Call call, JsonObject user)
        {
            JsonObject product = FindProduct(call);
            JsonObject owned = Owned(user, product) ?? throw new Refused(403, "Product not owned.");
            if (CategoryType(product) != "ACTIVABLE")
                throw new Refused(403, "Product can't be activated.");
            foreach (JsonObject other in Products().Where(p => (string)p["category_id"] == (string)product["category_id"]))
            {
                if (null != Owned(user, other))
                    Owned(user, other)["activated"] = false;
            }
            owned["activated"] = true;
            return new JsonObject { ["product"] = ProductJson(product, user) };
        }

        /// <summary>Uses one of an owned product of a CONSUMABLE category.</summary>
        public JsonObject Use(Call call, JsonObject user)
        {
            JsonObject product = FindProduct(call);
            JsonObject owned = Owned(user, product) ?? throw new Refused(403, "Product not owned.");
            if (CategoryType(product) != "CONSUMABLE")
                throw new Refused(403, "Product can't be used.");
            if ((int)owned["quantity"] <= 0)
                throw new Refused(403, "No product left.");
            owned["quantity"] = (int)owned["quantity"] - 1;
            return new JsonObject { ["product"] = ProductJson(product, user) };
        }

        IEnumerable<JsonObject> Products()
        {
            return Data["products"].AsArray().Select(p => p.AsObject());
        }

        JsonObject FindProduct(Call call)
        {
            string category = call.Required("category_id");
            string id = call.Required("product_id");
            return Products().FirstOrDefault(p => (string)p["category_id"] == category && (string)p["product_id"] == id)
                ?? throw new Refused(404, "No product " + category + "/" + id + ".");
        }

        string KnownCategory(Call call)
        {
            string category = call.Required("category_id");
            if (null == Data["categories"][category])
                throw new Refused(404, "No category " + category + ".");
            return category;
        }

        string CategoryType(JsonObject product)
        {
            return (string)Data["categories"][(string)product["category_id"]]["type"];
        }

        static string Key(JsonObject product)
        {
            return product["category_id"] + "/" + product["product_id"];
        }

        static JsonObject Owned(JsonObject user, JsonObject product)
        {
            return user["owned"][Key(product)]?.AsObject();
        }

        /// <summary>A product as the SDK reads it, with its category and, for a player, what they own of it.</summary>
        JsonObject ProductJson(JsonObject product, JsonObject user)
        {
            JsonObject json = product.DeepClone().AsObject();
            JsonObject category = Data["categories"][(string)product["category_id"]].DeepClone().AsObject();
            category["category_id"] = (string)product["category_id"];
            json["category"] = category;
            if (null != user)
            {
                JsonObject owned = Owned(user, product);
                json["ownership"] = null != owned;
                json["quantity"] = null == owned ? 0 : (int)owned["quantity"];
                json["activated"] = null != owned && (bool)owned["activated"];
            }
            return json;
        }

        JsonObject ByCategory(IEnumerable<JsonObject> products, JsonObject user)
        {
            JsonObject result = new JsonObject();
            foreach (JsonObject product in products)
            {
                string category = (string)product["category_id"];
                if (null == result[category])
                    result[category] = new JsonArray();
                result[category].AsArray().Add(ProductJson(product, user));
            }
            return result;
        }
        #endregion

        static JsonArray Clones(IEnumerable<JsonNode> nodes)
        {
            return new JsonArray(nodes.Select(node => node.DeepClone()).ToArray());
        }
    }
}

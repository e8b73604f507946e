// Stand-in for the game's backend server: the routes the SDK posts, answered from data.json and in-memory state.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public static class Server
    {
        public const int DefaultPort = 5080;

        /// <summary>Usage: Backend [port]. Listens on 127.0.0.1 until stopped.</summary>
        public static void Main(string[] args)
        {
            WebApplication app = Start(args.Length > 0 ? int.Parse(args[0]) : DefaultPort);
            Console.WriteLine("Backend stand-in listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }

        /// <summary>
        /// Starts a backend with fresh state on 127.0.0.1:port (0 picks a free port, which app.Urls then
        /// names). Dispose the answer to stop it.
        /// </summary>
        public static WebApplication Start(int port)
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();
            app.Urls.Add("http://127.0.0.1:" + port);
            Map(app, new Store(JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject()));
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static void Map(WebApplication app, Store store)
        {
            // Ping (SDK.Ping posts to the server's root).
            Post(app, store, "/", false, (call, user) => new JsonObject { ["now"] = Store.Now() });

            Post(app, store, "/{slug}/user/create/anonymous", false, (call, user) => store.CreateAnonymous(call));
            Post(app, store, "/{slug}/user/get/me", true, (call, user) => new JsonObject { ["user"] = store.Profile(user) });
            Post(app, store, "/{slug}/public/user/get/usernames", false, (call, user) => store.Usernames(call));
            Post(app, store, "/{slug}/application/get/hub", false, (call, user) => store.Hub(call));
            Post(app, store, "/{slug}/public/cross_promotion/get", false, (call, user) => store.CrossPromotion(call));
            Post(app, store, "/{slug}/rank/get/global", true, (call, user) => store.Ranks(call, user, false));
            Post(app, store, "/{slug}/rank/get/friends", true, (call, user) => store.Ranks(call, user, true));
            Post(app, store, "/{slug}/liveops/get/configuration", false, (call, user) => store.Configuration(call));

            Post(app, store, "/{slug}/shop/product/get/all", false, (call, user) => store.AllProducts(null));
            Post(app, store, "/{slug}/shop/product/get/all/ownership", true, (call, user) => store.AllProducts(user));
            Post(app, store, "/{slug}/shop/product/get/one", false, (call, user) => store.OneProduct(call));
            Post(app, store, "/{slug}/shop/product/get/category", false, (call, user) => store.Category(call, false));
            Post(app, store, "/{slug}/shop/product/get/category/level", false, (call, user) => store.Category(call, true));
            Post(app, store, "/{slug}/shop/product/get/mine", true, (call, user) => store.Mine(user));
            Post(app, store, "/{slug}/shop/product/get/mine/category", true, (call, user) => store.MineCategory(call, user, false));
            Post(app, store, "/{slug}/shop/product/get/mine/category/activated", true, (call, user) => store.MineCategory(call, user, true));
            Post(app, store, "/{slug}/shop/product/buy", true, (call, user) => store.Buy(call, user));
            Post(app, store, "/{slug}/shop/product/activate", true, (call, user) => store.Activate(call, user));
            Post(app, store, "/{slug}/shop/product/use", true, (call, user) => store.Use(call, user));

            app.MapGet("/media/{width:int}/{height:int}/{name}", (int width, int height) =>
                Results.Bytes(Media.BlankPng(Math.Clamp(width, 1, 4096), Math.Clamp(height, 1, 4096)), "image/png"));
            app.MapGet("/bundles/{name}", (string name) =>
            {
                JsonArray assets = store.Data["bundles"][name]?.AsArray();
                return null == assets ? Results.NotFound() : Results.Bytes(Media.Bundle(assets), "application/zip");
            });
        }

        /// <summary>
        /// A POST route answering the {status, data, errors} envelope (always HTTP 200, as the SDK reads
        /// failures from the envelope). A route that needs a session refuses a request whose id and token
        /// do not match; a Refused thrown by the handler becomes the failure answer.
        /// </summary>
        static void Post(WebApplication app, Store store, string pattern, bool needsSession, Func<Call, JsonObject, JsonObject> handler)
        {
            app.MapPost(pattern, async (HttpContext context) =>
            {
                Call call = new Call(context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : FormCollection.Empty,
                    context.Request.RouteValues["slug"] as string);
                JsonObject answer = new JsonObject { ["status"] = 1, ["data"] = null, ["errors"] = new JsonArray() };
                lock (store)
                {
                    try
                    {
                        answer["data"] = handler(call, needsSession ? store.UserOf(call) : null);
                    }
                    catch (Refused refused)
                    {
                        answer["status"] = 0;
                        answer["data"] = new JsonObject();
                        answer["errors"] = new JsonArray(new JsonObject { ["code"] = refused.Code, ["message"] = refused.Message });
                    }
                }
                // Addresses in the data point at this server, whichever host and port it runs on.
                return Results.Content(answer.ToJsonString().Replace("{host}", context.Request.Host.Value), "application/json");
            });
        }
    }

    /// <summary>A request's form fields, each value a JSON text (the SDK sends JSONNode.Stringified).</summary>
    public class Call
    {
        readonly IFormCollection form;

        public Call(IFormCollection form, string slug)
        {
            this.form = form;
            Slug = slug;
        }

        public string Slug { get; }

        public JsonNode Field(string key)
        {
            if (!form.TryGetValue(key, out var values))
                return null;
            try
            {
                return JsonNode.Parse(values.ToString());
            }
            catch (JsonException)
            {
                return JsonValue.Create(values.ToString());
            }
        }

        public string Text(string key)
        {
            JsonNode node = Field(key);
            return node is JsonValue value && value.TryGetValue(out string text) ? text : node?.ToJsonString();
        }

        public int Int(string key, int fallback)
        {
            string text = Field(key)?.ToString();
            return int.TryParse(text, out int number) ? number : fallback;
        }

        public string Required(string key)
        {
            string text = Text(key);
            if (string.IsNullOrEmpty(text))
                throw new Refused(400, "Missing field " + key + ".");
            return text;
        }
    }

    /// <summary>A refusal answered as {status: 0, errors: [{code, message}]}.</summary>
    public class Refused : Exception
    {
        public Refused(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; }
    }
}

/*
 * Tests the backend client: anonymous sign-in and keeping the session across runs, request errors,
 * ping, random usernames, user JSON round-trips with profile pictures, and the signed-in user's
 * private fields. Json parses text into an object for the constructors and requests. Tests clear
 * the SDK singleton by reflection and restart to check what is kept.
 */
using System;
using PeldeLix.API;
using PeldeLix.API.Model;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;
using PeldeLix.Module.IOTools;
using UnityEngine;
using Xunit;

public class SdkBackendTests
{
    public SdkBackendTests() { Sdk.Fresh(); }

    static JSONObject Json(string text) => JSONNode.Parse(text).AsObject;

    [Fact]
    public void TheFirstInitSignsInAnonymouslyAndLaterRunsKeepTheSession()
    {
        // The first Init reports a new user with an open anonymous session. Its id and device id
        // are kept for the checks after a restart.
        Assert.True(Sdk.Settle(SDK.Instance.Init()).IsNewUser);
        var session = SDK.Instance.Account.Session;
        Assert.True(session.IsOpen && session.IsAnonymous);
        string id = session.Id, device = session.DeviceId;
        // A later Init answers the canned valid login: a success with empty data.
        var valid = Sdk.Settle(SDK.Instance.Init());
        Assert.True(valid.IsSuccess);
        Assert.Equal(0, valid.Data.Count);

        Sdk.Restart();
        Sdk.Clear(typeof(SDK), "instance");
        // After a restart with a cleared singleton, Init is not new and restores the same id and
        // device. ReloadMyself returns that same id.
        Assert.False(Sdk.Settle(SDK.Instance.Init()).IsNewUser);
        Assert.Equal(id, SDK.Instance.Account.Session.Id);
        Assert.Equal(device, SDK.Instance.Account.Session.DeviceId);
        Assert.Equal(id, Sdk.Settle(SDK.Instance.Account.ReloadMyself()).Id);

        // After ClearCache the cached score reads the missing-key default of -1. A later restart
        // still restores the same session id.
        DataCache.CacheValue(5, "score");
        Host.Step(0.01f);
        SDK.Instance.ClearCache();
        Assert.Equal(-1, DataCache.GetInt("score"));
        Sdk.Restart();
        Sdk.Clear(typeof(SDK), "instance");
        Sdk.Settle(SDK.Instance.Init());
        Assert.Equal(id, SDK.Instance.Account.Session.Id);
    }

    [Fact]
    public void RequestsWaitForSignInAndRejectWithTheBackendsCodeAndMessage()
    {
        // No Init is called first, yet the request answers with the session's own user id.
        var me = Sdk.Settle(Request.Post("/user/get/me"));
        Assert.Equal(SDK.Instance.Account.Session.Id, (string)me.Data["user"]["id"]);

        // A backend error rejects with the backend's status (404) and message. An unknown route
        // rejects with another exception type.
        var missing = Assert.IsType<PeldeLixError>(Sdk.Fails(Request.Post("/shop/product/get/one", Json("{\"category_id\":\"cars\",\"product_id\":\"nope\"}"))));
        Assert.Equal(404, (int)missing.Status);
        Assert.Equal("No product cars/nope.", missing.Message);
        Assert.IsNotType<PeldeLixError>(Sdk.Fails(Request.Post("/no/such/route")));

        // Putting a forged token on the session makes the reload fail as FORBIDDEN_ACTION.
        SDK.Instance.Account.Session.Init(Json("{\"id\":\"someone\",\"token\":\"forged\"}"));
        var refused = Assert.IsType<PeldeLixError>(Sdk.Fails(SDK.Instance.Account.ReloadMyself()));
        Assert.Equal(ERROR_STATUS.FORBIDDEN_ACTION, refused.Status);
        Assert.Equal("Invalid session.", refused.Message);

        // A request that waits for a sign-in that fails rejects with that failure.
        Sdk.Clear(typeof(SDK), "instance");
        Sdk.Reach(false);
        Sdk.Fails(Request.Post("/user/get/me"));
    }

    [Fact]
    public void PingReachesTheServer()
    {
        Assert.Contains("Success : {", Sdk.Out(() =>
        {
            SDK.Ping();
            // Waits for either outcome line, so a failed ping still ends the wait and then fails
            // the assertion.
            Sdk.Until(() => Sdk.Printed.Contains("Success : ") || Sdk.Printed.Contains("Error : "));
        }));
    }

    [Fact]
    public void RandomUsernamesLeaveOutTheDefaultOrGivenExclusions()
    {
        Sdk.Settle(SDK.Instance.Init());
        // Excluding "Ace" and "Bot" with a limit of 100 yields 39 names. The default exclusions
        // yield 42, keeping BotRacer but dropping Bot. A limit of 3 gives the first three names in
        // order.
        var names = Sdk.Settle(IOName.GetRandomUsernames("Ace", "Bot", 100));
        Assert.Equal(39, names.Count);
        Assert.DoesNotContain("Ace", names);
        Assert.DoesNotContain("BotZero", names);
        Assert.Equal(new[] { "Ace", "Blaze", "Comet" }, Sdk.Settle(IOName.GetRandomUsernames(limit: 3)));
        names = Sdk.Settle(IOName.GetRandomUsernames(limit: 100));
        Assert.Contains("BotRacer", names);
        Assert.DoesNotContain("Bot", names);
        Assert.Equal(42, names.Count);
    }

    [Fact]
    public void UserProfilesRoundTripThroughJsonAndLoadTheirPicture()
    {
        var user = new User(Json("{\"id\":\"u1\",\"first_name\":\"Ann\",\"last_name\":\"Lee\",\"gender\":\"2\",\"page_index\":\"7\",\"isFacebook\":true}"));
        // Gender "2" becomes the number 2, and GetPageIndex returns "7" whatever it is given.
        // After the round trip the input's isFacebook shows up as IsFacebookOpponent, not
        // IsFacebook.
        var copy = new User(user.ToJSON());
        Assert.Equal("u1", copy.Id);
        Assert.Equal("Ann", copy.FirstName);
        Assert.Equal("Lee", copy.LastName);
        Assert.Equal(2, copy.Gender);
        Assert.Equal("7", copy.GetPageIndex("any"));
        Assert.True(copy.IsFacebookOpponent);
        Assert.False(copy.IsFacebook);
        // name is first and last name joined by a space, so with only "firstname" given it ends in
        // a trailing space.
        Assert.Equal("Ann Lee", (string)copy.ToJSON()["name"]);
        Assert.Equal("Ann ", (string)new User(Json("{\"firstname\":\"Ann\"}")).ToJSON()["name"]);

        Sdk.Settle(SDK.Instance.Init());
        // A picture_url ending in /media/32/16 loads a 32×16 sprite. A facebook_id alone fetches a
        // path ending in /fb3/picture, and a user with neither is rejected as FORBIDDEN_ACTION.
        var sprite = Sdk.Settle(new User(Json("{\"id\":\"u2\",\"picture_url\":\"" + Sdk.Url("/media/32/16/u2.png") + "\"}")).ProfilePicture);
        Assert.Equal(32, sprite.rect.width);
        Assert.Equal(16, sprite.rect.height);
        var printed = Sdk.Out(() => Assert.NotNull(Sdk.Settle(new User(Json("{\"id\":\"u3\",\"facebook_id\":\"fb3\"}")).ProfilePicture)));
        Assert.Contains("/fb3/picture", printed);
        var error = Assert.IsType<PeldeLixError>(Sdk.Fails(new User(Json("{\"id\":\"u4\"}")).ProfilePicture));
        Assert.Equal(ERROR_STATUS.FORBIDDEN_ACTION, error.Status);
    }

    [Fact]
    public void TheSignedInProfileWritesItsPrivateFieldsOnlyForTheSessionOwner()
    {
        Sdk.Settle(SDK.Instance.Init());
        var me = Sdk.Settle(SDK.Instance.Account.ReloadMyself());
        // The signed-in user has 1000 coins and writes them to JSON. Another id reads its coins
        // but leaves them out of ToJSON.
        Assert.Equal(1000, me.Coins);
        Assert.Equal(1000, me.ToJSON()["coins"].AsInt);
        var other = new SelfUser(Json("{\"id\":\"someone\",\"coins\":5}"));
        Assert.Equal(5, other.Coins);
        Assert.False(other.ToJSON().Has("coins"));
        // Init with JSON that carries no id leaves Coins at 1000.
        me.Init(Json("{\"coins\":7}"));
        Assert.Equal(1000, me.Coins);
    }
}

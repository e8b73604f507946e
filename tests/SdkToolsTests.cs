/*
 * Tests SDK helpers against a state reset by Sdk.Fresh: promise callbacks run on the main thread,
 * web requests, streaming-asset reads, language detection, localized labels, and dictionary and
 * vector extensions. Sdk.Settle and Sdk.Fails wait on a promise and return its value or its error,
 * and Host.Step advances one frame so that queued main-thread work runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Language;
using PeldeLix.Tools.Extensions;
using PeldeLix.Tools.NET;
using PeldeLix.Tools.Unity;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SdkToolsTests
{
    /// <summary>
    /// xUnit creates a new instance for every test method, so Sdk.Fresh runs before each test.
    /// </summary>
    public SdkToolsTests() { Sdk.Fresh(); }

    [Fact]
    public void MainThreadPromiseHelpersRunTheirCallbacksInAFrame()
    {
        var source = new Promise<int>();
        int seen = 0;
        var then = source.ThenInMainThread(v => seen = v);
        // Joining the worker ensures the resolve has happened before the assert, so seen still
        // being 0 shows the callback was queued rather than run on the worker thread.
        var worker = new Thread(() => source.Resolve(5));
        worker.Start();
        worker.Join();
        Assert.Equal(0, seen);
        // The chain passes the original value through, so Settle returns 5.
        Assert.Equal(5, Sdk.Settle(then));
        Assert.Equal(5, seen);

        var failing = new Promise<int>();
        Exception caught = null;
        // The rejection skips the Then callback, so seen keeps the 5 from the first part.
        var chain = failing.ThenInMainThread(v => seen = 99).CatchInMainThread(e => caught = e);
        failing.Reject(new Exception("boom"));
        // The catch handler also waits for a frame, so it hasn't run yet.
        Assert.Null(caught);
        // The chain still rejects with the same error after the catch handler runs.
        Assert.Equal("boom", Sdk.Fails(chain).Message);
        Assert.Equal("boom", caught.Message);
        Assert.Equal(5, seen);

        bool ran = false;
        // Even an already resolved promise defers the Finally callback to a later frame.
        Promise<int>.Resolved(1).FinallyInMainThread(() => ran = true);
        Assert.False(ran);
        Host.Step(0.01f);
        Assert.True(ran);
    }

    [Fact]
    public void WebRequestsParseTheAnswerAndRejectFailures()
    {
        // The posted limit of 2 is checked against the number of usernames returned.
        var json = Sdk.Settle(WebRequest.PostRequest(Sdk.Url("/" + Sdk.Slug + "/public/user/get/usernames"), JSONNode.Parse("{\"limit\":2}").AsObject));
        Assert.Equal(2, json["data"]["usernames"].Count);
        Sdk.Fails(WebRequest.PostRequest(Sdk.Url("/missing"), new JSONObject()));
        Assert.IsType<PeldeLixError>(Sdk.Fails(WebRequest.DownloadSprite(Sdk.Url("/missing.png"))));
        // A PNG path is not an asset bundle, so this download must reject.
        Sdk.Fails(WebRequest.DownloadAssetBundle(Sdk.Url("/media/8/8/image.png")));
        Sdk.Fails(WebRequest.DownloadAssetBundle(Sdk.Url("/bundles/none")));
        Sdk.Fails(WebRequest.GetRequest(Sdk.Url("/missing")));
    }

    [Fact]
    public void StreamingAssetFilesAreReadOrRejected()
    {
        Assert.Contains("Classements", Sdk.Settle(UnityTools.GetStreamingAssetFile("Translation.json")));
        Assert.Contains("Cannot find", Sdk.Fails(UnityTools.GetStreamingAssetFile("Missing.json")).Message);
    }

    [Fact]
    public void LanguageCodesAndLocalizedTextsFollowTheSystemLanguage()
    {
        // The UI culture is process-wide, so it is restored in finally for the other tests.
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Assert.Equal("fr", LanguageConverter.GetSystemLanguageFormatedForBack());
            Assert.Equal("fr", LanguageConverter.GetSystemLanguageFormated());
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            // For German, the backend form falls back to "en" while the plain form keeps "de".
            Assert.Equal("en", LanguageConverter.GetSystemLanguageFormatedForBack());
            Assert.Equal("de", LanguageConverter.GetSystemLanguageFormated());

            bool ready = false;
            LocalizedTranslate.Init(() => ready = true, "Translation.json");
            // Init reports readiness through its callback, so the test waits for it before
            // building the label.
            Sdk.Until(() => ready);
            var go = new GameObject("label");
            var text = go.AddComponent<Text>();
            var label = go.AddComponent<LocalizedTextBehaviour>();
            label.LocalizedKey = "Ranks";
            // One frame lets the label apply its key; under German the key itself is shown.
            Host.Step(0.01f);
            Assert.Equal("Ranks", text.text);
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            // Changing the culture doesn't refresh the label; UpdateText re-reads the translation
            // and shows the French text.
            label.UpdateText();
            Assert.Equal("Classements", text.text);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void DictionaryAndValueExtensions()
    {
        var d = new Dictionary<string, object> { { "a", 1 } };
        // Without the flag, existing keys keep their value (a stays 1) and only b is added.
        d.Add(new Dictionary<string, object> { { "a", 2 }, { "b", true } });
        Assert.Equal(1, d["a"]);
        // With true, a becomes 3 and c is added; the JSON then escapes the inner quotes.
        d.Add(new Dictionary<string, object> { { "a", 3 }, { "c", "x \"y\"" } }, true);
        Assert.Equal("{\"a\":3,\"b\":true,\"c\":\"x \\\"y\\\"\"}", d.ConvertToJSON());
        // The round trip checks that a backslash in a key survives escaping.
        Assert.Equal("y", (string)JSONNode.Parse(new Dictionary<string, object> { { "c\\", "y" } }.ConvertToJSON())["c\\"]);
        Assert.Equal("{}", new Dictionary<string, object>().ConvertToJSON());
        Assert.Equal("Directory<System.String, System.Int32> :\nKey : k - Value : 4", new Dictionary<string, int> { { "k", 4 } }.IntoString());

        // 90 degrees gives the unit vector (0, 1).
        var up = 90f.DegreeToVector2();
        Assert.True(up.x.AlmostEqual(0f, 1e-5f) && up.y.AlmostEqual(1f, 1e-5f));
        var turned = new Vector2(1, 0).Rotate(90);
        Assert.True(turned.x.AlmostEqual(0f, 1e-5f) && turned.y.AlmostEqual(1f, 1e-5f));
        Assert.False(1f.AlmostEqual(1.5f, 0.5f));
        // (6, 8) has length 10 and is scaled to length 5, giving (3, 4); the shorter vector and
        // the zero vector stay unchanged.
        Assert.Equal(new Vector3(3, 4, 0), new Vector3(6, 8, 0).ClampMagnitude(5));
        Assert.Equal(new Vector2(3, 4), new Vector2(3, 4).ClampMagnitude(10));
        Assert.Equal(Vector2.zero, Vector2.zero.ClampMagnitude(1));
    }
}

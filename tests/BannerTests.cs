/*
 * Tests the banner step of scene 0 against BannerServer, a local HTTP listener serving a banner
 * list plus a small image and video file. The server rewrites each entry's media name into a URL
 * on itself, answers on a background task and points Scenes.BannerUrl at its list. Each test
 * starts the loader and checks the requests made, the files cached in the data folder, the
 * BannerInfo3 stamp, the banner objects and whether scene 1 loaded. A stamp equal to Period makes
 * the loader read the cache instead of fetching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Stubs;
using UnityEngine;
using Xunit;

/// <summary>Serves the banner list and its media on 127.0.0.1 and counts the requests.</summary>
sealed class BannerServer : IDisposable
{
    public static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==");
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    public readonly string Url = "http://127.0.0.1:" + GameTest.FreePort() + "/";
    public int Requests;

    /// <summary>lines: the list's header, then type, media file name, product id for each entry.</summary>
    public BannerServer(params string[] lines)
    {
        // Index 0 is the header and entries run in threes from 1, so media names sit at 2, 5, 8
        // and get Url in front; type and product lines stay as given.
        for (int i = 2; i < lines.Length; i += 3) lines[i] = Url + lines[i];
        files["banner.txt"] = Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\n");
        files["promo.png"] = Png;
        files["clip.mp4"] = new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 };
        listener.Prefixes.Add(Url);
        listener.Start();
        // Runs on the thread pool so the test thread can keep stepping the game while requests
        // arrive.
        Task.Run(Serve);
        Scenes.BannerUrl = Url + "banner.txt";
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // Close in Dispose makes the pending GetContextAsync throw, which ends the loop.
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            // Interlocked because the count is written on the server task and read by the test
            // thread.
            Interlocked.Increment(ref Requests);
            byte[] body;
            // The path minus its leading slash is the key, so /promo.png finds promo.png; an
            // unknown path gets 404 and an empty body.
            context.Response.StatusCode = files.TryGetValue(context.Request.Url.AbsolutePath.Substring(1), out body) ? 200 : 404;
            context.Response.OutputStream.Write(body ?? new byte[0]);
            context.Response.Close();
        }
    }

    public void Dispose() { listener.Close(); }
}

public class BannerTests : GameTest
{
    /// <summary>
    /// Whole days since the fixed start moment in the code. The cast binds to TotalSeconds before
    /// the integer division by 86400, so 200000 seconds gives 2.
    /// </summary>
    static int Period { get { return (int)(DateTime.Now.ToLocalTime() - new DateTime(2019, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalSeconds / 86400; } }

    /// <summary>Scene 0, run until the banner shows or scene 1 has loaded.</summary>
    static void StartLoader()
    {
        Host.LoadScene(0);
        Host.Run(1);
    }

    string Cached(string name) { return Path.Combine(Data, name); }

    static bool SceneOneLoaded { get { return UnityEngine.Object.FindObjectOfType(typeof(GameManager)) != null; } }

    [Fact]
    public void NewPeriodFetchesCachesAndShowsTheImageBannerWhoseClickOpensTheStore()
    {
        using (var server = new BannerServer("1", "1", "promo.png", "com.example.promo"))
        {
            StartLoader();

            // A fresh data folder has no stamp, so the default 0 differs from Period and the list
            // is fetched, cached and stamped.
            Assert.Equal(Period, PlayerPrefs.GetInt("BannerInfo3", 0));
            Assert.StartsWith("1\n1\n", File.ReadAllText(Cached("bannerinfo3.txt")));
            Assert.True(File.Exists(Cached("promo.png")));
            var sprite = Get<UnityEngine.UI.Image>("BannerManager/bannerImageFull").sprite;
            Assert.Equal(3, sprite.rect.width);
            Assert.Equal(2, sprite.rect.height);
            Assert.False(SceneOneLoaded);

            Do("click bannerImageFull");
            Host.Step(2);

            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.promo", Output.ToString());
            Assert.Contains("Analytics clickBanner url=com.example.promo img=" + server.Url + "promo.png", Output.ToString());
            Assert.True(SceneOneLoaded);
        }
    }

    [Fact]
    public void VideoBannerPlaysTheCachedFileAndTheCloseButtonGoesOn()
    {
        using (new BannerServer("1", "1", "clip.mp4", "com.example.clip"))
        {
            StartLoader();

            // A type 1 entry whose file is an .mp4 gets the video banner in place of the image
            // one, playing the cached copy.
            Assert.NotNull(Find("BannerManager/bannerVideoFull"));
            Assert.Null(Find("BannerManager/bannerImageFull"));
            Assert.Contains("VideoPlayer.Play " + Cached("clip.mp4"), Output.ToString());

            Do("click ButtonClose");
            Host.Step(2);

            Assert.Null(Find("BannerManager/bannerVideoFull"));
            Assert.DoesNotContain("OpenURL", Output.ToString());
            Assert.True(SceneOneLoaded);
        }
    }

    [Fact]
    public void NewPeriodListWithNoEntriesStampsThePeriodAndLoadsTheLobby()
    {
        using (new BannerServer("1"))
        {
            StartLoader();

            Assert.Equal(Period, PlayerPrefs.GetInt("BannerInfo3", 0));
            Assert.True(SceneOneLoaded);
        }
    }

    [Fact]
    public void SamePeriodReadsTheCacheWithoutFetchingAndIsReadyOnlyWithAFullBanner()
    {
        using (var server = new BannerServer("1", "1", "promo.png", "com.example.promo"))
        {
            File.WriteAllBytes(Cached("promo.png"), BannerServer.Png);
            // The cache and stamp are preset for this period with another product id. A click that
            // shows com.example.cached proves the cache was read and the server was not asked.
            File.WriteAllText(Cached("bannerinfo3.txt"), "1\n1\nhttp://cache/promo.png\ncom.example.cached\n");
            PlayerPrefs.SetInt("BannerInfo3", Period);
            StartLoader();

            Assert.Equal(0, server.Requests);
            Do("click bannerImageFull");
            Assert.Contains("id=com.example.cached", Output.ToString());

            // A cache whose only entry is type 2 has no full-screen banner, so LoadBanner reports
            // false.
            File.WriteAllText(Cached("bannerinfo3.txt"), "1\n2\nhttp://cache/clip.mp4\ncom.example.clip\n");
            bool? ready = null;
            BannerManager.instance.LoadBanner(result => ready = result);
            Host.Step(2);
            Assert.False(ready);
            Assert.Equal(0, server.Requests);
        }
    }

    [Fact]
    public void BadHeaderOrNoConnectionLoadsTheLobbyAtOnceAndABadHeaderStopsFetchingForThePeriod()
    {
        // Nothing listens at GameTest's closed port, so the fetch fails, scene 1 loads at once and
        // no stamp is saved.
        StartLoader();
        Assert.True(SceneOneLoaded);
        Assert.Equal(0, PlayerPrefs.GetInt("BannerInfo3", 0));

        using (var server = new BannerServer("2", "1", "promo.png", "com.example.promo"))
        {
            Host.Reset();
            StartLoader();
            Assert.True(SceneOneLoaded);
            Assert.Equal("1\n", File.ReadAllText(Cached("bannerinfo3.txt")));
            Assert.Equal(Period, PlayerPrefs.GetInt("BannerInfo3", 0));
            Assert.Equal(1, server.Requests);

            Host.Reset();
            StartLoader();
            Assert.True(SceneOneLoaded);
            Assert.Equal(1, server.Requests);
            Assert.Null(Find("BannerManager/bannerImageFull"));
        }
    }

    [Fact]
    public void CustomVideoBannerPlaysATypeTwoEntryOpensItsStorePageAndHides()
    {
        using (new BannerServer("1", "1", "promo.png", "com.example.promo", "2", "clip.mp4", "com.example.clip"))
        {
            StartLoader();

            BannerManager.instance.ShowVideoBanner(true);
            Assert.Contains("VideoPlayer.Play " + Cached("clip.mp4"), Output.ToString());
            Do("click bannerVideoCustom");
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.clip", Output.ToString());
            BannerManager.instance.ShowVideoBanner(false);
            Assert.Null(Find("BannerManager/bannerVideoCustom"));

            // With no type 2 entry left in the reloaded cache, ShowVideoBanner(true) has nothing
            // to show.
            File.WriteAllText(Cached("bannerinfo3.txt"), "1\n1\nhttp://cache/promo.png\ncom.example.promo\n");
            BannerManager.instance.LoadBanner(result => { });
            Host.Step(2);
            BannerManager.instance.ShowVideoBanner(true);
            Assert.Null(Find("BannerManager/bannerVideoCustom"));
        }
    }
}

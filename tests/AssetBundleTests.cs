/*
 * Tests AssetBundleDownloader's trailer and chapter downloads against a local HTTP server that
 * runs on its own thread. Each test lays out fresh downloaders aimed at that server and starts
 * their coroutines directly. It then advances frames and checks the loaded bundles' scene paths,
 * the Errored flag, log lines and the server's per-path request counts. The server maps "trailer"
 * and "chapter0".."chapter3" to texts, and a served text becomes the bundle's scene list, as the
 * assertions show. Tests change those texts or a downloader's Version and CRCs to drive the 404,
 * retry, CRC and cache paths.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// AssetBundleDownloader against an HTTP server on 127.0.0.1. Its Start destroys its object, so a
/// scene holds it with the component disabled: Start never runs, and its coroutines do.
/// </summary>
public class AssetBundleTests : GameTest
{
    private const string TrailerScene = "Assets/Scenes/Trailer.unity";
    /// <summary>
    /// xUnit builds a new test-class instance for each test, so each test gets its own server,
    /// port, files and counts.
    /// </summary>
    private readonly Server _server = new Server();

    /// <summary>Answers 200 with a file's text, 404 for a path it lacks; counts requests by path.</summary>
    private sealed class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Maps a path without its leading slash to a body text. Tests add and remove entries while
        /// the server thread reads them, hence the concurrent dictionary.
        /// </summary>
        public readonly ConcurrentDictionary<string, string> Files = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Every request is counted, including those answered 404, because the count is taken
        /// before the file lookup.
        /// </summary>
        public readonly ConcurrentDictionary<string, int> Requests = new ConcurrentDictionary<string, int>();
        public readonly string Url;

        public Server()
        {
            // Port 0 lets the OS pick a free port. The probe is stopped so that HttpListener can
            // bind that same port right after.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The thread is a background thread, so a GetContext still blocked at teardown cannot
            // keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Count(string path)
        {
            // Gives zero for a path that was never requested.
            return Requests.GetValueOrDefault(path);
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // Blocks until a request arrives. Closing the listener in Dispose makes this
                    // throw, and the catch below then ends the thread quietly.
                    HttpListenerContext context = _listener.GetContext();
                    string path = context.Request.Url.AbsolutePath.TrimStart('/');
                    Requests.AddOrUpdate(path, 1, (p, n) => n + 1);
                    string text;
                    context.Response.StatusCode = Files.TryGetValue(path, out text) ? 200 : 404;
                    // text is null exactly when the lookup failed, so every 404 answer carries the
                    // body "Not Found".
                    byte[] body = Encoding.UTF8.GetBytes(text ?? "Not Found");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    public AssetBundleTests()
    {
        // Chapter i serves Chapter(i + 2). So LoadExactBundle(2) asks for chapter0 and fills
        // AssetBundles[0], and LoadExactBundle(3) asks for chapter1 and fills AssetBundles[1].
        _server.Files["trailer"] = TrailerScene + "\n";
        for (int i = 0; i < 4; i++)
        {
            _server.Files["chapter" + i] = "Assets/Scenes/Chapter" + (i + 2) + ".unity\n";
        }
    }

    public override void Dispose()
    {
        // The server is closed first so its thread stops before the base teardown runs.
        _server.Dispose();
        base.Dispose();
    }

    /// <summary>Lays out a downloader, disabled, with its inspector fields.</summary>
    private AssetBundleDownloader Downloader(uint version = 1, params uint[] crcs)
    {
        using (Engine.Layout())
        {
            var d = new GameObject("AssetBundleDownloader").AddComponent<AssetBundleDownloader>();
            d.enabled = false;
            d.Version = version;
            d.TrailerLink = _server.Url + "trailer";
            d.BundleLinks = Enumerable.Range(0, 4).Select(i => _server.Url + "chapter" + i).ToArray();
            // There are five CRC entries, one more than the four chapter links, and any other
            // count of crcs gives all zeros. Tests that pass CRCs put 0 at the entry of the bundle
            // they load. CrcMismatchLeavesTheBundleUnloaded puts 1 at entry 0 so that chapter 2
            // fails.
            d.CRCs = crcs.Length == 5 ? crcs : new uint[5];
            d.AssetBundles = new AssetBundle[4];
            d.BundleLoaded = new bool[4];
            return d;
        }
    }

    [Fact]
    public void LoadTrailerKeepsTheServedBundle()
    {
        AssetBundleDownloader d = Downloader(1, 1, 1, 1, 1, 0);
        d.StartCoroutine(d.LoadTrailer());
        // One frame is enough for the request and the load to finish.
        Frames(1);

        Assert.Equal(new[] { TrailerScene }, d.TrailerBundle.GetAllScenePaths());
        Assert.False(d.Errored);
        Assert.Equal(1, _server.Count("trailer"));
        NoExceptions();
    }

    [Fact]
    public void A404ClearsTheCacheAndIsRetriedInLaterFramesUntilServed()
    {
        // Only the trailer and chapter1 now answer 404. chapter0 still serves, and it is fetched
        // first so that it sits in the cache.
        _server.Files.TryRemove("trailer", out _);
        _server.Files.TryRemove("chapter1", out _);
        AssetBundleDownloader trailer = Downloader();
        AssetBundleDownloader chapter = Downloader();
        chapter.StartCoroutine(chapter.LoadExactBundle(2));
        Frames(1);
        trailer.StartCoroutine(trailer.LoadTrailer());
        chapter.StartCoroutine(chapter.LoadExactBundle(3));
        // Three frames of 404s give more than two requests per path, showing a failing download is
        // retried in later frames.
        Frames(3);
        Assert.True(trailer.Errored && chapter.Errored);
        Assert.Null(trailer.TrailerBundle);
        Assert.True(_server.Count("trailer") > 2 && _server.Count("chapter1") > 2);

        // Restoring the texts lets the next retries succeed. Texts without the trailing newline
        // give the same scene lists.
        _server.Files["trailer"] = TrailerScene;
        _server.Files["chapter1"] = "Assets/Scenes/Chapter3.unity";
        Frames(2);
        Assert.False(trailer.Errored || chapter.Errored);
        Assert.Equal(new[] { TrailerScene }, trailer.TrailerBundle.GetAllScenePaths());
        Assert.Equal(new[] { "Assets/Scenes/Chapter3.unity" }, chapter.AssetBundles[1].GetAllScenePaths());
        Assert.Contains("Error: HTTP/1.1 404 Not Found", Engine.LogLines);

        // A new downloader with the same Version still requests chapter0 again (count 2), so the
        // 404s dropped the cached copy. In CacheServesTheSameVersionWithoutASecondRequest, by
        // contrast, the count stays 1.
        AssetBundleDownloader again = Downloader();
        again.StartCoroutine(again.LoadExactBundle(2));
        Frames(1);
        Assert.Equal(2, _server.Count("chapter0"));
        NoExceptions();
    }

    [Fact]
    public void LoadExactBundleFetchesTheChaptersLinkWithItsCrc()
    {
        AssetBundleDownloader d = Downloader(1, 1, 0, 1, 1, 1);
        d.StartCoroutine(d.LoadExactBundle(3));
        Frames(1);

        Assert.Equal(new[] { "Assets/Scenes/Chapter3.unity" }, d.AssetBundles[1].GetAllScenePaths());
        // Only chapter1 was requested: neither the trailer nor any other chapter.
        Assert.Equal(new[] { "chapter1" }, _server.Requests.Keys);
        Assert.False(d.Errored);
        NoExceptions();
    }

    [Fact]
    public void UnloadBundlesInALaterFrameUnloadsTheChapterAndTrailer()
    {
        AssetBundleDownloader d = Downloader();
        d.StartCoroutine(d.LoadTrailer());
        d.StartCoroutine(d.LoadExactBundle(2));
        Frames(2);
        Assert.False(d.AssetBundles[0] == null || d.TrailerBundle == null);

        d.UnloadBundles();
        // Unloading has taken effect by the next frame, clearing both the chapter slot and the
        // trailer.
        Frames(1);
        Assert.True(d.AssetBundles[0] == null && d.TrailerBundle == null);
        Assert.Contains("Unloading bundles", Engine.LogLines);
        NoExceptions();
    }

    [Fact]
    public void CrcMismatchLeavesTheBundleUnloaded()
    {
        AssetBundleDownloader d = Downloader(1, 1, 0, 0, 0, 0);
        d.StartCoroutine(d.LoadExactBundle(2));
        Frames(1);

        Assert.True(d.Errored);
        Assert.Null(d.AssetBundles[0]);
        Assert.Contains(Engine.LogLines, l => l.StartsWith("Error: CRC Mismatch. Provided 1"));
        NoExceptions();
    }

    [Fact]
    public void CacheServesTheSameVersionWithoutASecondRequest()
    {
        AssetBundleDownloader first = Downloader(1);
        first.StartCoroutine(first.LoadExactBundle(2));
        Frames(1);
        AssetBundleDownloader again = Downloader(1);
        again.StartCoroutine(again.LoadExactBundle(2));
        Frames(1);
        Assert.Equal("Assets/Scenes/Chapter2.unity", again.AssetBundles[0].GetAllScenePaths().Single());
        Assert.Equal(1, _server.Count("chapter0"));

        // Version 2 differs from the cached version 1, so the cached copy is skipped and chapter0
        // is fetched a second time.
        AssetBundleDownloader newer = Downloader(2);
        newer.StartCoroutine(newer.LoadExactBundle(2));
        Frames(1);
        Assert.Equal(2, _server.Count("chapter0"));
        NoExceptions();
    }
}

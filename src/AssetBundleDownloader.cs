/*
 * Downloads Unity asset bundles over the web into arrays indexed by chapter, plus a separate
 * trailer bundle. Each download coroutine builds a cached request keyed by Version and an entry of
 * CRCs, waits on it and stores the result. On a network or HTTP error it clears the cache, sets
 * Errored and starts itself again from the top. Instance finds the component in the scene on first
 * use, and UnloadBundles defers unloading to the end of a frame.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;



public class AssetBundleDownloader : MonoBehaviour
{

    /// <summary>
    /// Filled by Instance on first access; if no such component exists it stays null, so the next
    /// access searches the scene again.
    /// </summary>
    static AssetBundleDownloader _instance;
    /// <summary>
    /// Passed to every request as the cache version, so a bundle cached under one value is not
    /// reused under another.
    /// </summary>
    public uint Version = 1;
    public AssetBundle[] AssetBundles;
    public string[] BundleLinks;
    public bool[] BundleLoaded;
    public string TrailerLink;
    /// <summary>
    /// Five entries are read: 0 to 3 pair with BundleLinks and AssetBundles, and 4 pairs with
    /// TrailerLink.
    /// </summary>
    public uint[] CRCs;
    public bool TrailerLoaded;
    public bool TrailerErrored;
    public AssetBundle TrailerBundle;
    public bool Errored;
    /// <summary>
    /// Holds the pending request while a download runs and is reset to null only after a success.
    /// </summary>
    public AsyncOperation AsyncOperation;

    public static AssetBundleDownloader Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<AssetBundleDownloader>();
            }

            return _instance;
        }
    }

    private void Start()
    {
        // Destroys the GameObject carrying this component on its first Start, so Instance can find
        // it only before then.
        GameObject.Destroy(gameObject);
    }

    public IEnumerator LoadTrailer()
    {
        // Unloads every chapter bundle and its loaded objects before the trailer is fetched; null
        // slots are skipped.
        for (int i = 0; i < AssetBundles.Length; i++)
        {
            if (AssetBundles[i] != null) AssetBundles[i].Unload(true);
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();

        using (UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(TrailerLink, Version, CRCs[4]))
        {
            AsyncOperation = www.SendWebRequest();
            yield return AsyncOperation;
            // Clearing the cache makes the retry download afresh; a new coroutine is started and
            // this one ends, repeating until a request succeeds.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError(www.error);
                Caching.ClearCache();
                Errored = true;
                StartCoroutine(LoadTrailer());
                yield break;
            }
            else
            {

                Errored = false;
                AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(www);
                TrailerBundle = bundle;
                AsyncOperation = null;
            }
        }

        TrailerBundle.GetAllScenePaths();
    }

    public IEnumerator LoadExactBundle(int chapter)
    {

        for (int i = 0; i < AssetBundles.Length; i++)
        {
            if (AssetBundles[i] != null) AssetBundles[i].Unload(true);
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();



        // Chapters start at 2, so chapter 2 reads BundleLinks[0] and CRCs[0] and chapter 5 reads
        // index 3; a chapter below 2 gives a negative index.
        using (UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(BundleLinks[chapter - 2], Version, CRCs[chapter - 2]))
        {
            AsyncOperation = www.SendWebRequest();
            yield return AsyncOperation;
            if (www.isNetworkError || www.isHttpError)
            {
                Errored = true;
                Caching.ClearCache();
                Debug.LogError(www.error);
                StartCoroutine(LoadExactBundle(chapter));
                yield break;
            }
            else
            {
                Errored = false;
                AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(www);
                AssetBundles[chapter - 2] = bundle;
                AsyncOperation = null;
            }
        }

        AssetBundles[chapter - 2].GetAllScenePaths();

    }
    
    public void UnloadBundles(bool hard = false)
    {
        // Returns at once; the unloading itself happens later in the Unloader coroutine.
        StartCoroutine(Unloader(hard));
    }


    private IEnumerator Unloader(bool hard)
    {
        // Waits until the current frame finishes rendering, then unloads; hard is passed to Unload
        // to decide whether loaded objects go too.
        yield return new WaitForEndOfFrame();
        Debug.Log("Unloading bundles");
        if (AssetBundles != null)
        {
            for (int i = 0; i < AssetBundles.Length; i++)
            {
                if (AssetBundles[i] != null) AssetBundles[i].Unload(hard);
            }
        }

        if (TrailerBundle != null) TrailerBundle.Unload(hard);
    }

    private IEnumerator LoadAssetBundles()
    {
        Debug.Log("Bundle downloads started");



        // The trailer is fetched first and chapters follow, so a failure at any stage restarts the
        // whole sequence from the trailer.
        using (UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(TrailerLink, Version, CRCs[4]))
        {
            AsyncOperation = www.SendWebRequest();
            yield return AsyncOperation;
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError(www.error);
                TrailerErrored = true;
                Caching.ClearCache();
                Errored = true;
                StartCoroutine(LoadAssetBundles());
                yield break;
            }
            else
            {

                AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(www);
                // A request can succeed yet give no bundle; that case is treated like a network
                // failure.
                if (bundle == null)
                {
                    Debug.LogError("bundle is null");
                    TrailerErrored = true;
                    Caching.ClearCache();
                    Errored = true;
                    StartCoroutine(LoadAssetBundles());
                    yield break;
                }
                else
                {

                    Errored = false;
                    TrailerLoaded = true;
                    TrailerBundle = bundle;
                    bundle.Unload(true);
                    AsyncOperation = null;
                }
            }
        }

        // i runs from 1 to 4 and indexes at i - 1, filling slots 0 to 3 of AssetBundles and
        // BundleLoaded in order.
        for (int i = 1; i < 5; i++)
        {



            using (UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(BundleLinks[i - 1], Version, CRCs[i - 1]))
            {
                AsyncOperation = www.SendWebRequest();
                yield return AsyncOperation;
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.LogError(www.error);
                    Errored = true;
                    Caching.ClearCache();
                    StartCoroutine(LoadAssetBundles());
                    yield break;
                }
                else
                {

                    AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(www);
                    if (bundle == null)
                    {
                        Debug.LogError("bundle is null");
                        Errored = true;
                        Caching.ClearCache();
                        StartCoroutine(LoadAssetBundles());
                        yield break;
                    }
                    else
                    {
                        Errored = false;
                        AssetBundles[i - 1] = bundle;
                        BundleLoaded[i - 1] = true;

                        bundle.Unload(true);
                        AsyncOperation = null;
                    }
                }
            }
        }

        Debug.Log("Bundle downloads complete");

    }

}

/*
 * Downloads one versioned asset bundle through Unity's cache-or-download WWW, can instantiate an
 * asset from it, and reports the result either to a per-call callback or to the AssetLoaded
 * delegate. The coroutine _DownloadAssetBundle lets one download run at a time through
 * m_LoadingAssetBundle and polls m_Www each frame, giving up after a stall timeout. Failures are
 * sorted into E_Error values by ProcessError, and the bundle is unloaded afterwards unless the
 * caller asks to keep it. m_Www also serves as the in-progress marker read by isLoadInProgress and
 * progress. Release clears m_Www, so a running download loop exits on its next frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class DlcPackage
{
    /// <summary>
    /// Seconds the download progress may stay unchanged before the wait loop gives up; it is
    /// measured with Time.time, so it follows scaled game time.
    /// </summary>
    const float DOWNLOAD_TIMEOUT = 60.0f;

    public delegate void AssetLoadedDelegate(GameObject parent, UnityEngine.Object asset, string url, bool failed = false);
    public AssetLoadedDelegate AssetLoaded;
    
    WWW m_Www = null; // cache mode && download from www
    DateTime m_ExpirationDate = DateTime.MaxValue;
    GameObject m_Parent = null;
    bool m_LoadingAssetBundle = false;

    E_Error m_DownloadError = E_Error.None;

    static readonly string Error_BundleIsNotCompatible = "Rebuild the AssetBundle to fix this error.";
    static readonly string Error_HostNotResovled = "Could not resolve host:";
    static readonly string Error_FileNotFound = "java.io.FileNotFoundException:";

    public bool isReady { get { return theObject != null; } }
    /// <summary>
    /// Uses the version last loaded when there is one, otherwise the declared version.
    /// </summary>
    public bool isCached { get { return Caching.IsVersionCached(url, cachedVersion > 0 ? cachedVersion : version); } }
    public bool isLoadInProgress { get { return m_Www != null; } }
    /// <summary>
    /// Valid only while a url exists and the current UTC time is before expirationDate; an unset
    /// date (MaxValue) never expires.
    /// </summary>
    public bool isUrlValid { get { return url != null && DateTime.Compare(DateTime.UtcNow, expirationDate) < 0; } }
    public bool isExpirationDateSet { get { return m_ExpirationDate != DateTime.MaxValue; } }
    /// <summary>
    /// Gives 0 to 100 while downloading (WWW progress 0.42 gives 42), 100 when cached, and -1 when
    /// neither.
    /// </summary>
    public float progress { get { return isLoadInProgress ? (m_Www.progress * 100.0f) : (isCached ? 100 : -1); } }
    public UnityEngine.Object theObject { get; private set; }
    public AssetBundle assetBundle { get; private set; }
    public string url { get; set; }
    /// <summary>
    /// Local times are converted to UTC so the comparison with DateTime.UtcNow in isUrlValid is
    /// consistent; Utc and Unspecified values are stored as given.
    /// </summary>
    public DateTime expirationDate { get { return m_ExpirationDate; } set { m_ExpirationDate = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value; } }
    public int version { get; private set; }
    public float loadStartTime { get; private set; }
    public float loadTotalTime { get; private set; }
    public int cachedVersion { get; set; }
	public E_Error downloadError { get { return m_DownloadError; } }

    public DlcPackage(string packageUrl, int packageVersion, GameObject parent)
    {
        url = packageUrl;
        version = packageVersion;
        m_Parent = parent;
        // -1 means nothing has been loaded yet, so isCached and the download fall back to version.
        cachedVersion = -1;
        loadTotalTime = 0;
    }

    /// <summary>
    /// Coroutine meant to be run by StartCoroutine. When callback is given, the instantiated object
    /// goes to it instead of theObject, and AssetLoaded is not raised.
    /// </summary>
    public IEnumerator _DownloadAssetBundle(bool instantiate, string assetName = null, bool setActive = false, bool keepAssetBundle = false,
                                            Action<UnityEngine.Object> callback = null, bool actualVersion = false)
    {
        // wait until any other download doesn't finish first
        while(m_LoadingAssetBundle)
        {
            yield return 0;
        }

        // use latest cached version if available and requested
        int loadVersion = version;
        // actualVersion forces the declared version even when an older version is cached.
        if(cachedVersion > 0 && !actualVersion)
        {
            loadVersion = cachedVersion;
        }

        // An expired or missing url is still usable when the bundle for loadVersion is already in
        // the cache.
        if(!isUrlValid && !Caching.IsVersionCached(url, loadVersion))
        {
            yield break;
        }

        // A bundle still held from an earlier call with keepAssetBundle is reused without
        // downloading.
        if (!assetBundle)
        {
            m_LoadingAssetBundle = true;
            loadStartTime = Time.realtimeSinceStartup;
            loadTotalTime = 0.0f;
            m_Www = WWW.LoadFromCacheOrDownload(url, loadVersion);

            // wait for bundle to load
            float progress = 0.0f;
            float time = Time.time;
            while (!m_Www.isDone && string.IsNullOrEmpty(m_Www.error))
            {
                yield return 0;

                // Release sets m_Www to null; this ends the coroutine and frees the lock for later
                // downloads.
                if (m_Www == null)
                {
                    m_LoadingAssetBundle = false;
                    yield break;
                }

                // timeout
                if(progress == m_Www.progress)
                {
                    // Once progress reaches 1.0 the timer no longer applies, so the loop waits for
                    // isDone however long it takes.
                    if(progress < 1.0f) // need to protect against m_Www.isDone in wrong state for one frame
                    {
                        if(Time.time - time > DOWNLOAD_TIMEOUT)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    progress = m_Www.progress;
                    time = Time.time;
                }
            }
               
            // Covers both a reported error and the timeout break.
            if (!m_Www.isDone || !string.IsNullOrEmpty(m_Www.error))
            {
                cachedVersion = -1;
                // A timeout has no error text, so m_DownloadError keeps its previous value in that
                // case.
                ProcessError(m_Www.error, ref m_DownloadError);              
                // Progress is reported as a percentage rounded up, so 0.305 becomes 31.
                Analytics.ReportProductDownloadFailed(url, version, Mathf.CeilToInt(progress * 100), m_Www.error);
                m_Www.Dispose();
                m_Www = null;
                if(AssetLoaded != null && callback == null)
                {
                    AssetLoaded(m_Parent, null, url, true);
                }
                m_LoadingAssetBundle = false;
                yield break;
            }

           // must be out of using scope (see http://unity3d.com/support/documentation/ScriptReference/WWW.assetBundle.html)
            assetBundle = m_Www.assetBundle;

            m_Www.Dispose();
            m_Www = null;
            m_LoadingAssetBundle = false;
        }

        // Reached only with a loaded or held bundle; records which version is now available for
        // later calls.
        cachedVersion = loadVersion;
        loadTotalTime = Time.realtimeSinceStartup - loadStartTime;

        if (instantiate)
        {
            UnityEngine.Object otherObj;
            UnityEngine.Object obj;
            if (string.IsNullOrEmpty(assetName))
            {
                // With no assetName the bundle's main asset is cloned.
                obj = UnityEngine.Object.Instantiate( assetBundle.mainAsset );
            }
            else
            {
                otherObj = assetBundle.Load(assetName);
                // Textures are returned as loaded, without cloning; a null from Load stays null,
                // so nothing is stored or passed on.
                obj = otherObj == null || otherObj is Texture2D ? otherObj : UnityEngine.Object.Instantiate(otherObj);
            }

            if(obj)
            {
                if(callback != null)
                {
                    callback(obj);
                }
                else
                {
                    theObject = obj;
                    GameObject go = theObject as GameObject;
                    if(go != null)
                    {
                        // GameObjects stay inactive unless setActive is true.
                        go.SetActive(setActive);
                    }
                }
            }
        }

        if (!keepAssetBundle)
        {
            // Called with false, so instantiated objects survive the unload.
            UnloadAssetBundle();
        }

        // A success clears any error from an earlier attempt.
        m_DownloadError = E_Error.None;
        
        if(AssetLoaded != null && callback == null)
        {
            // When instantiate is false, theObject keeps whatever an earlier call stored.
            AssetLoaded(m_Parent, theObject, url);
        }              
    }

    /// <summary>
    /// Passing true also destroys objects loaded from the bundle; false keeps them alive.
    /// </summary>
    public void UnloadAssetBundle(bool unloadAllLoadedObjects = false)
    {
        if (assetBundle)
        {
            assetBundle.Unload(unloadAllLoadedObjects);
            assetBundle = null;
        }
    }

    /// <summary>
    /// Disposing an in-flight WWW here ends a running download coroutine on its next frame.
    /// </summary>
    public void Release(bool unloadAllLoadedObjects = false)
    {
        UnloadAssetBundle(unloadAllLoadedObjects);

        if (theObject)
        {
            theObject = null;
        }

        if (m_Www != null)
        {
            m_Www.Dispose();
            m_Www = null;
        }

        url = string.Empty;
        version = 0;
        m_ExpirationDate = DateTime.MaxValue;
    }

    /// <summary>
    /// Matches by substring in a fixed order, and the first match wins; any other non-empty text
    /// becomes Undefined, while null or empty text leaves toWrite untouched.
    /// </summary>
    private static void ProcessError(string sError, ref E_Error toWrite)
    {
        if ( string.IsNullOrEmpty(sError) )
            return;

        if ( sError.Contains( Error_BundleIsNotCompatible ) )
        {
            toWrite = E_Error.BundleNotCompatible;
        }
        else if ( sError.Contains( Error_HostNotResovled ) )
        {
            toWrite = E_Error.HostNotResovled;
        }
        else if ( sError.Contains( Error_FileNotFound ) )
        {
            toWrite = E_Error.FileNotFound;
        }
        else
        {
            toWrite = E_Error.Undefined;
        }
    }
}

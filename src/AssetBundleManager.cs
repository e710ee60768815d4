/*
 * Loads Unity asset bundles through WWW requests, tracks them in a shared list keyed by lowercase
 * ID, and lets callers poll or wait until they are loaded. DownloadBundle registers a Bundle
 * before its request finishes, so GetBundle, bundleExists and the progress methods see it at once
 * and no second request is started for it. A coroutine retries any failed request on the same URL
 * every half second with no retry limit. ExpliciteDownloadBundle downloads outside the list, and
 * its caller keeps the returned Bundle and frees it with UnloadBundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; every other method reads the list on that instance.
    /// </summary>
    public static AssetBundleManager Instance;

    [Serializable]
    public class Bundle
    {
        public string ID;
        public AssetBundle AssetBundle;
        public WWW www;
        public bool isDone;
    }

    public List<Bundle> AssetBundles;

    /// <summary>
    /// Read from PlayerPrefs on every access, so a stored "AssetURLBase" value replaces the default
    /// URL for all later explicit downloads.
    /// </summary>
    public static string AssetURLBase { get { return PlayerPrefs.GetString("AssetURLBase", "https://assets.example/"); } }


    void Awake()
    {
        // Only the first instance to wake sets Instance and creates the list; later instances
        // leave both as they are.
        if (Instance == null)
        {
            Instance = this;
            AssetBundles = new List<Bundle>();
        }
    }
    /// <summary>
    /// Attention : les downloads explicite doivent être libérés explicitement par UnloadBundle(...)
    /// La ressource téléchargée n'est PAS stockée dans la liste des bundles téléchargés !
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="path">Path.</param>
    public Bundle ExpliciteDownloadBundle(string name, string path = "")
    {
        // Returns at once with AssetBundle still null; the caller polls isDone, which only this
        // explicit path ever sets.
        Bundle result = new Bundle();
        result.ID = name;

        // The name is not lowercased here, so for name "Hero" and path "ui/" the request is base +
        // "AssetBundlesAndroid/ui/Hero.unity3d".
        WWW newWWW = new WWW(AssetURLBase+"AssetBundlesAndroid/" + path + name + ".unity3d");
        result.www = newWWW;

        StartCoroutine(ExpliciteDownloadBundle(newWWW, result, path));
        return result;
    }

    IEnumerator ExpliciteDownloadBundle(WWW www, Bundle bundle, string path = "")
    {
        yield return www;

        if (www == null || www.error != null)
        {
            if (www.error != null)
            {
				Debug.LogError("Explicite Download Bundle Error(WWW) : " + www.error+", url : "+www.url);
            }


            // Waits half a second, then starts a fresh request on the same URL in a new coroutine;
            // storing the new WWW in the bundle lets progress queries follow the retry.
            yield return new WaitForSeconds(.5f);

            WWW newWWW = new WWW(www.url);
            bundle.www = newWWW;

            StartCoroutine(ExpliciteDownloadBundle(newWWW, bundle, path));
        }
        else
        {
            Debug.Log("Explicite dowload ended : " + www.url);
            bundle.AssetBundle = www.assetBundle;
            bundle.isDone = true;

        }

    }

    #region bundle work
    public void DownloadBundle(string name, string path = "")
    {
        // IDs are stored lowercase, so "Hero" and "hero" share one entry.
        name = name.ToLower();
        if (!bundleExists(name))
        {
            Bundle bundle = new Bundle();
            bundle.ID = name;
            WWW www = null;

            string url = null ; 

            // A copy under persistentDataPath/Bundles/ is used in preference to the one under
            // streamingAssetsPath.
            if(System.IO.File.Exists(Application.persistentDataPath + "/Bundles/"+path+name+".unity3d")){
                url = "file://"+Application.persistentDataPath + "/Bundles/" ;
            }
            else{
                url = Application.streamingAssetsPath+"/Bundles/" ;
            }

            url += path + name + ".unity3d" ; 

            Debug.Log("Loading : "+url);

            www = new WWW(url);
            bundle.www = www;

            // Added before the request finishes, so bundleExists blocks duplicate downloads while
            // AssetBundle stays null until loading succeeds.
            AssetBundles.Add(bundle);

            StartCoroutine(downloadBundle(www, bundle, path));
        }
    }

    IEnumerator downloadBundle(WWW www, Bundle bundle, string path = "")
    {
        yield return www;
        
        if (www == null || www.error != null)
        {
            if (www.error != null)
            {
                Debug.LogError("Download Bundle Error(WWW) : " + www.error+", url : "+www.url);
            }


            yield return new WaitForSeconds(.5f);

            WWW newWWW = new WWW(www.url);
            bundle.www = newWWW;

            StartCoroutine(downloadBundle(newWWW, bundle, path));
        }
        else
        {
            bundle.AssetBundle = www.assetBundle;
        }

    }
    #endregion

    #region multi bundle work
    public void DownloadBundles(List<string> names, string path = "")
    {
        foreach (string n in names)
        {
            DownloadBundle(n,path);
        }
    }

    /// <summary>
    /// Each key is a bundle name and its value is the path passed to DownloadBundle.
    /// </summary>
    public void DownloadBundles(Dictionary<string, string> bundles)
    {
        foreach (KeyValuePair<string, string> kp in bundles)
        {
            DownloadBundle(kp.Key, kp.Value);
        }
    }
    #endregion

    #region delete Unload

    /// <summary>
    /// Attention : DISCOURAGED ! (Certains champs sont nuls) -> ne sert qu'au release des ressource téléchargées avec ExpliciteDownloadBundle(...)
    /// Attention : elle sert un poil a tout (destructeur de WWW etc).  N'utiliser que si explicitement connu des besoins en mémoire 
    /// </summary>
    /// <param name="bundle">Bundle.</param>
    public void UnloadBundle(Bundle bundle)
    {
        if (bundle.AssetBundle != null)
        {
            // Unload(true) also destroys objects already loaded from the bundle.
            bundle.AssetBundle.Unload(true);
        }
        bundle.AssetBundle = null;
        bundle.ID = null;
        bundle.www = null;

        //ceci est une action dangereuse
        if (!AssetBundles.Remove(bundle))
        {
            Debug.LogError("Fail to remove bundle from list!");
        }
    }

    /// <summary>
    /// Attention : elle sert un poil a tout (destructeur de WWW etc).  N'utiliser que si explicitement connu des besoins en mémoire 
    /// </summary>
    /// <param name="bundleID">Bundle ID.</param>
    public void UnloadBundle(string bundleID)
    {
        Bundle bundle = null;

        foreach (Bundle b in AssetBundles)
        {
            // Matches the ID exactly with no lowercasing; an unknown ID returns without doing
            // anything.
            if (b.ID == bundleID)
            {   
                bundle = b;
                break;
            }
        }


        if (bundle == null ){
			return ; 
		}
        UnloadBundle(bundle);
    }

    #endregion

    #region get bundle data

    /// <summary>
    /// The result follows the order of the bundle list, not of names, and skips names that are not
    /// registered, so it may be shorter than names.
    /// </summary>
    public WWW[] GetWWWs(string[] names)
    {
        List<WWW> result = new List<WWW>();

        List<string> containNameList = new List<string>(names);

        foreach (Bundle b in AssetBundles)
        {
            if (containNameList.Contains(b.ID))
            {
                result.Add(b.www);
            }
        }

        return result.ToArray();

    }

    /// <summary>
    /// Matches without lowercasing and returns 0 when no registered bundle has this ID.
    /// </summary>
    public float GetDownloadProgress(string name)
    {
        foreach (Bundle b in AssetBundles)
        {
            if (b.ID == name)
            {
                if (b.www != null)
                {
                    return b.www.progress;
                }
            }
        }

        return 0;
    }

    public float GetDownloadProgress(List<string> names)
    {
        float result = 0;

        foreach (Bundle b in AssetBundles)
        {
            if (names.Contains(b.ID))
            {
                result += b.www.progress;
            }
        }

        // Names not yet registered add 0, so for names a and b with only a registered at progress
        // 1.0 the result is 0.5; an empty list gives NaN.
        return result / names.Count;

    }

    public AssetBundle GetBundle(string name, string path = "")
    {
        name = name.ToLower();
        foreach (Bundle b in AssetBundles)
        {
            if (b.ID == name)
            {
                if (b.AssetBundle != null)
                {
                    return b.AssetBundle;
                }
            }
        }
        // DownloadBundle does nothing for a name that is already registered, so repeated calls
        // while a bundle loads start only one request.
        DownloadBundle(name, path);
        return null;
    }

    public AssetBundle GetBundleNoDownload(string name)
    {
        foreach (Bundle b in AssetBundles)
        {
            if (b.ID == name)
            {
                // Unlike GetBundle, no lowercasing is done, so the name must already be lowercase
                // to match an ID registered by DownloadBundle.
                return b.AssetBundle; //may be null
            }
        }
        return null;
    }

    IEnumerator waitForBundle(string name, Action callback)
    {
        // Each frame GetBundle is called with the default empty path, so a bundle not yet
        // registered is requested from the Bundles root.
        while (GetBundle(name) == null)
            yield return null;

        callback();
    }

    IEnumerator waitForBundle(string name, Action<KeyValuePair<string, string>, GameObject[], Dictionary<string, GameObject>> callback, KeyValuePair<string, string> position, GameObject[] localizations, Dictionary<string, GameObject> characters)
    {
        while (GetBundle(name) == null)
        {
            yield return null;
        }

        // The three extra arguments are handed to the callback unchanged once the bundle is
        // loaded.
        callback(position, localizations, characters);
    }

    IEnumerator waitForBundles(List<string> names, Action callback)
    {
        bool oneIsNull = true;
        // Rechecks every name each frame and stops at the first one not yet loaded; it yields one
        // more frame before the callback even when all are ready.
        while (oneIsNull)
        {
            oneIsNull = false;
            foreach (string n in names)
            {
                if (GetBundle(n.ToLower()) == null)
                {
                    oneIsNull = true;
                    break;
                }
            }
            yield return null;
        }

        callback();
    }

    public void WaitForBundle(string name, Action<KeyValuePair<string, string>, GameObject[], Dictionary<string, GameObject>> callback, KeyValuePair<string, string> position, GameObject[] localizations, Dictionary<string, GameObject> characters)
    {
        StartCoroutine(waitForBundle(name, callback, position, localizations, characters));
    }

    public void WaitForBundle(string name, Action callback)
    {
        StartCoroutine(waitForBundle(name, callback));
    }

    public void WaitForBundles(List<string> names, Action callback)
    {
        StartCoroutine(waitForBundles(names, callback));
    }
    #endregion

    /// <summary>
    /// Compares IDs exactly, so callers pass a lowercase name to match entries added by
    /// DownloadBundle.
    /// </summary>
    public bool bundleExists(string name)
    {
        foreach (Bundle b in AssetBundles)
        {
            if (b.ID == name)
            {
                return true;
            }
        }

        return false;
    }
}

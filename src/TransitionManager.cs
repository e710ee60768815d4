/*
 * Keeps one shared instance that, on Awake, reads a fixed transition JSON from StreamingAssets and
 * downloads every bundle listed under assetsToLoad. Once AssetBundleManager reports them ready, it
 * sorts each bundle's main asset into an atlas list or a texture list. getLoadedAtlas and
 * getLoadedTexture then look those assets up by name; before loading finishes they find nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TransitionManager : MonoBehaviour {

	// singleton instance
	private static TransitionManager _instance;
	public static TransitionManager Instance {
		get  {
			return _instance;
		}
	}

	// Ressource list ofr transition
	// Les Atlas utilisés par le transition manager
	private List<UIAtlas> loadedAtlas;
	// Les textures utilisées par les atlas
	private List<Texture> loadedTexture;

		
	private List<string> toWait;

	public void Awake() {
		// The first instance wins; a later one only logs a message, loads nothing and leaves its
		// own lists null.
		if (_instance == null) {

			_instance = this;

			loadedAtlas = new List<UIAtlas>();
			loadedTexture = new List<Texture>();

			LoadTransitionInfo("TR.02_to_01.json");

		} else {
			Debug.Log ("TransitionManager - Awake : try to resinstanciate.");
		}	
	}

	public void LoadTransitionInfo(string TransitionName) {
		WWW www = new WWW(Application.streamingAssetsPath + "/Transition/" + TransitionName);
		StartCoroutine(getJsonInJar(www));
	}


	IEnumerator getJsonInJar (WWW www) {
		yield return www;
		if (www != null && www.error == null) {
			JSONObject levelJson = new JSONObject(www.text);
			LoadTransitionAssets(levelJson);
		}
		else {
			Debug.LogError("WWW failed to get jarred json: " + www.error + ", www : " + www.url);
		}
	}

	private void LoadTransitionAssets (JSONObject jso) {
		toWait = new List<string> ();
		List<JSONObject> jsoAssetsToLoad = jso.GetField ("assetsToLoad").list;
		
		foreach (JSONObject level in jsoAssetsToLoad) {
			Debug.Log ("TransitionManager - LoadTransitionAssets : " + level.GetField ("name").str + ", " + level.GetField ("type").str);
			// Each entry needs a name and a type, and the type becomes the folder the bundle is
			// fetched from, e.g. "Atlas" gives "Atlas/".
			AssetBundleManager.Instance.DownloadBundle (level.GetField ("name").str, level.GetField ("type").str + "/");
			toWait.Add (level.GetField ("name").str);
		}
		
		AssetBundleManager.Instance.WaitForBundles (toWait, LoadingFinished);
		
	}
	
	public void LoadingFinished () {
		
		foreach (string assetName in toWait) {
			AssetBundle bundle = AssetBundleManager.Instance.GetBundle(assetName, string.Empty);
			
			// Save Atlas
			if ((bundle.mainAsset as GameObject) != null) {
				loadedAtlas.Add ((bundle.mainAsset as GameObject).GetComponent<UIAtlas>());
			}
			
			// Save Textures
			if ((bundle.mainAsset as Texture) != null) {
				loadedTexture.Add (bundle.mainAsset as Texture);
			}
		}
	}


	public Texture getLoadedTexture(string nameTex) {
		// A linear search by name returns the first match; with no match it logs an error and
		// returns null.
		foreach (Texture tex in loadedTexture) {
			if(tex.name == nameTex){
				return tex;
			}
		}
		Debug.LogError ("TransitionManager  - getLoadedTexture : Could not found : " + nameTex);
		return null;
	}

	public UIAtlas getLoadedAtlas(string nameAtl) {
		foreach (UIAtlas atl in loadedAtlas) {
			if(atl.name == nameAtl){
				return atl;
			}
		}
		Debug.LogError ("TransitionManager  - getLoadedAtlas : Could not found : " + nameAtl);
		return null;
	}

}

/*
 * Looks up a named asset of a requested type in every AssetStack in the scene. The first match, in
 * the order FindObjectsOfType returns the stacks, wins.
 */
using System;
using UnityEngine;

public class AssetLoader : MonoBehaviour {
    private AssetStack[] containers;

    public T LoadAsset<T>(string assetName) where T : UnityEngine.Object {
        if (containers != null) {
            foreach (AssetStack container in containers) {
                T result = container.getAsset<T>(assetName);
                if (result != null)
                    return result;
            }
        }
        return null;
    }

    public void GetContainer() {
        // Called on enable and after each level load so that stacks from the new scene replace
        // those from the old one.
        containers = FindObjectsOfType<AssetStack>();
    }

    public void OnEnable() {
        GetContainer();
    }
    private void OnLevelWasLoaded(int level) {
        GetContainer();
    }
}

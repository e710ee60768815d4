/*
 * Holds a list of objects and returns the first one whose name and type both match, or null when
 * none does.
 */
using UnityEngine;

public class AssetStack : MonoBehaviour {
    public UnityEngine.Object[] Objects;

    public T getAsset<T>(string name) where T : UnityEngine.Object {
        foreach (UnityEngine.Object o in Objects) {
            if (o != null && o.name == name && o is T)
                return o as T;
        }
        return null;
    }
}

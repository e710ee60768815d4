/*
 * Sets manualHeight so 2048 spans the screen width: 1920x1080 gives 1151.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class UIRootRatio : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		UIRoot ur = GetComponent<UIRoot>();
		ur.manualHeight=(int)(2048/((float) Screen.width/ (float) Screen.height))-1;
	}
}

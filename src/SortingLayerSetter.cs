using UnityEngine;

public class SortingLayerSetter : MonoBehaviour {

	/// <summary>
	/// Public field, so a value set in the Inspector replaces the default of 1.
	/// </summary>
	public int SortingLayer = 1;
	// Use this for initialization
	void Start () {
	}
}

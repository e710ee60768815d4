/*
 * At Start, copies the chosen sorting layer name and order onto this object's renderer and onto
 * its particle system's renderer.
 */
using UnityEngine;

public class ParticleSortLayer : MonoBehaviour {
	public string LayerName="UI";
	public int sortingOrder=2;

	// Use this for initialization
	void Start () {
		
		this.gameObject.renderer.sortingLayerName = LayerName;
		this.gameObject.GetComponent<ParticleSystem>().renderer.sortingLayerName = LayerName;
		this.gameObject.renderer.sortingOrder=sortingOrder;
		this.gameObject.GetComponent<ParticleSystem>().renderer.sortingOrder=sortingOrder;
	}
}

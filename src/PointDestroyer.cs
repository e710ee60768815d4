/*
 * Destroys its own game object when Destroyer is called.
 */
using UnityEngine;

public class PointDestroyer : MonoBehaviour {

	public void Destroyer () {
		Destroy (gameObject);
	}
}

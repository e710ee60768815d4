/*
 * Destroys its object once its particle system has nothing left alive; without a particle system,
 * it never does.
 */
using UnityEngine;

public class SelfDestroyer : MonoBehaviour {

	void FixedUpdate () {
		if ( GetComponent<ParticleSystem>() && !GetComponent<ParticleSystem>().IsAlive() ) {
			Destroy( gameObject );	/*/.....and destroy this object*/
		}
	}
}

/*
 * Holds a volume and sound type, set in the inspector, for its object.
 */
using UnityEngine;

public class SoundDetails : MonoBehaviour {

	public float volume = 0.0f;
	public AudioManager.SoundType type;

}

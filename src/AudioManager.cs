// AudioManager : les musiques et les effets sonores du jeu, chargés par leur nom depuis Resources.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * Script de gestion du son, sur la racine persistante de la scène 0
 * Chaque son a son enfant, avec son AudioSource et son SoundDetails.
 * */
public class AudioManager : MonoBehaviour {
	public enum SoundType {
		Music,
		FX
	}

	/// <summary>
	/// Instance statique : la première à se réveiller
	/// </summary>
	private static AudioManager mInstance;
	public static AudioManager Instance {
		get { return mInstance; }
	}

	/// <summary>
	/// Durée de FadeVolum, en secondes
	/// </summary>
	const float FadeDuration = 0.5f;

	Dictionary<string, AudioSource> sounds = new Dictionary<string, AudioSource>();
	List<string> toUnload = new List<string>();
	List<AudioSource> fading = new List<AudioSource>();

	void Awake() {
		if (mInstance == null)
			mInstance = this;
	}

	/// <summary>
	/// Les sons demandés par AddToUnload sont arrêtés et libérés une fois la scène suivante chargée.
	/// </summary>
	void OnLevelWasLoaded(int level) {
		foreach (string name in toUnload) {
			AudioSource source;
			if (sounds.TryGetValue(name, out source)) {
				source.Stop();
				fading.Remove(source);
				Resources.UnloadAsset(source.clip);
				Destroy(source.gameObject);
				sounds.Remove(name);
			}
		}
		toUnload.Clear();
	}

	/// <summary>
	/// Charge le son sans le jouer (rien à faire s'il est déjà chargé).
	/// </summary>
	public void PreLoadSound(string name) {
		Load(name);
	}

	/// <summary>
	/// Charge le son si besoin, puis le joue (en boucle par défaut : musiques du menu et des transitions) à la place des autres musiques.
	/// </summary>
	public void LoadAndPlay(string name, bool loop = true, bool stopOtherMusic = true) {
		Play(name, loop, stopOtherMusic);
	}

	/// <summary>
	/// Joue le son (chargé s'il ne l'est pas encore) au volume de son type ; stopOtherMusic arrête d'abord les autres musiques.
	/// </summary>
	public void Play(string name, bool loop = false, bool stopOtherMusic = false) {
		AudioSource source = Load(name);
		if (stopOtherMusic) {
			foreach (AudioSource other in sounds.Values)
				if (other != source && TypeOf(other) == SoundType.Music)
					other.Stop();
		}
		fading.Remove(source);
		source.loop = loop;
		source.volume = VolumeOf(source);
		source.Play();
	}

	public void Stop(string name) {
		AudioSource source;
		if (sounds.TryGetValue(name, out source))
			source.Stop();
	}

	public void ChangeFXVolum(float volume) {
		ChangeVolum(SoundType.FX, volume);
	}

	public void ChangeMusicVolum(float volume) {
		ChangeVolum(SoundType.Music, volume);
	}

	/// <summary>
	/// Baisse les musiques jusqu'au silence en FadeDuration, puis les arrête ; le prochain Play d'une musique la relance à son volume.
	/// </summary>
	public void FadeVolum() {
		StopCoroutine("FadeMusic");
		fading = new List<AudioSource>();
		foreach (AudioSource source in sounds.Values)
			if (TypeOf(source) == SoundType.Music)
				fading.Add(source);
		StartCoroutine("FadeMusic");
	}

	IEnumerator FadeMusic() {
		float left = FadeDuration;
		while (left > 0) {
			yield return null;
			left -= Time.deltaTime;
			foreach (AudioSource source in fading)
				source.volume = VolumeOf(source) * Mathf.Max(left, 0) / FadeDuration;
		}
		foreach (AudioSource source in fading)
			source.Stop();
	}

	/// <summary>
	/// Le son sera arrêté et libéré une fois la scène suivante chargée.
	/// </summary>
	public void AddToUnload(string name) {
		toUnload.Add(name);
	}

	/// <summary>
	/// La source du son, créée au premier appel : un enfant nommé comme le son, avec son AudioSource et son SoundDetails.
	/// </summary>
	AudioSource Load(string name) {
		AudioSource source;
		if (!sounds.TryGetValue(name, out source)) {
			GameObject go = new GameObject(name);
			go.transform.parent = transform;
			source = go.AddComponent<AudioSource>();
			source.clip = Resources.Load(name) as AudioClip;
			SoundDetails details = go.AddComponent<SoundDetails>();
			details.volume = 1;
			details.type = name.ToLower().StartsWith("msc") ? SoundType.Music : SoundType.FX;
			sounds.Add(name, source);
		}
		return source;
	}

	SoundType TypeOf(AudioSource source) {
		return source.GetComponent<SoundDetails>().type;
	}

	/// <summary>
	/// Volume du son : celui de son SoundDetails fois le réglage de son type (1 sans réglage).
	/// </summary>
	float VolumeOf(AudioSource source) {
		SoundDetails details = source.GetComponent<SoundDetails>();
		string pref = details.type == SoundType.Music ? "MusicVolume" : "SoundVolume";
		return details.volume * PlayerPrefs.GetFloat(pref, 1);
	}

	void ChangeVolum(SoundType type, float volume) {
		foreach (AudioSource source in sounds.Values)
			if (TypeOf(source) == type)
				source.volume = source.GetComponent<SoundDetails>().volume * volume;
	}
}

// Stand-in for the Unity engine's renderer and devices: textures, materials, renderers, colliders, particles, animator, camera and audio.
// Nothing is drawn or heard: each keeps what the game sets, and the text screen of the NGUI stand-in prints it.
using System;
using System.Text;

namespace UnityEngine {

	public class Texture : Object {
		public int width;
		public int height;
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		internal static bool IsPng(byte[] bytes) {
			return bytes.Length > 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
		}

		/// <summary>
		/// The size is read from the PNG header.
		/// </summary>
		internal static Texture2D FromPng(string name, byte[] bytes) {
			Func<int, int> at = i => bytes[i] << 24 | bytes[i + 1] << 16 | bytes[i + 2] << 8 | bytes[i + 3];
			return new Texture2D(at(16), at(20)) { name = name };
		}
	}

	public class TextAsset : Object {
		public string text;
	}

	public class Shader : Object {
		public static Shader Find(string name) {
			return new Shader { name = name };
		}
	}

	public class Material : Object {
		public Shader shader;
		public Texture mainTexture;

		public Material(Shader shader) {
			this.shader = shader;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Material material;
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	/// <summary>
	/// Alive for its delay and duration after it starts: when played, or when first asked.
	/// </summary>
	public class ParticleSystem : Component {
		public float startDelay;
		public float duration = 1;
		double startTime = -1;

		public void Play() {
			startTime = EngineHost.now;
		}

		public bool IsAlive() {
			if (startTime < 0)
				Play();
			return EngineHost.now < startTime + startDelay + duration;
		}
	}

	public class Animator : Behaviour {
		/// <summary>
		/// The last state played.
		/// </summary>
		public string state;

		public void Play(string stateName) {
			state = stateName;
		}
	}

	public class Camera : Behaviour {
		public Color backgroundColor;
	}

	public class AudioClip : Object {
		public float length;

		/// <summary>
		/// The length is read from a WAV header (byte rate at 28, data size at 40); other files give 0.
		/// </summary>
		internal static AudioClip FromFile(string name, byte[] bytes) {
			AudioClip clip = new AudioClip { name = name };
			if (bytes.Length >= 44 && Encoding.ASCII.GetString(bytes, 8, 4) == "WAVE")
				clip.length = (float)BitConverter.ToInt32(bytes, 40) / BitConverter.ToInt32(bytes, 28);
			return clip;
		}
	}

	/// <summary>
	/// Plays nothing: it is playing from Play until Stop, or until its clip's length has passed when it doesn't loop.
	/// </summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool mute;
		double playedAt = -1;

		public bool isPlaying {
			get { return playedAt >= 0 && (loop || clip == null || EngineHost.now < playedAt + clip.length); }
		}

		public void Play() {
			playedAt = EngineHost.now;
		}

		public void Stop() {
			playedAt = -1;
		}
	}
}

// Stand-in for the Unity engine: Application, Time, Input, Debug, Random, Screen, SystemInfo, PlayerPrefs, Resources, WWW and AssetBundle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

	public static class Application {
		static string m_persistentDataPath = string.Empty;

		/// <summary>
		/// Set by the host; PlayerPrefs are kept in this folder too.
		/// </summary>
		public static string persistentDataPath {
			get { return m_persistentDataPath; }
			set {
				m_persistentDataPath = value;
				PlayerPrefs.Reload();
			}
		}

		public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		/// <summary>
		/// The machine's language where the enum knows it; the host or a test may set another.
		/// </summary>
		public static SystemLanguage systemLanguage = SystemLanguageOf(CultureInfo.CurrentUICulture);

		public static int loadedLevel;

		public static void LoadLevel(int index) {
			EngineHost.LoadLevel(index);
		}

		static SystemLanguage SystemLanguageOf(CultureInfo culture) {
			SystemLanguage language;
			string name = culture.TwoLetterISOLanguageName == "iv" ? string.Empty : new CultureInfo(culture.TwoLetterISOLanguageName).EnglishName;
			return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
		}
	}

	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
		Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
		Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public static class Time {
		/// <summary>
		/// Time.time and deltaTime in this stub ignore this value, while Unity scales both by it.
		/// </summary>
		public static float timeScale = 1;

		public static float time {
			get { return (float)EngineHost.now; }
		}

		public static float deltaTime {
			get { return EngineHost.FrameTime; }
		}
	}

	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space, Menu,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow
	}

	/// <summary>
	/// Mouse button 0 and keys, as the host holds them: a change takes effect at the next frame's start.
	/// </summary>
	public static class Input {
		static bool mouseWanted, mouseHeld, mouseDown, mouseUp;
		static readonly HashSet<KeyCode> wanted = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		public static void SetMouseButton(bool isHeld) {
			mouseWanted = isHeld;
		}

		public static void SetKey(KeyCode key, bool isHeld) {
			if (isHeld)
				wanted.Add(key);
			else
				wanted.Remove(key);
		}

		internal static void NewFrame() {
			mouseDown = mouseWanted && !mouseHeld;
			mouseUp = !mouseWanted && mouseHeld;
			mouseHeld = mouseWanted;
			down.Clear();
			up.Clear();
			down.UnionWith(wanted.Except(held));
			up.UnionWith(held.Except(wanted));
			held.Clear();
			held.UnionWith(wanted);
		}

		internal static void Reset() {
			mouseWanted = false;
			wanted.Clear();
			NewFrame();
		}

		public static bool GetMouseButtonDown(int button) {
			return button == 0 && mouseDown;
		}

		public static bool GetMouseButtonUp(int button) {
			return button == 0 && mouseUp;
		}

		public static bool GetKeyDown(KeyCode key) {
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key) {
			return up.Contains(key);
		}

		public static bool GetKey(KeyCode key) {
			return held.Contains(key);
		}
	}

	public static class Debug {
		public static void Log(object message, Object context = null) {
			Console.WriteLine(message);
		}

		public static void LogError(object message, Object context = null) {
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception) {
			Console.WriteLine("Exception: " + exception);
		}
	}

	public static class Random {
		static int m_seed = Environment.TickCount;
		static System.Random rng = new System.Random(m_seed);

		public static int seed {
			get { return m_seed; }
			set {
				m_seed = value;
				rng = new System.Random(value);
			}
		}

		public static float value {
			get { return (float)rng.NextDouble(); }
		}

		public static float Range(float min, float max) {
			// NextDouble never reaches 1, so max is never returned, while Unity's float Range can
			// return max.
			return min + (float)rng.NextDouble() * (max - min);
		}
	}

	public static class Screen {
		/// <summary>
		/// Fixed sizes in this stub; Unity reports the real screen.
		/// </summary>
		public static int width = 2048;
		public static int height = 1536;
	}

	public static class SystemInfo {
		/// <summary>
		/// The machine's id (/etc/machine-id), else its name.
		/// </summary>
		public static string deviceUniqueIdentifier {
			get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; }
		}
	}

	/// <summary>
	/// Kept in PlayerPrefs.txt under Application.persistentDataPath, a line a key, written at each change.
	/// </summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		static string FilePath {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		internal static void Reload() {
			values.Clear();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath)) {
					int tab = line.IndexOf('\t');
					values[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
		}

		public static void Save() {
			if (Application.persistentDataPath != string.Empty)
				File.WriteAllLines(FilePath, values.Select(v => v.Key + "\t" + v.Value));
		}

		static string Get(string key) {
			string v;
			return values.TryGetValue(key, out v) ? v : null;
		}

		static void Set(string key, string value) {
			values[key] = value;
			// Each change rewrites the file at once, while Unity writes on Save or when the
			// application quits.
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0) {
			string v = Get(key);
			// A key stored with SetFloat or SetString can make int.Parse throw here, whereas Unity
			// returns the default for a key of another type.
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue = 0) {
			string v = Get(key);
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue = "") {
			return Get(key) ?? defaultValue;
		}

		public static void SetInt(string key, int value) {
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value) {
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value) {
			Set(key, value);
		}

	}

	/// <summary>
	/// Loads from the folder Resources beside the program: sounds as AudioClip, .txt as TextAsset, .png as Texture2D.
	/// </summary>
	public static class Resources {
		public static Object Load(string path) {
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null)
				return null;
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLower()) {
				case ".txt":
					return new TextAsset { name = name, text = File.ReadAllText(file) };
				case ".png":
					return Texture2D.FromPng(name, File.ReadAllBytes(file));
				default:
					return AudioClip.FromFile(name, File.ReadAllBytes(file));
			}
		}

		public static T Load<T>(string path) where T : Object {
			return Load(path) as T;
		}

		public static void UnloadAsset(Object assetToUnload) {
			assetToUnload.destroyed = true;
		}
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// A request: a path (with or without file://) is read from disk at once, an http(s) address by a real request.
	/// </summary>
	public class WWW {
		static readonly HttpClient client = new HttpClient();
		readonly Task<byte[]> request;
		byte[] m_bytes;
		string m_error;
		AssetBundle m_assetBundle;

		public readonly string url;

		public WWW(string url) {
			this.url = url;
			if (url.StartsWith("http://") || url.StartsWith("https://"))
				request = client.GetByteArrayAsync(url);
			else
				try {
					m_bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
				}
				catch (Exception e) {
					m_error = e.Message;
				}
		}

		public bool isDone {
			get {
				if (request != null && request.IsCompleted && m_bytes == null && m_error == null) {
					if (request.IsCompletedSuccessfully)
						m_bytes = request.Result;
					else
						m_error = request.Exception.GetBaseException().Message;
				}
				return request == null || request.IsCompleted;
			}
		}

		public float progress {
			// Jumps from 0 to 1 when done; Unity reports partial progress while downloading.
			get { return isDone ? 1 : 0; }
		}

		public string error {
			get { return isDone ? m_error : null; }
		}

		public byte[] bytes {
			get { return isDone ? m_bytes : null; }
		}

		public string text {
			get { return bytes == null ? null : new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); }
		}

		public AssetBundle assetBundle {
			get {
				if (m_assetBundle == null && bytes != null)
					m_assetBundle = AssetBundle.FromBytes(Path.GetFileNameWithoutExtension(url), m_bytes);
				return m_assetBundle;
			}
		}
	}

	/// <summary>
	/// A bundle's main asset: a PNG file gives a Texture2D, any other file a GameObject asset carrying a UIAtlas; both named after the file.
	/// </summary>
	public class AssetBundle : Object {
		public Object mainAsset;

		internal static AssetBundle FromBytes(string name, byte[] bytes) {
			AssetBundle bundle = new AssetBundle { name = name };
			if (Texture2D.IsPng(bytes))
				bundle.mainAsset = Texture2D.FromPng(name, bytes);
			else {
				bool building = EngineHost.BuildingPrefabs;
				EngineHost.BuildingPrefabs = true;
				GameObject go = new GameObject(name);
				go.AddComponent<UIAtlas>();
				EngineHost.BuildingPrefabs = building;
				bundle.mainAsset = go;
			}
			return bundle;
		}

		public void Unload(bool unloadAllLoadedObjects) {
			if (unloadAllLoadedObjects && mainAsset != null)
				mainAsset.destroyed = true;
			destroyed = true;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute {
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) {
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) {
			m_Type0 = requiredComponent;
		}
	}

	public class UnityException : Exception {
		public UnityException(string message) : base(message) {
		}
	}
}

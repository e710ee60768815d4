/*
 * Plays a scripted cutscene between levels from a JSON file in StreamingAssets named by
 * GameManager.Instance.NextTransitionJSON. Start downloads the file. parseJsonTransition applies
 * the scene-wide settings at once and stores the root and per-element tween descriptions in
 * tweenInfosList and trElementList. loadAtlas then requests every atlas those elements need. Only
 * after the bundles arrive does LoadingFinished fill atlasElement, attach the tweens, spawn the
 * sprites, start the animator states and schedule endTransition after duration seconds, which
 * moves on to the next puzzle scene or to scene 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CatTransitionManager : MonoBehaviour {

	/// <summary>
	/// Start and end values of one tween; the same shape serves TweenPosition as positions and
	/// TweenRotation as Euler angles, with duration and startDelay in seconds.
	/// </summary>
	public class tweenInfos {
		public Vector3 startPos;
		public Vector3 endPos;
		public float duration;
		public float startDelay;
		public bool pingPong;
	};

	/// <summary>
	/// One sprite to spawn: rectangle holds its local x and y plus its width and height, startShow
	/// and endShow are delays in seconds after spawning, and tweens or tweensRot stay null when the
	/// JSON has no matching array.
	/// </summary>
	public class trElementInfos {
		public Rect rectangle;
		public string spriteName;
		public string atlasName;
		public bool isForward;
		public int depth;
		public List<tweenInfos> tweens;
		public List<tweenInfos> tweensRot;
		public float startShow;
		public bool startFade;
		public float endShow;
		public bool isFlip = false;
		public Color color;
	};

	public Animator animator;
	public GameObject nguiParent;
	public GameObject nguiParentForward;
	public GameObject elementPrefab;
	public Dictionary<string, UIAtlas> atlasElement;
	public Camera BackgroundCam;
	
	private List<tweenInfos> tweenInfosList;
	private List<trElementInfos> trElementList;

	// Fields of transitions
	private string animStateName;
	private string blendShapeStateName;
	private float duration;
	private float scale;

	/// <summary>
	/// The lists are created here, before Start, so that parsing can append to them.
	/// </summary>
	void Awake() {
		tweenInfosList = new List<tweenInfos>();
		trElementList = new List<trElementInfos>();
		ElementsSpawner.Instance.cleanElements ();

	}


	// Use this for initialization
	public void Start () {
		atlasElement = new Dictionary<string, UIAtlas>();

		// WWW can read StreamingAssets even when they sit inside an Android package, where plain
		// file access cannot.
		WWW www = new WWW(Application.streamingAssetsPath + "/Transition/" + GameManager.Instance.NextTransitionJSON);

		StartCoroutine(getJsonInJar(www));
	}
	
	
	IEnumerator getJsonInJar (WWW www) {
		// Yielding the WWW suspends the coroutine until the download ends; on an error only a log
		// is written, so nothing is spawned, no animation plays and endTransition is never
		// scheduled.
		yield return www;
		if (www != null && www.error == null) {
			JSONObject levelJson = new JSONObject(www.text);
			parseJsonTransition(levelJson);
		}
		else {
			Debug.LogError("WWW failed to get jarred json: " + www.error);
		}
	}


	private void parseJsonTransition(JSONObject json) {

		// duration, animation and music are read without a presence check; the other top-level
		// fields fall back to defaults or are skipped when absent.
		duration = json.GetField("duration").n;
		animStateName = json.GetField ("animation").str;
		// Testing the JSONObject directly checks whether the field exists.
		if (json.GetField ("blendShape")) {
			blendShapeStateName = json.GetField ("blendShape").str;
		} else {
			blendShapeStateName = "AC_Blendshapes_WalkHappy";
		}
		if (json.GetField ("scale")) {
			scale = json.GetField ("scale").f;
		} else {
			scale = 1.0f;
		}
		AudioManager.Instance.LoadAndPlay (json.GetField ("music").str, true);

		// rotation :
		if (json.GetField ("rotation")) {
			JSONObject jArr = json.GetField("rotation");
			// The components are Euler angles in degrees, e.g. {"x":0,"y":180,"z":0} turns the
			// root half a turn around Y.
			Vector3 rotation = new Vector3(jArr.GetField("x").n, jArr.GetField("y").n, jArr.GetField("z").n);
			transform.rotation = Quaternion.Euler(rotation);
		} else {
			transform.rotation = Quaternion.identity;
		}

		// changement couleur :
		if (json.GetField ("color")) {
			JSONObject jArr = json.GetField("color");
			Color newColor = new Color();
			// Alpha is forced to 1, so the JSON gives only r, g and b, each in the 0 to 1 range
			// that Unity colours use.
			newColor.a = 1.0f;
			newColor.r = jArr.GetField ("r").n;
			newColor.g = jArr.GetField ("g").n;
			newColor.b = jArr.GetField ("b").n;
			BackgroundCam.backgroundColor = newColor;
		}

		// toActivate is a semicolon-separated list of names, e.g. "A;B"; every descendant at any
		// depth whose name matches one entry exactly is activated, so children that share a name
		// all turn on.
		if (json.GetField ("toActivate") != null) {
			
			// on met tous les enfants du gameObject dans une liste
			List<GameObject> childsOfGameobject = GetAllChilds(gameObject, new List<GameObject>());

			// pour comparer avec le nom de la chaîne
			Debug.Log ("To activate : " + json.GetField ("toActivate").str);

			// récupère les actifs et les met dans un tableau
			string[] toActivateStrings = json.GetField("toActivate").str.Split(';');

			// pour chaque enfants
			foreach( GameObject i in childsOfGameobject ) {
				// pour chaque actifs
				foreach(string s in toActivateStrings) {
					if( i.name == s ) {
						i.SetActive (true);
					}
				}
			}
		}

		// Root-level tweens are only stored here and are later attached to this object itself, not
		// to a spawned element.
		if (json.GetField ("tweenPositions")) {
			List<JSONObject> tweenList = json.GetField ("tweenPositions").list;
			
			foreach(JSONObject jso in tweenList) {
				
				tweenInfosList.Add (parseATweenPos (jso));
			}
		}

		if (json.GetField ("elements")) {
			List<JSONObject> eltList = json.GetField ("elements").list;

			foreach(JSONObject eltJSO in eltList) {
				parseElements(eltJSO);
			}
		}

		// chargement des atlas
		loadAtlas ();
	}

	/// <summary>
	/// atlasElement is still empty on this first pass because it is filled only in LoadingFinished,
	/// so an atlas shared by several elements is requested and waited on once per element.
	/// </summary>
	public void loadAtlas () {
		List<string> loadingAtlasToWait = new List<string>();

		foreach (trElementInfos inf in trElementList) {
			if (atlasElement.ContainsKey(inf.atlasName) == false) {

				// trouve atlas dans la MAP
				// si pas trouvé
				// charge atlas et l'ajoute à la MAP
				AssetBundleManager.Instance.DownloadBundle (inf.atlasName, "Atlas/");
				loadingAtlasToWait.Add (inf.atlasName);
			}
		}

		// LoadingFinished runs as the callback once every named bundle is ready.
		AssetBundleManager.Instance.WaitForBundles (loadingAtlasToWait, LoadingFinished);
	}

	public void LoadingFinished () {

		foreach (trElementInfos inf in trElementList) {

			// The key check keeps an atlas shared by several elements from being added twice,
			// which Dictionary.Add would reject with an exception.
			if (atlasElement.ContainsKey(inf.atlasName) == false) {
				// The bundle's main asset is expected to be a GameObject that carries a UIAtlas.
				GameObject go = AssetBundleManager.Instance.GetBundle(inf.atlasName, string.Empty).mainAsset as GameObject;
				UIAtlas a = go.GetComponent<UIAtlas>();
				atlasElement.Add(inf.atlasName, a);
			}
		}

		foreach (tweenInfos inf in tweenInfosList) {
			addTweenPosComponent (inf, gameObject);// on applique l'info
		}

		// Atlases must be in atlasElement before this loop runs, because spawnElement looks each
		// one up by key and a missing key throws.
		foreach (trElementInfos inf in trElementList) {
			spawnElement (inf);// on applique l'info
		}

		// scale multiplies the current scale, e.g. 0.5 applied to a root at (2,2,2) gives (1,1,1).
		transform.localScale *= scale;

		animator.Play (animStateName);
		animator.Play (blendShapeStateName);
		// The timer starts when loading ends, not when the JSON was read, so download time does
		// not shorten the cutscene.
		Invoke ("endTransition", duration);

		if (GameManager.Instance != null) {
			GameManager.Instance.FadeIn ();
		}
	}

	// récupère tous les enfants
	List<GameObject> GetAllChilds(GameObject transformForSearch, List <GameObject> childsOfGameobject) {
		// Each child's descendants are added before the child itself, and the same list is filled
		// through every recursive call and then returned; inactive children are enumerated too,
		// which lets toActivate reach them.
		foreach(Transform child in transformForSearch.transform) {
	       GetAllChilds(child.gameObject, childsOfGameobject);
	       childsOfGameobject.Add (child.gameObject);
	    }
	    return childsOfGameobject;
	}


	void parseElements ( JSONObject elementJSO) {
		
		trElementInfos info = new trElementInfos();
		Rect rect = new Rect ();
		
		// isForward, depth, spriteName, posX, posY, sizeX, sizeY, start and end are read without a
		// presence check; isFlip, color, startFade, atlasName and both tween arrays fall back to
		// defaults.
		info.isForward = elementJSO.GetField("isForward").b;
		info.depth = (int) elementJSO.GetField("depth").n;

		info.spriteName = elementJSO.GetField("spriteName").str;
		rect.x = elementJSO.GetField("posX").n;
		rect.y = elementJSO.GetField("posY").n;
		rect.width = elementJSO.GetField("sizeX").n;
		rect.height = elementJSO.GetField("sizeY").n;
		info.rectangle = rect;

		info.startShow = elementJSO.GetField("start").n;
		info.endShow = elementJSO.GetField("end").n;

		if (elementJSO.GetField("isFlip")) {
			info.isFlip = elementJSO.GetField("isFlip").b;
		} else {
			info.isFlip = false;
		}

		if (elementJSO.GetField ("color")) {
			// Unlike the scene background colour, an element colour carries its own alpha.
			info.color = new Color(elementJSO.GetField("color").GetField("r").n, elementJSO.GetField("color").GetField("g").n,
			                       elementJSO.GetField("color").GetField("b").n, elementJSO.GetField ("color").GetField ("a").n);
		} else {
			info.color = Color.white;
		}

		if (elementJSO.GetField ("startFade")) {
			info.startFade = elementJSO.GetField ("startFade").b;
		} else {
			info.startFade = false;
		}

		if (elementJSO.GetField("atlasName")) {
			info.atlasName = elementJSO.GetField ("atlasName").str;
		} else {
			// Elements that give no atlasName use this default atlas.
			info.atlasName = "Atlas_Transition_01";
		}

		if (elementJSO.GetField ("tweenPositions") != null) {
			info.tweens = new List<tweenInfos>();
			List<JSONObject> tweenList = elementJSO.GetField ("tweenPositions").list;
			
			foreach(JSONObject jso in tweenList) {
				info.tweens.Add (parseATweenPos (jso));
			}
		} else {
			info.tweens = null;
		}

		if (elementJSO.GetField ("tweenRotation") != null) {
			info.tweensRot = new List<tweenInfos>();
			List<JSONObject> tweenList = elementJSO.GetField ("tweenRotation").list;
			
			foreach(JSONObject jso in tweenList) {
				info.tweensRot.Add (parseATweenPos (jso));
			}
		} else {
			info.tweensRot = null;
		}

		trElementList.Add (info);
	}

	IEnumerator activateElement(UISprite spriteElement, float delay) {
		yield return new WaitForSeconds (delay);

		spriteElement.enabled = true;
	}

	/// <summary>
	/// With shouldFadeOut set and a TweenAlpha present, the alpha tween plays back from its end
	/// value to its start value instead of the sprite being switched off; without a TweenAlpha the
	/// sprite is disabled at once.
	/// </summary>
	IEnumerator desactivateElement(UISprite spriteElement, float delay, bool shouldFadeOut = false) {
		yield return new WaitForSeconds (delay);
		if (shouldFadeOut == true && spriteElement.gameObject.GetComponent<TweenAlpha>() != null) {
			spriteElement.gameObject.GetComponent<TweenAlpha>().PlayReverse();
		}
		else{
			spriteElement.enabled = false;
		}
	}

	/// <summary>
	/// The fade-in starts when the sprite appears and takes alpha from 0 to 1. endAt is counted
	/// from that moment, so with start 2 and end 5 this fade-out call comes 7 seconds after
	/// spawning, besides the one spawnElement schedules at 5.
	/// </summary>
	IEnumerator startFade(GameObject focus,float delay, float endAt) {
		yield return new WaitForSeconds (delay);

		TweenAlpha tweenA = focus.AddComponent<TweenAlpha> ();
		tweenA.from = 0;
		tweenA.to = 1;
		tweenA.PlayForward ();

		Debug.Log ("Focus : " + focus);

		StartCoroutine (desactivateElement (focus.GetComponent<UISprite> (), endAt,true));
	}


	void spawnElement (trElementInfos inf) {

		// isForward puts the sprite under the foreground parent; otherwise it goes under the
		// background one.
		GameObject parent = this.nguiParent;
		if (inf.isForward == true) {
			parent = this.nguiParentForward;
		}

		GameObject spawnedElement = NGUITools.AddChild (parent, elementPrefab);
		UISprite spriteElement = spawnedElement.AddComponent<UISprite> ();

		// le startShow correspond à l'état normal
		// le temps de l'affichage
		// on désactive au cas ou on start à true
		if (inf.startShow > 0) {
			// A positive startShow hides the new sprite until that many seconds pass; with 0 it
			// shows at once.
			spriteElement.enabled = false;
			StartCoroutine (activateElement (spriteElement, inf.startShow));
		}

		if (inf.endShow > 0) {
			// A positive endShow hides or fades the sprite that many seconds after spawning; with
			// 0 or less it stays until the scene ends.
			StartCoroutine (desactivateElement (spriteElement, inf.endShow,inf.startFade));
		}

		spriteElement.depth = inf.depth;

		if (inf.isFlip) {
			spriteElement.flip = UIBasicSprite.Flip.Horizontally;
		}

		spriteElement.atlas = atlasElement[inf.atlasName];	// chargement atlas
		spriteElement.spriteName = inf.spriteName;
		// Sizes are truncated to whole pixels, e.g. 120.7 becomes 120.
		spriteElement.width = (int) inf.rectangle.width;
		spriteElement.height = (int) inf.rectangle.height;
		spriteElement.transform.localPosition = new Vector3 (inf.rectangle.x, inf.rectangle.y, 0.0f);
		spriteElement.color = inf.color;

		if (inf.tweens != null) {
			foreach (tweenInfos elementFromList in inf.tweens) {
				addTweenPosComponent (elementFromList, spawnedElement);
			}
		}

		if (inf.tweensRot != null) {
			foreach (tweenInfos elementFromList in inf.tweensRot) {
				addTweenRotComponent (elementFromList, spawnedElement);
			}
		}

		// The fade-in is keyed on the same flag that turned the end-of-show hide into a fade-out.
		if (inf.startFade) {
			StartCoroutine (startFade (spawnedElement, inf.startShow, inf.endShow));
		}
	}

	/// <summary>
	/// Serves both position and rotation tweens: both read startX through endZ, pingpong defaults
	/// to false, and duration and startDelay are read without a presence check.
	/// </summary>
	tweenInfos parseATweenPos (JSONObject tweenJSO) {
		tweenInfos tw = new tweenInfos();

		Vector3 startPos = new Vector3();
		Vector3 endPos = new Vector3();
		
		startPos.x = tweenJSO.GetField("startX").n;
		startPos.y = tweenJSO.GetField("startY").n;
		startPos.z = tweenJSO.GetField("startZ").n;

		endPos.x = tweenJSO.GetField("endX").n;
		endPos.y = tweenJSO.GetField("endY").n;
		endPos.z = tweenJSO.GetField("endZ").n;
		
		tw.startPos = startPos;
		tw.endPos = endPos;
		if (tweenJSO.GetField ("pingpong")) {
			tw.pingPong = tweenJSO.GetField ("pingpong").b;
		} else {
			tw.pingPong = false;
		}
		tw.duration = tweenJSO.GetField("duration").n;
		tw.startDelay = tweenJSO.GetField("startDelay").n;

		return tw;
	}
	// ajoute le tween component
	void addTweenPosComponent (tweenInfos inf, GameObject go) {
		// Each call adds a new component, so several tweens on one object run side by side, each
		// held back by its own delay.
		TweenPosition tp = go.AddComponent<TweenPosition>();
		
		tp.from = inf.startPos;
		tp.to = inf.endPos;
		tp.duration = inf.duration;
		if (inf.pingPong == true) {
			// Without pingPong the tween keeps NGUI's default style and plays once.
			tp.style = UITweener.Style.PingPong;
		}
		tp.delay = inf.startDelay;
		// ResetToBeginning samples the from value before playing, so the object starts exactly at
		// the JSON's start values.
		tp.ResetToBeginning ();
		tp.PlayForward ();
	}

	void addTweenRotComponent (tweenInfos inf, GameObject go) {
		TweenRotation tp = go.AddComponent<TweenRotation>();
		
		tp.from = inf.startPos;
		tp.to = inf.endPos;
		tp.duration = inf.duration;
		if (inf.pingPong == true) {
			tp.style = UITweener.Style.PingPong;
		}
		tp.delay = inf.startDelay;
		tp.ResetToBeginning ();
		tp.PlayForward ();
	}

	void endTransition() {
		foreach (string atlasName in atlasElement.Keys) {
			// Atlas names are queued in lowercase for GameManager to unload.
			GameManager.Instance.BundleToUnload.Add (atlasName.ToLower());
		}

		if (GameManager.Instance != null) {
			GameManager.Instance.goTo (GameManager.getSceneID("Puzzle."+GameManager.Instance.NextJson));
		}

		// For an empty NextJson, "menu" or the bare ".json", this second goTo sends the game to
		// scene 0 after the first call.
		if(GameManager.Instance.NextJson == string.Empty || GameManager.Instance.NextJson == "menu" || GameManager.Instance.NextJson == ".json") {
			GameManager.Instance.goTo (0);
		}
	}
}

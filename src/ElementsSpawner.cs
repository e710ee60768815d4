/*
 * Builds a clickable map of elements from a JSON file under StreamingAssets/Elements. The file is
 * loaded in a coroutine and its "Elements" list is kept, but the objects are created only when
 * spawnItEnd runs, or right after loading when showFull was passed. Each element becomes a child
 * object with a sprite, a size, a position and a halo. Its "trigger" and "condition" strings
 * decide whether it can be clicked and where the click leads. A click goes to gotoAction, which
 * checks lite mode, item keys and unlock dependencies, then asks GameManager to load the next
 * scene.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class ElementsSpawner : MonoBehaviour {
	/// <summary>
	/// Maps each object created here to its JSON element. Feedback sprites are stored with null
	/// values, so any code that reads the values must check for null.
	/// </summary>
	private Dictionary<GameObject, JSONObject> spawned;
	/// <summary>
	/// The "Elements" list of the loaded file. It is null before loading finishes and after
	/// cleanElements.
	/// </summary>
	private List<JSONObject> jsoList;
	/// <summary>
	/// The name passed to spawnElements. GameManager uses it as the place key for its records of
	/// unlocked paths.
	/// </summary>
	private string currentElName;
	
	public GameObject elementPrefab;
	public UIAtlas atlasElement;
	public UIAtlas atlasItem;
	
	public List<GameObject>partsPrefabs;
	public GameObject HaloPrefab;
	public GameObject BlockedPrefab;
	
	public GameObject LitePathPart;
	
	public bool showFullFromStart;

	/// <summary>
	/// Name of the last element that got OK feedback. JustLeaveBro goes there when no transition is
	/// set.
	/// </summary>
	private string leavePackageName;
	
	private static ElementsSpawner _instance = null;
	public static ElementsSpawner Instance {
		get { return _instance; }
	}
	
	void Awake() {
		// The first instance to wake keeps the static slot, and later instances do not replace it.
		if(_instance == null)
			_instance = this;
		
		spawned = new Dictionary<GameObject, JSONObject>();
	}
	
	// Use this for initialization
	void Start () {		
		
	}
	
	/// <summary>
	/// The old elements are removed before the file loads, and the new ones appear only after the
	/// coroutine ends. A null name stores showFull and returns, leaving the current elements in
	/// place.
	/// </summary>
	public void spawnElements(string name, bool showFull = false)
	{
		showFullFromStart = showFull;
		if (name == null)
			return;
		
		cleanElements();
		
		currentElName = name;
		
		// WWW is used because on some platforms the streaming assets sit inside the app package,
		// where plain file reads fail.
		WWW www = new WWW(Application.streamingAssetsPath+"/Elements/"+name+".json");
		StartCoroutine (getJsonInJar (www));
	}
	
	void spawnItStart(JSONObject json)
	{

		// The file must have an "Elements" array, because its field is read without a null check.
		jsoList = json.GetField("Elements").list;
		if (jsoList == null)
			return;
		
	}
	
	/// <summary>
	/// Creates every loaded element in list order. The running index cpt staggers the halo delays.
	/// </summary>
	public void spawnItEnd()
	{
		int cpt = 0;
		
		if (jsoList == null)
			return;
	     foreach (var json in jsoList) 
		{
			
			AddElement(json, cpt++);	
	     }
	}

	/// <summary>
	/// True when the path contains any non-empty entry of GameManager.LitePuzz as a substring.
	/// </summary>
	bool isLitePath(string path)
	{
		foreach(string litePath in GameManager.Instance.LitePuzz)
		{
			if(path.Contains(litePath) && litePath != null && litePath != string.Empty)
				return true;
		}

		return false;
	}
	
	void AddElement(JSONObject element, int number = 0)
	{
		GameObject tmpGo = NGUITools.AddChild(gameObject, elementPrefab);
		
		tmpGo.AddComponent<UISprite>();
		
		tmpGo.GetComponent<UISprite>().atlas = atlasElement;
		
		if (element.GetField("spriteName").str != "none" && element.GetField("spriteName").str != string.Empty)
			tmpGo.GetComponent<UISprite>().spriteName = element.GetField("spriteName").str;
		
		tmpGo.GetComponent<UISprite>().width = (int)element.GetField ( "width" ).n;
		tmpGo.GetComponent<UISprite>().height = (int)element.GetField ( "height" ).n;

		tmpGo.transform.localPosition = new Vector3(element.GetField ( "positionX" ).n, element.GetField ( "positionY" ).n, 0);
		
		tmpGo.GetComponent<UISprite>().autoResizeBoxCollider = true;
		// The collider is sized before a "none" sprite is removed below. Such an element stays an
		// invisible click area of the given width and height.
		tmpGo.GetComponent<UISprite>().ResizeCollider();
		
		if (element.GetField("spriteName").str == "none")
			Object.Destroy(tmpGo.GetComponent<UISprite>());
		
		// parseTrigger may rename the object to its goto target and attach gotoAction.
		if (element.GetField("trigger") != null)
			parseTrigger(element.GetField("trigger").str, tmpGo);
		
		if (element.GetField("condition") != null ) 
		{
			
		// A failed condition removes the sprite in both branches. A met non-item condition renames
		// the object to its "path", so clicks use that target instead of the trigger target.
		if (checkCondition(element.GetField("condition").str) == false)
			{
				// A missing item still keeps the click so it can show the needed key; a closed path takes none.
				if(element.GetField("condition").str.Contains("item."))
				{
					UIEventListener.Get(tmpGo).onClick = gotoAction;
				}
				else
					UIEventListener.Get(tmpGo).onClick = null;
				Object.Destroy(tmpGo.GetComponent<UISprite>());
			}
			else 
			{
				if(element.GetField("condition").str.Contains("item."))
				{
					UIEventListener.Get(tmpGo).onClick = gotoAction;
				}
				else
					tmpGo.name = element.GetField("path").str;
			}
			
		
			
		}
		
		// The element is registered before the unlock check below, because spawnKeyFeedBackOk
		// reads its condition back from spawned.
		spawned.Add(tmpGo, element);

		// Each element needs "trigger" and "ID" fields. The extra lite-path effect is requested
		// for triggers that are not in the lite list.
		SpawnParticles (element, tmpGo, number, !isLitePath(element.GetField("trigger").str));
		
		// A path that is already unlocked shows its item sprite at once. Such an element needs an
		// "item." condition for that sprite.
		if(GameManager.Instance.isPathUnlocked(currentElName, tmpGo.name, (int)element.GetField("ID").n))
		{
			spawnKeyFeedBackOk(tmpGo);
		}
		
	}
	
	/// <summary>
	/// For "Puzzle.X" the result is true when GameManager holds a score other than -1 for X. For
	/// "item.X" it compares X with each item key after cutting the last "-suffix". For example,
	/// "item.Key" with items {"Key-2": false} gives "Key" == "Key", and the false flag returns
	/// true. Any other string returns false. The prefix must start the string, because Substring
	/// cuts by its length.
	/// </summary>
	bool checkCondition (string condition)
	{
		string conditionResult = condition;
		
		if(conditionResult.Contains("Puzzle."))
	    {
			if(GameManager.Instance.getScore(conditionResult.Substring("Puzzle.".Length)) != -1)
			{
			return true;
			}
	    }
		else   if(conditionResult.Contains("item."))
	    {
			
			conditionResult = conditionResult.Substring("item.".Length);
			foreach(string itemkey in   GameManager.Instance.Items.Keys)
				{
					string tmpKeys = itemkey;
				
					if(tmpKeys.Contains("-")){
						tmpKeys = tmpKeys.Substring(0, tmpKeys.LastIndexOf("-"));
					}
				
					if( (conditionResult == tmpKeys) && (!GameManager.Instance.Items[itemkey]))
					{
						return true;
					}
				}
			
			
	    }
		
		return false;
	}
	
	void SpawnParticles (JSONObject element, GameObject tmpGo, int number, bool isLite = false)
	{
		// A "Particles" name picks the prefab with that name from partsPrefabs and places it on
		// the element, but only when advanced effects are on.
		if (element.GetField ("Particles") != null)
		{
			foreach(GameObject part in partsPrefabs)
			{
				if(part.name == element.GetField ("Particles").str && PlayerPrefs.GetInt("advFX", 1) == 1)
				{
					var currentPart = Instantiate(part) as GameObject;
					currentPart.transform.position = tmpGo.transform.position;
				}
			}
		}
		
		GameObject haloClone = Instantiate (HaloPrefab) as GameObject;
		// The delay grows by 0.1 s per element, so element 3 starts its halo at 0.3 s.
		haloClone.GetComponent<ParticleSystem>().startDelay = 0.1f*number;
		haloClone.transform.position = tmpGo.transform.position;
		haloClone.gameObject.SetActive( true );
		
		if(isLite && GameManager.isLite)
		{
			GameObject haloCloneLite = Instantiate (LitePathPart) as GameObject;
			haloCloneLite.GetComponent<ParticleSystem>().startDelay = 0.1f*number;
			haloCloneLite.transform.position = tmpGo.transform.position;
			haloCloneLite.gameObject.SetActive( true );
		}
	}
	
	/// <summary>
	/// The text after "goto." becomes the object's name, so "click.goto.Puzzle.Forest" names it
	/// "Puzzle.Forest". Other triggers leave the object without a click handler.
	/// </summary>
	void parseTrigger(string trigger, GameObject owner)
	{
		
		if (trigger.Contains("click."))
		{
			string tmpTri = trigger.Substring(trigger.IndexOf("click.")+"click.".Length);
			
			
			if (tmpTri.Contains("goto."))
			{
				tmpTri = tmpTri.Substring(tmpTri.IndexOf("goto.")+"goto.".Length);	
				owner.name = tmpTri; // The target is defined as the name of the game object
				UIEventListener.Get(owner).onClick = gotoAction;
			}
		}
	}
	
	/// <summary>
	/// Scheduled by gotoAction in lite mode. While this call is pending, gotoAction ignores clicks.
	/// </summary>
	void GotoBuy()
	{
		GameManager.Instance.goTo(6, true);	
	}
	
	void gotoAction(GameObject go)
	{
		Debug.Log("GO name : "+go.name);
		// The name must begin with "Puzzle.", whose length is cut off here: "Puzzle.Forest" gives
		// "Forest" for the lite check.
		string goName = go.name.Substring("Puzzle.".Length);
		
		if(IsInvoking("GotoBuy"))
			return;
		
		// In lite mode, a path outside the lite list shows the blocked effect at the click point
		// and goes to GotoBuy after 3 s.
		if(GameManager.isLite && !isLitePath(goName))
		{
			
			GameObject haloClone = Instantiate (BlockedPrefab) as GameObject;
			haloClone.GetComponent<ParticleSystem>().startDelay = 0.1f;
			haloClone.transform.position = go.transform.position;
			haloClone.gameObject.SetActive( true );
			
			Invoke("GotoBuy",3);			
			return;
		}		
		
		// NextJson is set before the checks below, so it changes even when the click ends with key
		// feedback or a failed dependency.
		GameManager.Instance.NextJson = go.name+".json";

		bool isOpen = false;
		string nextTransitionJSON = string.Empty;
		
		
		// A path counts as open when its condition is met or GameManager has recorded it as
		// unlocked.
		if(spawned.ContainsKey(go))
		{
			if ( (spawned[go].GetField("condition") != null && checkCondition( spawned[go].GetField("condition").str ) )
				|| GameManager.Instance.isPathUnlocked(currentElName, go.name, (int)spawned[go].GetField("ID").n) )
			{
				isOpen = true;
			}
			else
			{
				isOpen = false;
			}
		}
		
		
		
		// On cherche la transition à mettre en suivant !	
		foreach (JSONObject json in jsoList) 
		{
			// The first element whose path equals the name, or whose trigger contains it, decides
			// the outcome, and the loop stops there even without a transition. Its transition is
			// used only for an open path or for an element with an empty path.
			if (json.GetField("path").str == go.name || json.GetField("trigger").str.Contains(go.name)) 
			{
				if(json.GetField("transition") != null && json.GetField("transition").str != string.Empty)
				{
					if(isOpen || json.GetField("path").str == string.Empty)
					{
						GameManager.Instance.NextTransitionJSON = json.GetField("transition").str + ".json";
						nextTransitionJSON = GameManager.Instance.NextTransitionJSON;
					}
				}	
				break;
			}
		}
		
		
		// This handles an item-locked path that is not yet unlocked. With the item present it
		// shows the item, records the unlock, uses up the item and leaves after 2 s. Without the
		// item, a closed path shows the needed key and stops.
		if(spawned.ContainsKey(go) && 
			!GameManager.Instance.isPathUnlocked(currentElName, go.name, (int)spawned[go].GetField("ID").n) && 
			spawned[go].GetField("condition") != null && spawned[go].GetField("condition").str.Contains("item.") )
		{
			if(checkCondition(spawned[go].GetField("condition").str))
			{
				spawnKeyFeedBackOk(go);
				
				GameManager.Instance.unlockPath(currentElName, go.name, (int)spawned[go].GetField("ID").n);
				GameManager.Instance.UseItem(spawned[go].GetField("condition").str.Substring("item.".Length)); 
				
				// The check keeps repeated clicks from scheduling more than one departure.
				if(!IsInvoking("JustLeaveBro"))
				{
					Invoke("JustLeaveBro", 2);
				}
				return;
			}
			else if (!isOpen)
			{
				Debug.Log("NoKey !!"+spawned[go].GetField("condition"));
				spawnKeyFeedBackNeeded(go);
				return;		
			}
		}
		
		
		
		// The path opens only if another element with the given ID is unlocked. Null values, which
		// are feedback sprites, are skipped, and the log line runs for each element that does not
		// match.
		if (spawned[go].GetField ("unlockDependencyID") != null)
		{
			bool isOk = false;
			
			int ID = (int)spawned[go].GetField ("unlockDependencyID").n;
			
			foreach(var json in spawned.Values)
			{
				if(json != null)
				{
					if((int)json.GetField ( "ID" ).n == ID
						&& GameManager.Instance.isPathUnlocked(currentElName, json.GetField ( "path" ).str, (int)json.GetField ( "ID" ).n))
					{
						Debug.Log ( "The Path is unlocked!!!");
						isOk = true;
						
					}
					else
					{
						Debug.Log("Dependency not unlocked id :"+ID);
					}
				}
			}
			
			if(!isOk)
			{
				Debug.Log ( "Dep not OK!!!");
				return;
			}
		}
	
		// The scene named by a found transition takes priority over the clicked path's own scene.
		GameManager.Instance.CurrentPuzzle = null;
		
		if(nextTransitionJSON == string.Empty)
		GameManager.Instance.goTo (GameManager.getSceneID (go.name), true);
		else
			GameManager.Instance.goTo (GameManager.getSceneID (nextTransitionJSON), true);
		
	}
	
	/// <summary>
	/// Places the needed item's sprite at depth 6 on the clicked object, with a "Croix" sprite at
	/// depth 7 above it. The sprite name is the condition without "item." and without the last
	/// "-suffix", so "item.Key-2" gives "Key". Both objects go into spawned with null values so
	/// that cleanElements removes them, and each such click adds another pair.
	/// </summary>
	void spawnKeyFeedBackNeeded(GameObject go)
	{
		
		GameObject tmpGo;
		tmpGo = NGUITools.AddChild(gameObject, elementPrefab);
		
		tmpGo.AddComponent<UISprite>();
		
		tmpGo.GetComponent<UISprite>().atlas = atlasElement;
		
		string conditionResult = spawned[go].GetField("condition").str.Substring("item.".Length);
		
		if(conditionResult.Contains("-")){
			conditionResult = conditionResult.Substring(0, conditionResult.LastIndexOf('-'));	
		}

		tmpGo.GetComponent<UISprite>().spriteName = conditionResult;
		
		tmpGo.GetComponent<UISprite>().depth = 6;
		
		tmpGo.transform.position = go.transform.position;
		tmpGo.GetComponent<UISprite>().MakePixelPerfect();
		
		spawned.Add(tmpGo, null);
		
		tmpGo = NGUITools.AddChild(gameObject, elementPrefab);
		
		tmpGo.AddComponent<UISprite>();
		
		tmpGo.GetComponent<UISprite>().atlas = atlasElement;
		
		tmpGo.GetComponent<UISprite>().spriteName = "Croix";

		tmpGo.transform.position = go.transform.position;
		tmpGo.GetComponent<UISprite>().MakePixelPerfect();
		
		tmpGo.GetComponent<UISprite>().depth = 7;
		
		spawned.Add(tmpGo, null);	
	}
	
	void spawnKeyFeedBackOk(GameObject go)
	{
		
		Debug.Log("FeedbackOk");
		
		GameObject tmpGo;
		tmpGo = NGUITools.AddChild(gameObject, elementPrefab);
		
		tmpGo.AddComponent<UISprite>();
		
		tmpGo.GetComponent<UISprite>().atlas = atlasElement;
		
		string conditionResult = spawned[go].GetField("condition").str.Substring("item.".Length);
		
		if(conditionResult.Contains("-")){
			conditionResult = conditionResult.Substring(0, conditionResult.LastIndexOf('-'));	
		}
		
		// The collider is disabled so the sprite does not catch clicks meant for the element
		// underneath. This relies on elementPrefab having a collider.
		tmpGo.collider.enabled = false;
		tmpGo.GetComponent<UISprite>().spriteName = conditionResult;
		tmpGo.GetComponent<UISprite>().MakePixelPerfect();
		tmpGo.transform.position = go.transform.position;
		
		leavePackageName = go.name;
		
		spawned.Add(tmpGo, null);
	}	
	
	/// <summary>
	/// Runs 2 s after an item unlock. It prefers GameManager's NextTransitionJSON and otherwise
	/// uses the name saved by spawnKeyFeedBackOk.
	/// </summary>
	void JustLeaveBro()
	{		
		GameManager.Instance.CurrentPuzzle = null;
		
		if(GameManager.Instance.NextTransitionJSON == string.Empty || GameManager.Instance.NextTransitionJSON == null)
			GameManager.Instance.goTo (GameManager.getSceneID (leavePackageName), true);
		else
			GameManager.Instance.goTo (GameManager.getSceneID (GameManager.Instance.NextTransitionJSON), true);
		
	}
	
	
	IEnumerator getJsonInJar (WWW www)
	{	
		yield return www;
		
		// After an error jsoList stays null, so spawnItEnd creates nothing.
		if (www == null || www.error != null) 
		{
			// something went wrong
			Debug.LogError("WWW failed to get jarred json: "+ www.error);
		} 
		else 
		{
			JSONObject levelJson = new JSONObject(www.text, false);
			
			spawnItStart(levelJson);
			
			if(showFullFromStart)
				spawnItEnd();
		}
	}
	
	void OnLevelWasLoaded()
	{
		return;
	}
	
	/// <summary>
	/// Destroys spawned objects and leftover "Puzzle." children, and forgets them.
	/// </summary>
	public void cleanElements()
	{
		foreach (var item in  spawned.Keys) 
		{
			Object.Destroy(item);
		}		
		spawned.Clear();
		
		// Destroy takes effect at the end of the frame, so objects destroyed above are still
		// listed here. Children named with "Puzzle." that are not in spawned are also removed.
		foreach (Transform child in transform) 
		{
			if(child.name.Contains("Puzzle."))
				Object.Destroy(child.gameObject);	
		}
		
		// Clearing the list means a later spawnItEnd does nothing until the next file loads.
		jsoList = null;
	}
}

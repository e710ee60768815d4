using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sliding puzzle piece. It counts as correctly placed at its home slot, or at any extra slot
/// listed in otherValidePositon.
/// </summary>
public class PuzzleTile : MonoBehaviour {

	private UISprite sprite;

	public TweenPosition tweenPosition;
	private TweenScale tweenScale;
	private BoxCollider boxCollider;

	public int currentPosition;
	public int normalPosition;
	/// <summary>
	/// Maps an alternative valid slot to the name of the next level file, without its ".json"
	/// extension.
	/// </summary>
	public Dictionary<int, string> otherValidePositon;

	/// <summary>
	/// This is shared by every tile, so each move stacks the moving tile above all earlier moves.
	/// It keeps growing until resetDepth brings this tile back to 2/3.
	/// </summary>
	private static int currentDepth = 2;

	public PuzzleMaker parent;

	private void Awake() {

		otherValidePositon = new Dictionary<int, string>();

		// récupère les composants
		sprite = GetComponent<UISprite> ();	// UISprite
		tweenPosition = gameObject.AddComponent<TweenPosition> ();	// TweenPosition
		tweenScale = gameObject.AddComponent<TweenScale> ();	// TweenScale
		boxCollider = gameObject.AddComponent<BoxCollider>();	// BoxCollider
		// The collider is sized from the sprite at Awake. A later change to the sprite size does
		// not resize it.
		boxCollider.size = new Vector3(sprite.width, sprite.height,0);
		boxCollider.isTrigger = false;
		// The collider stays off until a check decides the tile still needs input.
		boxCollider.enabled = false;

		// initialise les composants
		tweenScale.enabled = false;
		tweenPosition.enabled = false;

		// récupère le parent
		parent = transform.parent.parent.GetComponent<PuzzleMaker> ();

	}

	/// <summary>
	/// This getter has a side effect. Landing on an alternative slot sets GameManager.NextJson, so
	/// the branch the player chose decides the next level. Example: {4:"lvl7"} with currentPosition
	/// 4 sets NextJson to "lvl7.json".
	/// </summary>
	public bool isOK {
		get {
			if (otherValidePositon.ContainsKey(currentPosition)){
				GameManager.Instance.NextJson = otherValidePositon[currentPosition]+".json";
				return true;
			}
			return (currentPosition == normalPosition);
		}
	}

	void Start() {
		// Tiles with alternative slots get a magenta outline so they stand out. The dictionary
		// must be filled before Start runs for this to show.
		if (otherValidePositon.Count > 0) {
			gameObject.transform.FindChild ("Outline").GetComponent<UISprite>().color = new Color32(255, 0, 227, 255);;
		}
	}

	public void moveTo(Vector3 position, float duration = 1.0f) {

		// calcul du depth (sprite de base et outline dessus)
		currentDepth += 2;
		sprite.depth = currentDepth+1;
		gameObject.transform.FindChild("Outline").GetComponent<UISprite>().depth = currentDepth+2;

		// prépare le tween
		tweenPosition.SetStartToCurrentValue();	// position actuelle
		tweenPosition.to = position;	// position cible
		// SetStartToCurrentValue must run before ResetToBeginning, so the tween starts from where
		// the tile is now.
		tweenPosition.ResetToBeginning();	// revient au début
		tweenPosition.animationCurve = AnimationCurve.EaseInOut(0,0,1,1);	// type du tween
		tweenPosition.duration = duration;	// durée du tween
		tweenPosition.enabled = true;	// prêt

		// ajoute deux events à la fin du tween
		tweenPosition.onFinished.Add (new EventDelegate (resetDepth));
		tweenPosition.onFinished.Add (new EventDelegate (checkOK));

		// désactive le collider
		collider.enabled = false;
	}

	public void resetDepth() {
		sprite.depth = 2;
		gameObject.transform.FindChild("Outline").GetComponent<UISprite>().depth = 3;
	}

	public void checkOK() {

		// réactive le collider
		collider.enabled = true;

		// si position OUI
		if (isOK == true) {
			// désactive l'outline
			gameObject.transform.FindChild("Outline").gameObject.SetActive(false);

			// on retire le boxCollider
			boxCollider.enabled = false;

			// flash visuel
			sprite.width ++;
			sprite.height ++;
			// The tile is hidden once correct. The one-pixel size change just before it is the
			// "flash" the comment refers to.
			gameObject.SetActive(false);
		}
		else {	// si position NON
			// active l'outline
			gameObject.transform.FindChild("Outline").gameObject.SetActive(true);

			// on a besoin du box collider
			boxCollider.enabled = true;
		}

	}

	/// <summary>
	/// Same as checkOK but without hiding the tile or touching the Unity collider. It is meant for
	/// the initial layout.
	/// </summary>
	public void startCheckOK() {

		// si position OUI
		if (isOK == true) {
			// désactive l'outline
			gameObject.transform.FindChild("Outline").gameObject.SetActive(false);
			
			// on retire le boxCollider
			boxCollider.enabled = false;
			
			// flash visuel
			sprite.width ++;
			sprite.height ++;
		}
		else {	// si position NON
			// active l'outline
			gameObject.transform.FindChild("Outline").gameObject.SetActive(true);
			
			// on a besoin du box collider
			boxCollider.enabled = true;
		}

	}

	public void activateOutline () {
		this.transform.FindChild ("Outline").gameObject.SetActive (true);
	}

	public void deactivateOutline () {
		this.transform.FindChild ("Outline").gameObject.SetActive (false);
	}

}

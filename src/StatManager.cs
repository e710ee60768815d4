/*
 * Fills the statistics screen from GameManager totals: it turns the best combo, the puzzle count
 * and the best reflex into slider fractions and formats the point totals. It also sends the player
 * home from the button or from Escape.
 */
using UnityEngine;

public class StatManager : MonoBehaviour {

	public GameObject HomeButton;
	public UILabel TotalPointsLabel;

	public UISlider SliderPuzzle;
	public UISlider SliderNinChat;
	public UISlider SliderCombo;

	public UILabel TotalsPointsLabel;
	public UILabel MaxPointLabel;

	public UILabel curNBPuzz;

	// Use this for initialization
	void Start () {
		UIEventListener.Get(HomeButton).onClick += HomeCB;

		Debug.Log("Best combo chain : " + GameManager.Instance.BestComboChain);
		// The cast keeps the division in floating point, e.g. a chain of 16 gives 0.25.
		SliderCombo.value = (float) GameManager.Instance.BestComboChain / 64.0f;

		Debug.Log("NBPuzz : " + GameManager.Instance.LevelScores.Count);
		if(GameManager.Instance.LevelScores != null){
			SliderPuzzle.value = (float) GameManager.Instance.LevelScores.Count / 36.0f;
			curNBPuzz.text = GameManager.Instance.LevelScores.Count+"";
		}
		else{
			SliderPuzzle.value = 0;
			curNBPuzz.text = 0+"";
		}

		// Lower reflex values fill more of the slider, e.g. 1.5 gives 0.75.
		SliderNinChat.value = 1.0f - GameManager.Instance.BestReflex / 6.0f;

		TotalPointsLabel.text = FormatLabel(GameManager.Instance.TotalPoints+"");

		int maxPt = 0;
		foreach(GameManager.levelScore l in GameManager.Instance.LevelScores.Values) {
			if(l.score > maxPt) {
				maxPt = l.score;
			}
		}

		MaxPointLabel.text = FormatLabel("" + maxPt);

		// Disable sliders button
		SliderPuzzle.collider.enabled = false;
		SliderNinChat.collider.enabled = false;
		SliderCombo.collider.enabled = false;

		PersistantData.Instance.FadeOut();

	}

	void Update () {
		// Les zozos qui essaient de remonter tout en bas
		if(Input.GetKeyDown(KeyCode.Escape)) {
			HomeCB(null);
		}
	}


	/// <summary>
	/// Inserts a space before every third digit counted from the right, working leftwards so
	/// earlier insert positions stay valid, e.g. "1234567" becomes "1 234 567"; strings of three
	/// characters or fewer come back unchanged.
	/// </summary>
	string FormatLabel (string str) {
		string formatedLabel = str;
		int cpt=0;
		for(int i = str.Length-1; i>0; i--){
			if(cpt == 2) {
				formatedLabel = formatedLabel.Insert(i, " ");
				cpt = 0;
			}
			else cpt++;
		}
		return formatedLabel;
	}
	
	void HomeCB(GameObject go){
		GameManager.Instance.goTo(0, true);
	}
}

/*
 * Builds the map screen from saved progress. Start reveals a map part for every scored level and
 * for the last puzzle played. Parts seen for the first time are animated and recorded as unlocked,
 * and each reveal wires its vignettes to launch their puzzle. A rotating purchase tip is also
 * shown in the lite build.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * Script de gestion de la carte
 * */
public class MapManager : MonoBehaviour {
    public GameObject MapPather;
    public GameObject HomeButton;

    public GameObject[] LiteTips;

    string[] liteTexts;
    /// <summary>
    /// Static, so the tip and panel indexes survive scene reloads and each visit to the map moves
    /// on to the next tip.
    /// </summary>
    static int currTip = 0;
    static int currPanel = 0;

	// Use this for initialization
	void Start () {
        ElementsSpawner.Instance.cleanElements();
        GameManager.Instance.IsTutorial = false;
        int droppedPiece = 0;
        foreach (string str in GameManager.Instance.LevelScores.Keys) {
            if (GameManager.Instance.activatedMapPart.Contains(str)) {
                activeMapPart(str);
            }
            else {
                // Counts only newly unlocked parts, so their reveal animations are staggered: the
                // third new part waits 0.3 s.
                droppedPiece++;
                activeMapPart(str, true, 0.1f * droppedPiece);
                GameManager.Instance.AddToUnlockedMap(str);
            }
        }

        AudioManager.Instance.Play("FXS_OpeningMap", false, false);
        
        string lastPuzz = GameManager.Instance.CurrentLevel;

        // Strips the last five characters, so "Puzzle.X.json" becomes "Puzzle.X". activeMapPart
        // then removes the "Puzzle." prefix.
        if(lastPuzz.Length > 5)
            lastPuzz = lastPuzz.Remove(lastPuzz.Length - 5);

        if(GameManager.Instance.activatedMapPart.Contains(lastPuzz)) {
            activeMapPart(lastPuzz);
        }
        else {
            activeMapPart(lastPuzz, true);
            GameManager.Instance.AddToUnlockedMap(lastPuzz);
        }

        List<GameObject> children = GetAllChilds(MapPather, new List<GameObject>());
        foreach (GameObject go in children) {
            if (GameManager.Instance.Items.ContainsKey(go.name)) {
                go.SetActive(true);
            }
        }
        GameManager.Instance.FadeIn();
        GameManager.Instance.LastPuzz = string.Empty;
        // The starting part is always shown. activeMapPart never animates Map_01_Plage, so it
        // appears at full colour.
        activeMapPart("01_Plage");

        UIEventListener.Get(HomeButton).onClick += HomeCB;

        HandleLitePanel();
    }
    void HandleLitePanel() {
        foreach (GameObject tip in LiteTips)
            tip.SetActive(false);

        if(GameManager.isLite) {
            // With two tip panels, successive visits use panels 0, 1, 0, 1 while the six texts
            // cycle 0 to 5. Both indexes wrap independently.
            liteTexts = new string[6] {"BUY_TEXT_NO_AD", "BUY_TEXT_DISCOVER", "BUY_TEXT_PUZZ", "BUY_TEXT_PATH", "BUY_TEXT_EXPERT", "BUY_TEXT_EXPLOR"};
            LiteTips[currPanel].SetActive(true);
            LiteTips[currPanel].GetComponentInChildren<UILabel>().text = Localization.Get(liteTexts[currTip]);
            // Plain assignment rather than +=, so repeated visits do not stack purchase handlers
            // on the same panel.
            UIEventListener.Get(LiteTips[currPanel]).onClick = GoBuyPremium;

            currPanel++;
            currTip++;
            if (currPanel >= LiteTips.Length)
                currPanel = 0;
            if (currTip >= liteTexts.Length)
                currTip = 0;
        }
    }

    public void GoBuyPremium(GameObject go) {
        GameManager.Instance.goTo(6);
    }

    /// <summary>
    /// Shows the "Map_" child named after the level, with any "Puzzle." prefix removed. If no such
    /// child exists, every object in the map hierarchy whose name matches case-insensitively is
    /// shown instead.
    /// </summary>
    public void activeMapPart(string level, bool FirstView = false, float delay = 0f) {
        string currMapPart = level;

        if (level.Contains("Puzzle."))
            currMapPart = level.Remove(0, "Puzzle.".Length);
        
        if(MapPather.transform.FindChild("Map_" + currMapPart)) {
            GameObject go = MapPather.transform.FindChild("Map_" + currMapPart).gameObject;
            go.SetActive(true);
            if(FirstView && go.name != "Map_01_Plage") {
                go.GetComponent<TweenScale>().delay = delay;
                go.GetComponent<TweenColor>().delay = delay;

                go.GetComponent<TweenScale>().PlayForward();
                go.GetComponent<TweenColor>().PlayForward();
            }
            else {
                go.GetComponent<UISprite>().color = Color.white;
            }
            foreach(Transform t in go.transform) {
                // Assigned rather than added, because the same part can be activated twice in one
                // Start (as a scored level and again as the last puzzle). Added handlers would
                // fire twice.
                UIEventListener.Get(t.gameObject).onClick = clickVignet;
            }
        }
        else {
            // Fallback for names without a "Map_" container: an exact name match, ignoring case,
            // anywhere in the tree.
            List<GameObject> children = GetAllChilds(MapPather, new List<GameObject>());
            foreach (GameObject go in children) {
                if (go.name.ToLower() == currMapPart.ToLower()) {
                    go.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Depth-first walk that adds each child after all of its descendants and collects everything
    /// into the list passed in. The root itself is not included.
    /// </summary>
    List<GameObject> GetAllChilds(GameObject transformForSearch, List<GameObject> childsOfGameobject) {
        foreach (Transform child in transformForSearch.transform) {
            GetAllChilds(child.gameObject, childsOfGameobject);
            childsOfGameobject.Add(child.gameObject);
        }
        return childsOfGameobject;
    }
    void HomeCB(GameObject go) {
        GameManager.Instance.goTo(0);
    }
    void clickVignet(GameObject go) {
        GameManager.Instance.LastPuzz = string.Empty;
        AudioManager.Instance.AddToUnload("msc_genericlong");
        // The vignette's object name selects the puzzle file: a vignette named "03_X" loads
        // "Puzzle.03_X.json" in scene 1.
        GameManager.Instance.NextJson = "Puzzle." + go.name + ".json";
        Debug.Log("lauching via map : " + GameManager.Instance.NextJson);
        GameManager.Instance.goTo(1);
    }
    // Update is called once per frame
    void Update () {
        if(Input.GetKeyDown(KeyCode.Escape))
            HomeCB(null);
    }
}

using UnityEngine;

/**
 * Script de gestion du HUD principal (menu)
 * */
public class MainHud : MonoBehaviour {
    /// <summary>
    /// Le bouton jouer du menu
    /// </summary>
    public GameObject PlayButton;

    /// <summary>
    /// Le bouton statistique du menu
    /// </summary>
    public GameObject StatsButton;

    /// <summary>
    /// Le bouton Option du menu
    /// </summary>
    public GameObject OptionButton;

    /// <summary>
    /// Le Bandeau du jeu Lite
    /// </summary>
    public GameObject LiteBand;

    /// <summary>
    /// Patch de bug de localization
    /// </summary>
    void Awake() {
        // Defaults to English. It switches only if Localization knows the exact SystemLanguage
        // enum name.
        Localization.language = "English";
        foreach(string language in Localization.knownLanguages) {
            if(language == Application.systemLanguage.ToString()) {
                Localization.language = Application.systemLanguage.ToString();
            }
        }
    }

    // Use this for initialization
    void Start () {
        // Sound effects used by later scenes are preloaded while the menu is shown.
        AudioManager.Instance.PreLoadSound("FXS_CatDeath02");
        AudioManager.Instance.PreLoadSound("FXS_Meow02");
        AudioManager.Instance.PreLoadSound("FXS_TimeoutGong");
        AudioManager.Instance.PreLoadSound("FXS_BombExplosion");
        AudioManager.Instance.PreLoadSound("FXS_LevelScore");
        AudioManager.Instance.PreLoadSound("FXS_OpeningMap");
        AudioManager.Instance.PreLoadSound("FXS_Clock_Ticking");
        AudioManager.Instance.PreLoadSound("FXS_LevelScoreAlt");
        AudioManager.Instance.LoadAndPlay("msc_genericlong");

        // += adds a handler. Start runs once per instance, so each button gets one handler per
        // menu load.
        UIEventListener.Get(PlayButton).onClick += playCB;
        UIEventListener.Get(StatsButton).onClick += statsCB;
        UIEventListener.Get(OptionButton).onClick += optionCB;

        PersistantData.Instance.FadeOut();

        // The lite band stays visible only in the lite build.
        if (!GameManager.isLite)
            LiteBand.SetActive(false);
    }
    /// <summary>
    /// Callback de click du bouton jouer
    /// </summary>
    /// <param name="go">Objet ayant déclenché le callback (ici, PlayButton)</param>
    void playCB(GameObject go) {
        // Until TutoDone is set, Play opens the tutorial instead of scene 3. The menu music is
        // queued for unloading first.
        if (PlayerPrefs.GetInt("TutoDone", 0) == 0) {
            AudioManager.Instance.AddToUnload("msc_genericlong");
            GameManager.Instance.NextJson = "Puzzle.Tutorial.json";
            GameManager.Instance.IsTutorial = true;
            GameManager.Instance.goTo(1);
        }
        else {
            GameManager.Instance.goTo(3);
        }
    }

    /// <summary>
    /// Callback de click du bouton statistique
    /// </summary>
    /// <param name="go">Objet ayant déclenché le callback (ici, StatsButton)</param>
    void statsCB(GameObject go) {
        GameManager.Instance.goTo(4);
    }

    /// <summary>
    /// Callback de click du bouton option
    /// </summary>
    /// <param name="go">Objet ayant déclenché le callback (ici, OptionsButton)</param>

    void optionCB(GameObject go) {
        GameManager.Instance.goTo(5);
    }
}

using UnityEngine;

/**
 * Script de gestion des Options du jeu
 * */
public class OptionsManagers : MonoBehaviour {
    /// <summary>
    /// Le slider de musique
    /// </summary>
    public UISlider SliderMusic;
    /// <summary>
    /// Le slider de son
    /// </summary>
    public UISlider SliderFXS;

    /// <summary>
    /// Bouton de HRestore : pas utilisé dans cette version.
    /// </summary>
    public GameObject RestoreButton;

    /// <summary>
    /// Le bouton de difficulté Easy
    /// </summary>
    public GameObject EasyButton;

    /// <summary>
    /// Le bouton de difficulté Normal
    /// </summary>
    public GameObject NormalButton;

    /// <summary>
    /// Le bouton de difficulté Expert
    /// </summary>
    public GameObject HardButton;

    /// <summary>
    /// Le bouton d'accès au tutoriel
    /// </summary>
    public GameObject TutoButton;

    /// <summary>
    /// Le bouton de réinitialiser la sauvegarde
    /// </summary>
    public GameObject ResetSaveButton;

    /// <summary>
    /// Le bouton pour désactiver les FX
    /// </summary>
    public GameObject DesactiveParts;

    /// <summary>
    /// Le bouton retour
    /// </summary>
    public GameObject ReturnButton;

    /// <summary>
    /// Le marqueur de difficulté actuellement choisi
    /// </summary>
    public GameObject CurrentDiff;

    /// <summary>
    /// Le sprite de réinitialisation
    /// </summary>
    public UISprite ResetSlide;
    /// <summary>
    /// Variable confirmant qu'on est en train de réinitialiser la sauvegarde
    /// </summary>
    public bool resetSliderFilling;

    // Use this for initialization
    void Start() {
        PersistantData.Instance.FadeOut();
        // Handlers are assigned with =, so reloading the scene never stacks them.
        UIEventListener.Get(ReturnButton).onClick = Return;
        UIEventListener.Get(EasyButton).onClick = DifficultyEasy;
        UIEventListener.Get(NormalButton).onClick = DifficultyNormal;
        // In the lite build the Expert button opens the purchase screen and is greyed out.
        if (!GameManager.isLite)
            UIEventListener.Get(HardButton).onClick = DifficultyHard;
        else {
            UIEventListener.Get(HardButton).onClick = GoBuyPremium;
            HardButton.GetComponent<UISprite>().color = Color.gray;
        }
        // onPress reports true on press and false on release, so the reset slider fills only while
        // the button is held.
        UIEventListener.Get(ResetSaveButton).onPress = ResetSave;
        UIEventListener.Get(DesactiveParts).onClick = ToggleAdvFX;
        UIEventListener.Get(TutoButton).onClick = GoTuto;
        UIEventListener.Get(RestoreButton).onClick = restoreIOS;

        // Both volumes default to 1 when never saved.
        SliderFXS.value = PlayerPrefs.GetFloat("SoundVolume", 1);
        SliderMusic.value = PlayerPrefs.GetFloat("MusicVolume", 1);
        // advFX defaults to 1, the same default BonusPoint reads.
        if (PlayerPrefs.GetInt("advFX", 1) == 1)
            DesactiveParts.GetComponent<UISprite>().spriteName = "FXAct";
        else
            DesactiveParts.GetComponent<UISprite>().spriteName = "FXDesact";

        // The restore button is hidden in every build.
        RestoreButton.SetActive(false);
        if(!GameManager.isLite)
            RestoreButton.SetActive(false);
        setCurrentDiff();
    }
    void setCurrentDiff() {
        // A difficulty other than these three leaves the marker where it is.
        if (GameManager.Instance.difficulty == GameMode.EASY)
            CurrentDiff.transform.position = EasyButton.transform.position;
        else if (GameManager.Instance.difficulty == GameMode.NORMAL)
            CurrentDiff.transform.position = NormalButton.transform.position;
        else if (GameManager.Instance.difficulty == GameMode.EXPERT)
            CurrentDiff.transform.position = HardButton.transform.position;
    }
    /// <summary>
    /// Callback de retour
    /// </summary>
    /// <param name="go"></param>
    public void Return(GameObject go) {
        GameManager.Instance.goTo(0);
    }

    /// <summary>
    /// Callback de restauration d'achat IOS
    /// </summary>
    /// <param name="go"></param>
    public void restoreIOS(GameObject go) {
    }

    /// <summary>
    /// Callback de la difficulté Easy
    /// </summary>
    /// <param name="go">Objet ayant déclenché le callback (ici, EasyButton)</param>
    public void DifficultyEasy(GameObject go) {
        GameManager.Instance.difficulty = GameMode.EASY;
        // Every difficulty change is saved immediately.
        GameManager.Instance.saveProgression();
        setCurrentDiff();
    }

    /// <summary>
    /// Callback de la difficulté NORMAL
    /// </summary>
    /// <param name="go">Objet ayant déclenché le callback (ici, NormalButton)</param>
    public void DifficultyNormal(GameObject go) {
        GameManager.Instance.difficulty = GameMode.NORMAL;
        GameManager.Instance.saveProgression();
        setCurrentDiff();
    }
    /// <summary>
    /// Callback de la difficulté Hard
    /// </summary>
    /// <param name="go">Objet ayant déclenché le callback (ici, HardButton)</param>
    public void DifficultyHard(GameObject go) {
        GameManager.Instance.difficulty = GameMode.EXPERT;
        GameManager.Instance.saveProgression();
        setCurrentDiff();
    }

    public void GoBuyPremium(GameObject go) {
        GameManager.Instance.goTo(6);
    }
    /// <summary>
    /// Callback au Tuto
    /// </summary>
    /// <param name="go">Objet ayant déclenché le callback (ici, TutoButton)</param>
    public void GoTuto(GameObject go) {
        // Reachable even after TutoDone is set, so the tutorial can be replayed.
        GameManager.Instance.NextJson = "Puzzle.Tutorial.json";
        GameManager.Instance.IsTutorial = true;
        GameManager.Instance.goTo(1);
    }

    /// <summary>
    /// Callback de réinitialisation de la sauvegarde
    /// </summary>
    /// <param name="go">Objet ayant déclenché le callback (ici, ResetSaveButton)</param>
    /// <param name="state">si c'est down ou up</param>
    public void ResetSave(GameObject go, bool state) {
        resetSliderFilling = state;
    }

    /// <summary>
    /// Update the resetSave Slider and the Esc Return;
    /// </summary>
    void FixedUpdate() {
        // Adds 0.01 per fixed step. At Unity's default 0.02 s step, a full reset takes 100 steps,
        // about 2 s of holding.
        if (resetSliderFilling) {
            ResetSlide.fillAmount += 0.01f;
            // Blends from white to red with progress, giving an even mix at 0.5.
            ResetSlide.color = Color.white * (1 - ResetSlide.fillAmount) + Color.red * ResetSlide.fillAmount;
        }
        else
            ResetSlide.fillAmount = 0;

        // A full slider clears the tutorial flag, deletes the save file and resets the manager.
        // File.Delete does not throw when the file is absent. Clearing the slider afterwards makes
        // the reset run once per hold.
        if (ResetSlide.fillAmount >= 1) {
            PlayerPrefs.SetInt("TutoDone", 0);
            System.IO.File.Delete(Application.persistentDataPath + "/Save.json");
            GameManager.Instance.ResetManager();
            ResetSlide.fillAmount = 0;
            resetSliderFilling = false;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
            Return(null);
    }

    /// <summary>
    /// Désactiver les FX (timeout et vie)
    /// </summary>
    /// <param name="go">Objet ayant déclenché le callback (ici, DesactiveParts)</param>
    public void ToggleAdvFX(GameObject go) {
        // Flips the advFX preference that BonusPoint checks before spawning particles.
        if (PlayerPrefs.GetInt("advFX", 1) == 1) {
            PlayerPrefs.SetInt("advFX", 0);
            go.GetComponent<UISprite>().spriteName = "FXDesact";
        }
        else {
            go.GetComponent<UISprite>().spriteName = "FXAct";
            PlayerPrefs.SetInt("advFX", 1);
        }
    }

    /// <summary>
    /// événement déclenché en déplaçant le slider de son
    /// </summary>
    public void SoundChanged() {
        PlayerPrefs.SetFloat("SoundVolume", SliderFXS.value);
        AudioManager.Instance.ChangeFXVolum(SliderFXS.value);
        // Plays a gong so the new effects volume is heard right away.
        AudioManager.Instance.Play("FXS_TimeoutGong");
    }

    /// <summary>
    /// événement déclenché en déplaçant le slider de son de musique
    /// </summary>
    public void MusicChanged() {
        // Saved so the volume survives restarts.
        PlayerPrefs.SetFloat("MusicVolume", SliderMusic.value);
        AudioManager.Instance.ChangeMusicVolum(SliderMusic.value);
    }
}

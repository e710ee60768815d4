using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/**
 * Script de gestion des données persistantes
 * 
 * Script de base d'un jeu NGUI
 * */
public class PersistantData : MonoBehaviour {
    /// <summary>
    /// Le TweenAlpha utilisé à chaque sortie ou entrée de scène
    /// </summary>
    public TweenAlpha Fader;

    /// <summary>
    /// Instance statique
    /// </summary>
    private static PersistantData mInstance;
    /// <summary>
    /// Null until the first instance runs Awake.
    /// </summary>
    public static PersistantData Instance {
        get { return mInstance; }
    }
    /// <summary>
    /// Object de gestion du Shop du jeu
    /// </summary>
    public ShopManager shopManager;

    /// <summary>
    /// Fonction utilisée pour rendre visible la scène entrante.
    /// </summary>
	public void FadeIn() {
		Fader.PlayForward ();
		AudioManager.Instance.FadeVolum ();
	}
    /// <summary>
    /// Fonction utilisée pour rendre invisible la scène sortante. 
    /// </summary>
    public void FadeOut() {
        Fader.PlayReverse();
    }

    /// <summary>
    /// Exemple de paramétrage de l'AudioManager Instance.
    /// </summary>
    public AudioManager AudioMgmt;

    public bool EasyWay = true;

    public string hashK = "YOUR_HASH_KEY";

    void Awake() {
        // The first instance becomes the singleton and survives scene loads. Later copies destroy
        // themselves immediately, so their Start never runs and Init runs only once.
        if (mInstance == null) {
            // On enregistre l'instance
            mInstance = this;
            // Created in Awake so it exists before Start calls Init.
            shopManager = new ShopManager();

            // Et surtout, on l'indique comme persistante
            DontDestroyOnLoad(gameObject);

            // This only ever clears isLite and never sets it.
            if(Utils.checkKey()) {
                GameManager.isLite = false;
            }
        }
        // Si l'instance existe déjà, on se détruit immédiatement
        else {
            DestroyImmediate(gameObject);
        }
    }
    void Start() {
        shopManager.Init();
        // Repeats the Awake call on the same object.
        DontDestroyOnLoad(gameObject);
        Debug.Log("CheckKey : " + Utils.checkKey());
    }
}

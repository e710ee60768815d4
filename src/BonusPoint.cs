using System;
using UnityEngine;

/**
 * Script des bonus point à viser, elements de l'interface, mais effets dans le jeu direct..
 * */
public class BonusPoint : MonoBehaviour {
    ///<summary>
    ///Effet de particule à instancier juste avant destruction
    ///</summary>
    public GameObject part;

    ///<summary>
    ///Texte associé aux particules, décrivant le nombre de point obtenu en viusant ce bonus.
    ///</summary>
    public GameObject points;

    ///<summary>
    ///Nombre maximum de point pouvant être gagné
    ///</summary>
    protected int MaxPoint;

    ///<summary>
    ///durée de vie du bonus
    ///</summary>
    protected float LifeTime;

    ///<summary>
    ///Timer permettant de calculer le nombre de millisecondes ayant été nécessaire pour viser
    ///Affecte également la réduction du nombre de points gagné à travers le temps.
    ///</summary>
    protected Timer timer;
    
    ///<summary>
    ///Booleen confirmant que la cible a déjà été supprimée (pour éviter les doublons)
    ///</summary>
    protected bool AlreadyDestroyed;

    /// <summary>
    /// Horizontal slide direction, -1 or 1. It is flipped after every hop so the bonus zigzags.
    /// </summary>
    protected int dir;

    public Color32 pointsColor = Color.green;

    void Awake() {
        dir = UnityEngine.Random.value > 0.5f ? -1 : 1;
        MaxPoint = 100;
        LifeTime = 4;
        AlreadyDestroyed = false;
    }
    /// <summary>
    /// Lance le timer, le slide, puis init 
    /// </summary>
    public virtual void Start() {
        timer = gameObject.AddComponent<Timer>();
        timer.StartUnity();
        if (!GameManager.Instance.IsTutorial) {
            // Outside the tutorial an untouched bonus disappears unscored after 5 s. By then its
            // score has already reached 0, since LifeTime is 4.
            Invoke("destroyThisWithoutSpawn", 5);
            SlideAway();
        }
        else {
            // In the tutorial the bonus does not slide, and its fade component is removed.
            Destroy(GetComponent<TweenAlpha>());
        }
        init();
    }

    public virtual void init() {
        //Ne rien faire
    }

    /// <summary>
    /// Initie le Slide du bonus vers un point choisit aléatoirement 
    /// avec une amplitude max et min, prennant en compte l'échelle de l'objet 
    /// </summary>
    protected virtual void SlideAway() {
        // Each hop moves 150 to 350 units sideways and 350 to 600 up. The hop reschedules itself
        // every 0.6 to 1.2 s until cancelled or destroyed.
        float variationX = UnityEngine.Random.Range(150f, 350f);
        float variationY = UnityEngine.Random.Range(350f, 600f);
        // The tween starts from the current position so each hop continues from where the last one
        // stopped.
        GetComponent<TweenPosition>().SetStartToCurrentValue();
        GetComponent<TweenPosition>().to = new Vector3(GetComponent<TweenPosition>().from.x + variationX * dir, GetComponent<TweenPosition>().from.y + variationY, 0);
        GetComponent<TweenPosition>().ResetToBeginning();
        GetComponent<TweenPosition>().PlayForward();
        dir *= -1;
        Invoke("SlideAway", UnityEngine.Random.Range(0.6f, 1.2f));
    }

    /// <summary>
    /// Callback de click du bonus 
    /// </summary>
    public virtual void OnClick() {
        // cliked already calls destroyThis. This second call does nothing because AlreadyDestroyed
        // is set.
        cliked();
        destroyThis();
    }
    /// <summary>
    /// Callback de pression du bonus 
    /// </summary>
    public virtual void OnPress() {
        OnClick();
    }

    /// <summary>
    /// Events à déclencher avant la suppression 
    /// </summary>
    protected virtual void cliked() {
        // If Start has not run yet, no reflex time is recorded and nothing is destroyed here.
        if (timer != null) {
            GameManager.Instance.BestReflex = (float)timer.ElapsedTime;
            destroyThis();
        }
    }

    /// <summary>
    /// Instancie l'objet FText des points à envoyer dans un label NGUI, un affecte la valeur
    /// Puis instancie cet objet en tant qu'enfant du parent du bonus
    /// Enfin, fait Slide l'objet en haut de l'ecran sur 500 unités Y (1080*0.46 chez moi)
    /// </summary>
    protected virtual void spawnPoints() {
        try {
            // Points fall linearly from MaxPoint to 0 over LifeTime. With 100 and 4 s, a hit at 1
            // s earns 75 and a hit at 5 s is clamped to 0.
            int pointsEarned = Math.Max(0, (int)(MaxPoint * ((LifeTime - timer.ElapsedTime) / LifeTime)));
            // The tutorial always awards the full amount and moves tutoState to 3.
            if (GameManager.Instance.IsTutorial) {
                pointsEarned = MaxPoint;
                GameManager.Instance.CurrentPuzzle.tutoState = 3;                
            }
            // An exception after this line leaves the score added but shows no floating label,
            // since the catch swallows it.
            GameManager.Instance.CurrentPuzzle.Score += pointsEarned;
            GameObject go = NGUITools.AddChild(transform.parent.gameObject, points);
            go.GetComponent<UILabel>().text = "+ " + pointsEarned;
            go.GetComponent<UILabel>().color = pointsColor;
            go.transform.position = transform.position;
            go.GetComponent<TweenPosition>().SetStartToCurrentValue();
            // The label rises 500 units from the bonus position.
            go.GetComponent<TweenPosition>().to = new Vector3(go.GetComponent<TweenPosition>().from.x, go.GetComponent<TweenPosition>().from.y + 500, 0);
            go.GetComponent<TweenPosition>().ResetToBeginning();
        }
        catch {
        }
    }
    /// <summary>
    /// Delette ce bonus dans le jeu.
    /// </summary>
    public virtual void destroyThis() {
        if (!AlreadyDestroyed) {
            AlreadyDestroyed = true;
            // Points are spawned before Destroy. Destroy only takes effect after the current
            // frame, so transform is still valid for the particles.
            spawnPoints();
            GameObject.Destroy(gameObject);
            // Particles appear only while the advFX preference is on, and it defaults to on.
            if (part && PlayerPrefs.GetInt("advFX", 1) == 1) {
                GameObject part_instance = Instantiate(part) as GameObject;
                part_instance.transform.position = this.transform.position;
            }
        }
    }
    /// <summary>
    /// Delette ce bonus dans le jeu, sans le spawner.
    /// </summary>
    public virtual void destroyThisWithoutSpawn() {        
        if (!AlreadyDestroyed) {
            AlreadyDestroyed = true;
            Destroy(gameObject);
        }
    }

}

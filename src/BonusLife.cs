using UnityEngine;

/**
 * Script des bonus permettant de regagner une vie, sous formes de bonus à viser
 * */
public class BonusLife : BonusPoint {

    /// <summary>
    /// Sprite retourné par un timer, représentant la progression de la visée du BonusLife
    /// </summary>
    public GameObject radialSlider;
    /// <summary>
    /// Timer de visée du bonusLife
    /// </summary>
    protected Timer timerPress;

    /// <summary>
    /// temps nécessaire à viser pour gagner une vie
    /// </summary>
    protected double neededTime;

    /// <summary>
    /// Si le bonus va disparaître automatiquement
    /// </summary>
    protected float timeToDestroy;

    ///<summary>
    /// Si le bonus a été cliqué
    ///</summary>
    protected bool isClicked;

    /// <summary>
    /// Replaces the base Start, so there is no five-second auto-destroy. Outside the tutorial the
    /// first slide starts after 0.6 s.
    /// </summary>
    public override void Start() {
        timer = gameObject.AddComponent<Timer>();
        timer.StartUnity();
        init();
        if (!GameManager.Instance.IsTutorial)
            Invoke("SlideAway", 0.6f);
    }

    public override void init() {
        // A separate timer measures how long the bonus is held, while timer still measures time
        // since spawn.
        timerPress = gameObject.AddComponent<Timer>();
        // Holding for one second earns a life.
        neededTime = 1;
        isClicked = false;
    }

    protected override void spawnPoints() {
        // Grants a life instead of score points.
        GameManager.Instance.RemainingLife++;
    }

    /// <summary>
    /// Callback de pression d'un doigt sur le bonus
    /// </summary>
    public void OnPress() {
        timerPress.StartUnity();
        timerPress.Resume();
        GetComponent<TweenPosition>().enabled = false;
        // Stops the slide loop and the tween so the bonus stays under the finger while held.
        CancelInvoke("SlideAway");
        isClicked = true;
    }

    /// <summary>
    /// Nom du EventListener due à un bug de l'update gérant l'OnMouseOver
    /// </summary>
    public virtual void OnHover() {
        if (isClicked) {
            // Both this and Update can complete the hold. AlreadyDestroyed keeps a second life
            // from being granted.
            GameManager.Instance.BestReflex = (float)timer.ElapsedTime;
            if (timerPress.ElapsedTime >= neededTime && !AlreadyDestroyed) {
                spawnPoints();
                destroyThis();
            }
            // Fill is held time over needed time, so 0.5 s held gives 0.5.
            radialSlider.GetComponent<UISprite>().fillAmount = (float)(timerPress.ElapsedTime / neededTime);
        }
    }
    /// <summary>
    /// Update le radialSlider et gère le comportement en cas de levée du doigt
    /// </summary>
    public virtual void Update() {
        radialSlider.GetComponent<UISprite>().fillAmount = (float)(timerPress.ElapsedTime / neededTime);
        if (neededTime <= timerPress.ElapsedTime && !AlreadyDestroyed) {
            spawnPoints();
            destroyThis();
        }
        // A mouse release anywhere counts, not just over the bonus. It pauses the hold timer and
        // restarts sliding.
        if (Input.GetMouseButtonUp(0) && isClicked) {  // If released before the time interval
            timerPress.Pause();
            GetComponent<TweenPosition>().enabled = true;
            SlideAway();
            isClicked = false;
        }
    }
    /// <summary>
    /// Callback de relachement de pression lors d'un OnMouseUp
    /// </summary>
    public void OnRelease() {
        timerPress.Pause();
        GetComponent<TweenPosition>().enabled = true;
        SlideAway();
        isClicked = false;
    }

    /// <summary>
    /// Callback d'un click le temps d'un frame (OnMouseDown immédiatement suivi d'un OnMouseUp). 
    /// </summary>
    public override void OnClick() {
        // baaaaah oui, c'est vrai.. La je veux pas de clic.. C'est aléatoire..
    }
    /// <summary>
    /// Unlike the base class, this neither spawns points nor plays particles. The life is granted
    /// by the caller before this.
    /// </summary>
    public override void destroyThis() {
        if (!AlreadyDestroyed) {
            AlreadyDestroyed = true;
            Destroy(gameObject);
        }
    }
}

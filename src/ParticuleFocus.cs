using UnityEngine;

/**
 * Script des effet de particules de la Focale
 * */
public class ParticuleFocus : MonoBehaviour {

}

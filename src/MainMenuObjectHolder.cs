/*
 * Holds an inspector reference to the main menu's cross-promotion panel.
 */
using UnityEngine;

public class MainMenuObjectHolder : MonoBehaviour {

    public GameObject CrossPromoPanel;
}

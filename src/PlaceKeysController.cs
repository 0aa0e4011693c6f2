/*
 * Marks this slot as the drop target for a dragged key: entering sets
 * TransformKeys.Instance.mouseOverPosition and the static Instance, and leaving clears it at the
 * end of the frame unless another slot has taken it over. RepositoryCatcher.CheckAirplaneLevel
 * compares waitID with the repoID of the key placed here.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlaceKeysController : MonoBehaviour
{
    public static PlaceKeysController Instance;
    public GameObject keyAtThePlace;
    public string waitID;
    public void OnMouseUp()
    {

    }
    public void OnMouseEnter()
    {
        Instance = this;
        if (null != TransformKeys.Instance)
        {
            TransformKeys.Instance.mouseOverPosition = gameObject;
        }
    }
    public void OnMouseExit()
    {
        StartCoroutine(OnMouseExitCoroutine());
    }

    System.Collections.IEnumerator OnMouseExitCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // Only when no other slot was entered meanwhile.
        if (TransformKeys.Instance && TransformKeys.Instance.mouseOverPosition == gameObject)
        {
            Instance = this;
            TransformKeys.Instance.mouseOverPosition = null;
        }
    }
}

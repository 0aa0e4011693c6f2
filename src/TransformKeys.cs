using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// A key tile that follows the mouse while it is held down. When released over a slot it glides
/// into that slot, and otherwise it glides back to the ui parent.
/// </summary>
public class TransformKeys : MonoBehaviour
{
    CanvasGroup cvsGrp;

	private bool isTargetable = true;


	/// <summary>
	/// Holds the key being dragged most recently, and it is never cleared on release.
	/// </summary>
	public static TransformKeys Instance; //Instance of object we lift
    private bool checkPress;

    private Vector3 startPosKey;
    public int index;
    public string repoID;

    public GameObject mouseOverPosition;

    public GameObject ui;

    public GameObject myCurrentPlace;

    // Use this for initialization
    void Awake()
    {
        cvsGrp = gameObject.GetComponent<CanvasGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        if (checkPress)
            gameObject.GetComponent<RectTransform>().position = Input.mousePosition;
    }

    public void OnMouseDown()
    {
        if (isTargetable)
        {
            Instance = this;
            // mouseOverPosition is cleared at the start of each drag, so only a slot entered
            // during this drag counts as a drop target.
            mouseOverPosition = null;
            checkPress = true;

            // While the key is being dragged it stops blocking raycasts, so the slot underneath
            // can still detect the pointer.
            cvsGrp.blocksRaycasts = false;
            cvsGrp.interactable = false;
        }
    }

    public void OnMouseUp()
    {
        checkPress = false;

        cvsGrp.blocksRaycasts = true;
        cvsGrp.interactable = true;

        // The key only moves when it is dropped on a different slot. Dropping it on the slot it
        // already occupies falls through to the return path below. A release while the key
        // still glides (no drag started) changes nothing.
        if (isTargetable && mouseOverPosition != null && myCurrentPlace != mouseOverPosition)
        {
            if (myCurrentPlace != null)
            {
                PlaceKeysController currentPlace = myCurrentPlace.GetComponent<PlaceKeysController>();
                if (currentPlace != null)
                {
                    currentPlace.keyAtThePlace = null;
                }
                myCurrentPlace = null;
            }
            PlaceKeysController placeController = mouseOverPosition.GetComponent<PlaceKeysController>();
            if (placeController != null)
            {
                // A different key that already sits in the target slot is sent back to its start,
                // which makes room for this one.
                if (placeController.keyAtThePlace != null && placeController.keyAtThePlace != this.gameObject)
                {
                    TransformKeys itemToReturn = placeController.keyAtThePlace.GetComponent<TransformKeys>();
                    if (itemToReturn != null)
                    {
                        itemToReturn.BackToStart();
                    }
                }
                placeController.keyAtThePlace = this.gameObject;
            }
            // An ingredient slot takes the key and counts it once.
            PlaceIngridientsController ingridientsController = mouseOverPosition.GetComponent<PlaceIngridientsController>();
            if (ingridientsController != null && ingridientsController.keyAtThePlace != this.gameObject)
            {
                ingridientsController.keyAtThePlace = this.gameObject;
                ingridientsController.AddItemAndCheckEndGame();
            }
            this.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            myCurrentPlace = mouseOverPosition;
            StartCoroutine(MoveToStart(mouseOverPosition.transform.position, mouseOverPosition));
        }
        else
        {
            if (isTargetable)
            {
                if (myCurrentPlace != null && myCurrentPlace.GetComponent<PlaceKeysController>() != null)
                {
                    Debug.Log("keyAtThePlace = null ");
                    myCurrentPlace.GetComponent<PlaceKeysController>().keyAtThePlace = null;
                }
                BackToStart();
            }
        }
    }

    /// <summary>
    /// Releases the current slot when it holds a PlaceIngridientsController, and takes the
    /// ingredient out of its count. Slots handled through PlaceKeysController are cleared by
    /// OnMouseUp instead.
    /// </summary>
    public void BackToStart()
    {
        if (myCurrentPlace != null)
        {
            PlaceIngridientsController placeController = myCurrentPlace.GetComponent<PlaceIngridientsController>();
            if (placeController != null)
            {
                placeController.keyAtThePlace = null;
                placeController.itemsAtPlace--;
            }
            myCurrentPlace = null;
        }
        this.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        // A key displaced while it still glides into a slot turns back at once.
        StopAllCoroutines();
        isTargetable = true;
        StartCoroutine(MoveToStart(startPosKey, ui));
    }

   

    IEnumerator MoveToStart(Vector3 moveto, GameObject parent)
    {
        
            // While a glide is running isTargetable stays false. This blocks new drags, and any
            // glide started meanwhile does nothing, except the return of BackToStart, which stops
            // the running glide first.
            if (isTargetable)
            {

                isTargetable = false;

                RepositoryCatcher repositoryCatcher = GameObject.Find("RepositoryPanel").GetComponent<RepositoryCatcher>();

                // The tile is reparented to the target's parent during the move, so that its own
                // position is not constrained by the target's layout.
                gameObject.transform.SetParent(parent.transform.parent.transform);

                var dist = 10f;
                // The distance is measured before each step, so the loop runs one extra step after
                // the tile has already arrived. Each step moves at most 30 world units.
                while (dist > 1f)
                {
                    dist = Vector3.Distance(transform.position, parent.transform.position);
                    gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, parent.transform.position, 30f);
                    yield return new WaitForSeconds(Time.deltaTime);

                }

                gameObject.transform.SetParent(parent.transform);
                yield return new WaitForSeconds(Time.deltaTime);

                if (parent != null)
                {
                    // Returning home insets the tile to the middle 80 percent of its parent.
                    // Placing it in a slot fills the whole slot instead.
                    if (moveto == startPosKey)
                    {

                        gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.9f, 0.9f);

                        gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.1f, 0.1f);

                        gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

                        gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);

                        gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

                    }
                    else
                    {
                        gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);

                        gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);

                        gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

                        gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);

                        gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                        if (SceneManager.GetActiveScene().name == "Airplane")
                        {
                            GameObject.Find("RepositoryPanel").GetComponent<RepositoryCatcher>().CheckAirplaneLevel();
                        }
                    }
                }
				Debug.Log("End MoveToStart coroutine");
                isTargetable = true;
            }	
		yield return new WaitForSeconds(Time.deltaTime);


	}
}

/*
 * Acts as the inventory tray: it fills entries with collected items, hands a press to the nearest
 * stored item's TransformKeys or TransNeedEl, and runs the level timer. AddItemToRepository fills
 * repoItems in order and fades out the matching lock. OnMouseDown records the chosen item in
 * movingObj, and OnMouseUp or a touch release seen in Update ends the drag. CheckAirplaneLevel
 * ends the level when all three slots hold their expected keys, fading in three lights before
 * storing the score and opening the end dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RepositoryCatcher : MonoBehaviour
{
    /// <summary>
    /// Item currently dragged from the tray; while null, OnMouseUp does nothing and OnMouseEnter
    /// may start a new pick on touch devices.
    /// </summary>
    GameObject movingObj;
    public List<GameObject> repoSlots;
    public List<GameObject> repoItems;
    public List<GameObject> locks;
    public List<GameObject> slots;
    /// <summary>
    /// Next free entry in repoItems and locks; it grows by one per added item and is never reset
    /// here.
    /// </summary>
    int index;

    float sec;
    int min;
    Text time;

    public bool endGame;

    void Start()
    {
        // The timer runs only when the score text exists and no puzzle logic is present; otherwise
        // endGame is set so Update never touches the null time field.
        if (GameObject.Find("holder/Score") != null && GameLogicPuzzle.Instance == null)
        {
            time = GameObject.Find("holder/Score").GetComponent<Text>();
        }
        else
        {
            endGame = true;
        }
    }

    void Update()
    {
        // Without a mouse, the first touch ending while an item is held ends the drag here,
        // wherever the finger lifts.
        if (!Input.mousePresent && Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended && movingObj != null)
            {
                OnMouseUp();
            }
        }

        if (endGame == false)
        {
            sec += Time.deltaTime;
            if (sec >= 60)
            {
                sec -= 60;
                min++;
            }
            time.text = min.ToString("00") + ":" + Mathf.FloorToInt(sec).ToString("00");
        }
    }

    List<string> repoItemsName()
    {
        List<string> repoItemsNames = new List<string>();
        foreach (GameObject item in repoItems)
        {
            // Only entries given a repoID by AddItemToRepository are listed; their names are
            // returned so that OnMouseDown can find them with GameObject.Find.
            if(item.GetComponent<TransNeedEl>().repoID != string.Empty)
            {
                repoItemsNames.Add(item.name);
            }
        }
        return repoItemsNames;
    }

    public void AddItemToRepository(string repoID)
    {
        // Renaming the entry to repoID is what lets GameObject.Find locate it later; the sprite
        // comes from Resources at "Images/Repository/" plus repoID.
        repoItems[index].name = repoID;
        repoItems[index].GetComponent<TransNeedEl>().repoID = repoID;
        repoItems[index].GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Repository/" + repoID);
        StartCoroutine(LockFadeOut(locks[index]));
        index++;
    }

    public void CheckAirplaneLevel()
    {
        // First checks that all three slots hold a key, then that each slot's waitID equals the
        // repoID of the TransformKeys in its children.
        if (slots[0].GetComponent<PlaceKeysController>().keyAtThePlace != null && slots[1].GetComponent<PlaceKeysController>().keyAtThePlace != null && slots[2].GetComponent<PlaceKeysController>().keyAtThePlace != null)
        {
            if (slots[0].GetComponent<PlaceKeysController>().waitID == slots[0].GetComponentInChildren<TransformKeys>().repoID && slots[1].GetComponent<PlaceKeysController>().waitID == slots[1].GetComponentInChildren<TransformKeys>().repoID && slots[2].GetComponent<PlaceKeysController>().waitID == slots[2].GetComponentInChildren<TransformKeys>().repoID)
            {
                StartCoroutine(EndAirplaneLevel());
                // Stops the timer at once, so the score does not include the fade time.
                endGame = true;
            }
        }
    }

    IEnumerator EndAirplaneLevel()
    {
        Image orange = GameObject.Find("orange_light").GetComponent<Image>();
        Image violet = GameObject.Find("pink_light").GetComponent<Image>();
        Image green = GameObject.Find("green_light").GetComponent<Image>();
        // Alpha rises 0.05 per frame, so 20 frames from fully transparent; only orange is tested,
        // and the other two lights step by the same amount.
        while (orange.color.a < 1)
        {
            orange.color = new Color(1, 1, 1, orange.color.a + 0.05f);
            violet.color = new Color(1, 1, 1, violet.color.a + 0.05f);
            green.color = new Color(1, 1, 1, green.color.a + 0.05f);
            yield return new WaitForEndOfFrame();
        }
        SetScoreAndEndGame();
    }

    public void SetScoreAndEndGame()
    {
        // The score is stored as whole seconds: min 2 and sec 15.8 give 135.
        lannebex.domain.AppController.Instance.ScoreValue = min*60+(int)sec;
        GameObject.Find("GameController").GetComponent<EndGame>().DialogTrue();
    }

    IEnumerator LockFadeOut(GameObject curLock)
    {
        Image lockImage = curLock.GetComponent<Image>();
        // Alpha falls 0.05 per frame until it reaches zero or below, then the lock is deactivated.
        while (lockImage.color.a > 0)
        {
            lockImage.color = new Color(1, 1, 1, lockImage.color.a - 0.05f);
            yield return new WaitForEndOfFrame();
        }
        curLock.SetActive(false);
    }

	public void OnMouseDown()
	{
        Vector3 position = Input.mousePosition;
        Vector2 localCursor;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, position, null, out localCursor);
        var rect = transform as RectTransform;
        // The cursor is measured from the tray's bottom-left corner, the same space as the item
        // positions computed below.
        Vector2 localCursorCenter = new Vector2(localCursor.x + rect.pivot.x * rect.rect.width, localCursor.y + rect.pivot.y * rect.rect.height);
        NortevikUtils.NortevikDebugWarning("REPO_CATCHER : local: x=" + localCursorCenter.x + " y=" + localCursorCenter.y);

        List<string> itemsInRepo = repoItemsName();
        if (itemsInRepo == null) return;
        RectTransform repoRect = transform as RectTransform ;
        float minDistance = float.MaxValue;
        GameObject nearestItem = null;

        for (int i = 0; i < itemsInRepo.Count; i++)
        {
            string name = itemsInRepo[i];
            GameObject item = GameObject.Find(name);
            if(item != null && item.activeSelf)
            {
                // The centre is the average of the four world corners, which stays correct for
                // rotated or scaled items.
                Vector3 centralPoint = Vector3.zero;
                Vector3[] corners = new Vector3[4];
                item.GetComponent<RectTransform>().GetWorldCorners(corners);
                foreach (Vector3 corner in corners)
                {
                    centralPoint += corner;
                }
                centralPoint /= corners.Length;
                // Item centres are turned into tray-local space (from the pivot), then measured from
                // the tray's bottom-left corner like the pointer.
                Vector3 posInRepo = repoRect.InverseTransformPoint(centralPoint);
                float x1 = posInRepo.x + repoRect.pivot.x * repoRect.rect.width;
                float y1 = posInRepo.y + repoRect.pivot.y * repoRect.rect.height;
                // Items whose centre lies outside the tray rectangle, such as ones already dragged
                // out, are skipped.
                if (x1 < 0 || x1 > repoRect.rect.width || y1 < 0 || y1 > repoRect.rect.height)
                {
                    NortevikUtils.NortevikDebugOut("REPO_CATCHER : item OUT of the repo name=" + name + "  positionInRepo=" + posInRepo);
                    continue;
                }
            
                NortevikUtils.NortevikDebugOut ("REPO_CATCHER : item IN the repo name=" + name + "  positionInRepo=" + posInRepo);

                Vector2 positionCenterBased = new Vector2(x1, y1);
                var distance = Vector2.Distance(positionCenterBased, localCursorCenter);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestItem = item;
                }
            }
       }

        if(nearestItem == null)
        {
            NortevikUtils.NortevikDebugWarning("REPO_CATCHER : no items to move");
            return;
        }

        NortevikUtils.NortevikDebugWarning("REPO_CATCHER : selected item " + nearestItem.name + " dst="+minDistance);
        
        // Picking is refused while GameLogicFind reports items still left to collect.
        if (GameLogicFind.Instance != null && !GameLogicFind.Instance.isNullItems)
        {
            NortevikUtils.NortevikDebugWarning("REPO_CATCHER : there are more items to collect");
            return;
        }

        var transKeys = nearestItem.GetComponent<TransformKeys>();
        var transNeedEl = nearestItem.GetComponent<TransNeedEl>();
        if ((transKeys!=null && transKeys.enabled) ||
            (transNeedEl!=null && transNeedEl.enabled))
        {
            Vector3 mousePosWorld;
            // The item is moved under the pointer before the press is forwarded, so the drag
            // starts where the finger is.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(transform as RectTransform, position, null,out mousePosWorld);
            nearestItem.transform.position = mousePosWorld;
                    
            // When both components are enabled, TransformKeys takes precedence.
            if (transKeys != null && transKeys.enabled)
            {
                movingObj = nearestItem;
                transKeys.OnMouseDown();
            }
            else if (transNeedEl != null && transNeedEl.enabled)
            {
                movingObj = nearestItem;
                transNeedEl.OnMouseDown();
            }
        }
        else
        {
            NortevikUtils.NortevikDebugWarning("REPO_CATCHER : no enabled actors");
        }
    }

    public void OnMouseEnter()
    {
        if (movingObj == null)
        {
            // On touch devices, a touch that enters the tray with nothing held starts a pick as if
            // the tray had been pressed.
            if (!Input.mousePresent)
            {
                OnMouseDown();
            }
        }
    }

    public void OnMouseUp()
    {
        if (movingObj == null) return;

        var transKeys = movingObj.GetComponent<TransformKeys>();
        var transNeedEl = movingObj.GetComponent<TransNeedEl>();
        if (transKeys != null && transKeys.enabled)
        {
            transKeys.OnMouseUp();
        }
        else if (transNeedEl != null && transNeedEl.enabled)
        {
            transNeedEl.OnMouseUp();
        }

        movingObj = null;
    }
}

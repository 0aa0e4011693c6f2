/*
 * Drags a repository item under the pointer and decides, on release, whether it was dropped on the
 * key slot. Dragging runs only after the level's completion check passes. GameLogicFind is checked
 * first, then GameLogicPuzzle, and a scene with neither always passes. OnMouseUp needs the drop to
 * be near KeyElController's object, the check to pass and repoID to equal waitID. It then runs an
 * ending chosen by scene name: it reparents or hides the item, sets EndGame.sloted and starts
 * coroutines that animate named objects and zoom the canvas through ScaleTo. A rejected drop sends
 * the item back to its repository slot while checkPos is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TransNeedEl : MonoBehaviour{

    /// <summary>
    /// Only assigned in OnMouseDown, so it holds the most recently pressed item and is not cleared
    /// on release.
    /// </summary>
    public static TransNeedEl Instance;

    GameObject gameController;
    RepositoryCatcher repositoryCatcher;
    /// <summary>
    /// Index into repositoryCatcher.repoSlots of the slot a rejected item flies back to.
    /// </summary>
    public int index;
    /// <summary>
    /// An item is accepted only when this equals KeyElController.Instance.waitID.
    /// </summary>
    public string repoID;

    /// <summary>
    /// Start sets this to true. While it is false, a rejected drop leaves the item where it was
    /// released.
    /// </summary>
    public bool checkPos;
    /// <summary>
    /// True from OnMouseDown until OnMouseUp, and gates dragging in Update.
    /// </summary>
    private bool checkPress;

    private void Start()
    {
        // These lookups go by object name, so the scene needs GameController and a RepositoryPanel
        // carrying RepositoryCatcher.
        gameController = GameObject.Find("GameController");
        repositoryCatcher =  GameObject.Find("RepositoryPanel").GetComponent<RepositoryCatcher>();

        checkPos = true;

    }

    private void Update()
    {
        if (checkPress)
        {

            // While the completion check fails, the item stays still even though it is pressed.
            // The same three-way check is repeated in OnMouseUp.
            if (GameLogicFind.Instance != null)
            {
                if (GameLogicFind.Instance.isNullItems)
                {
                    Check();
                }
            }
            else if (GameLogicPuzzle.Instance != null)
            {
                if(GameLogicPuzzle.Instance.endGame)
                {
                    Check();
                }
            }
            else
            {
                Check();
            }
        }
    }

    void Check()
    {
      
            Vector3 itemPosition = new Vector3();
            // The item is offset by half its size. For example, a 100×60 item with the pointer at
            // (500,300) gets position (450,330).
            Vector2 itemSize = gameObject.GetComponent<RectTransform>().sizeDelta;

            // A mouse takes priority over touch. The touch path follows the first touch and uses z
            // 0.
            if (Input.mousePresent)
            {
                itemPosition = new Vector3(Input.mousePosition.x - itemSize.x / 2, Input.mousePosition.y + itemSize.y / 2, Input.mousePosition.z);
                this.gameObject.GetComponent<RectTransform>().position = itemPosition;  
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    itemPosition = new Vector3(Input.GetTouch(0).position.x - itemSize.x / 2, Input.GetTouch(0).position.y + itemSize.y / 2, 0);
                    this.gameObject.GetComponent<RectTransform>().position = itemPosition;
                }
                else
                {
                // With no mouse and no touches, the press is treated as released, and the whole
                // drop logic runs immediately.
                NortevikUtils.NortevikDebugOut("TIMETRAP Loose focus");
                OnMouseUp();
                }
            }
        }

    public void OnMouseEnter()
    {
        NortevikUtils.NortevikDebugWarning("****** TIMETRAP : Repository Item : OnMouseEnter");
    }

    public void OnMouseExit()
    {
        NortevikUtils.NortevikDebugWarning("******* TIMETRAP : Repository Item : OnMouseExit");
    }


    public void OnMouseDown()
    {
        NortevikUtils.NortevikDebugOut("TIMETRAP : Repository Item : OnMouseDown");

        checkPress = true;
        Instance = this;

    }

    public void OnMouseUp()
    {
        NortevikUtils.NortevikDebugOut("TIMETRAP : Repository Item : OnMouseUp");

        checkPress = false;

        // The threshold is strict. A distance of 65 sets enter to true, while exactly 70 sets it
        // to false.
        float d = Vector3.Distance(transform.position, KeyElController.Instance.gameObject.transform.position);
        NortevikUtils.NortevikDebugOut("TIMETRAP : Repository Item dropped with distance: " + d);
        if (d < 70)
        {
            // The enter flag lives on the shared KeyElController, so it reflects the latest drop
            // from any item.
            KeyElController.Instance.enter = true;
        }
        else
        {
            KeyElController.Instance.enter = false;
        }

        // The completion check is evaluated again here because a release can happen while dragging
        // was blocked.
        bool levelObjectPuzzleComplete = false;

        if (GameLogicFind.Instance != null)
        {
            if (GameLogicFind.Instance.isNullItems)
            {
                levelObjectPuzzleComplete = true;
            }
        }
        else if (GameLogicPuzzle.Instance != null)
        {
            if (GameLogicPuzzle.Instance.endGame)
            {
                levelObjectPuzzleComplete = true;
            }
        }
        else
        {
            levelObjectPuzzleComplete = true;
        }

        // If any of the three conditions fails, control goes to the checkPos branch and the item
        // returns to its slot.
        if (KeyElController.Instance.enter && levelObjectPuzzleComplete && repoID == KeyElController.Instance.waitID)
        {
            // The scene name picks the ending, and only these exact names get special handling.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "LevelHall")
            {
                gameController.GetComponent<EndGame>().sloted = true;
                // Anchors of 0 to 1 with zero offsets make the item fill the key slot's rect. The
                // local scale is reset to 1 after reparenting.
                gameObject.transform.SetParent(KeyElController.Instance.gameObject.transform);
                gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                gameObject.GetComponent<RectTransform>().localScale = new Vector2(1, 1);

                StartCoroutine(ScaleTo(GameObject.Find("slotpass")));

                GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true, LanguageController.Instance.GetString("Well done!"));

            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Basement_light")
            {
                // In this branch the item is only hidden. EndGame.sloted is set later, at the end
                // of BasementEndAction.
                gameObject.GetComponent<Image>().enabled = false;

                StartCoroutine(BasementEndAction());

                GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true, LanguageController.Instance.GetString("Well done!"));
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "LevelGarden")
            {
                gameObject.GetComponent<Image>().enabled = false;

                StartCoroutine(GardenEndAction());

                GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true, LanguageController.Instance.GetString("Well done!"));
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "LevelStation")
            {
                gameController.GetComponent<EndGame>().sloted = true;

                gameObject.transform.SetParent(KeyElController.Instance.gameObject.transform);
                // These anchors place the item in a band 20% wide and 10% tall inside the slot,
                // starting at its horizontal middle.
                gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.45f);
                gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.7f, 0.55f);
                gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                gameObject.GetComponent<RectTransform>().localScale = new Vector2(1, 1);

                lannebex.domain.AppController.Instance.AudioManager.PlaySpecificSound(5);

                StartCoroutine(ScaleTo(GameObject.Find("slotbox")));

                GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true, LanguageController.Instance.GetString("Well done!"));
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Well")
            {
                // This branch sets sloted immediately, unlike Basement_light, LevelGarden and
                // Bungalo, which set it after their animations.
                gameController.GetComponent<EndGame>().sloted = true;

                gameObject.GetComponent<Image>().enabled = false;

                StartCoroutine(ScaleTo(GameObject.Find("well_entrance")));

                GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true, LanguageController.Instance.GetString("Well done!"));
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Bungalo")
            {
                gameObject.transform.SetParent(KeyElController.Instance.gameObject.transform);
                // Anchors from 0.1 to 0.9 leave a 10% margin on every side of the slot.
                gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.1f, 0.1f);
                gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.9f, 0.9f);
                gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                gameObject.GetComponent<RectTransform>().localScale = new Vector2(1, 1);

                StartCoroutine(BungaloEndAction());

                GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true, LanguageController.Instance.GetString("Well done!"));
            }
        else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "LockElephant")
        {
                gameObject.transform.SetParent(KeyElController.Instance.gameObject.transform);
                gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.1f, 0.1f);
                gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.9f, 0.9f);
                gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                gameObject.GetComponent<RectTransform>().localScale = new Vector2(1, 1);

                // This branch never sets sloted. It ends through GameLogicPuzzle.GameEnd, so the
                // scene needs a GameLogicPuzzle instance.
                StartCoroutine(LockElephantEndAction());

                GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true, LanguageController.Instance.GetString("Well done!"));
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Temple")
            {
                lannebex.domain.AppController.Instance.AudioManager.PlaySpecificSound(1);

                gameObject.GetComponent<Image>().enabled = false;
                GameObject.Find("botinok").GetComponent<Image>().enabled = true;
                GameObject.Find("botinok").GetComponent<AnimatedItemController>().triggerActive = true;

                // The Temple ending sets repositoryCatcher.endGame right away. It writes the
                // message to a plain Text component instead of using TextPanelWorker.
                repositoryCatcher.endGame = true;

                StartCoroutine(TempleEndAction());

                GameObject.Find("TextPanel").GetComponent<Text>().text = LanguageController.Instance.GetString("Well done!");
            }
            else
            {
                // In any other scene an accepted item is simply destroyed.
                Destroy(gameObject);
            }
        }
        else if (checkPos)
        {
            StartCoroutine(ItemBackToUI(index));
        }

    }


    IEnumerator LockElephantEndAction()
    {
        yield return new WaitForSeconds(2.0f);

        GameLogicPuzzle.Instance.GameEnd();
    }


    /// <summary>
    /// The timeline is hands 1 and 2 at 0.5 s with sound 2, hand 3 at 1 s with sound 3, then the
    /// score at about 4 s.
    /// </summary>
    IEnumerator TempleEndAction()
    {
        yield return new WaitForSeconds(0.5f);
        GameObject.Find("1hand").GetComponent<AnimatedItemController>().triggerActive = true;
        GameObject.Find("2hand").GetComponent<AnimatedItemController>().triggerActive = true;

        lannebex.domain.AppController.Instance.AudioManager.PlaySpecificSound(2);
        yield return new WaitForSeconds(0.5f);

        GameObject.Find("3hand").GetComponent<AnimatedItemController>().triggerActive = true;

        lannebex.domain.AppController.Instance.AudioManager.PlaySpecificSound(3);
        yield return new WaitForSeconds(3);

        repositoryCatcher.SetScoreAndEndGame();
    }


    IEnumerator BasementEndAction()
    {
        // The wren image is made opaque white before its animation is triggered.
        GameObject.Find("wren").GetComponent<Image>().color = new Color(1, 1, 1, 1);
        GameObject.Find("wren").GetComponent<AnimatedItemController>().triggerActive = true;

        yield return new WaitForSeconds(0.2f);

        lannebex.domain.AppController.Instance.AudioManager.PlaySpecificSound(4);

        yield return new WaitForSeconds(0.8f);

        // The wren is hidden about one second after the sequence starts, and the window animation
        // takes over.
        GameObject.Find("wren").GetComponent<Image>().enabled = false;
        GameObject.Find("window").GetComponent<AnimatedItemController>().triggerActive = true;

        gameController.GetComponent<EndGame>().sloted = true;

        StartCoroutine(ScaleTo(GameObject.Find("window")));
        
    }

    IEnumerator GardenEndAction()
    {
        Image fonImage = GameObject.Find("light_fon1").GetComponent<Image>();

        // Alpha rises by 0.05 each frame, so starting from 0 it reaches 1 in about 20 frames.
        while (fonImage.color.a < 1.0f)
        {
            fonImage.color = new Color(1, 1, 1, fonImage.color.a + 0.05f);
            yield return new WaitForEndOfFrame();
        }

        gameController.GetComponent<EndGame>().sloted = true;

        StartCoroutine(ScaleTo(GameObject.Find("light_fon1")));
    }


    IEnumerator BungaloEndAction()
    {
        // The scroll moves up by kZoom×2 on each of 50 frames, 100×kZoom in total. A kZoom of 1.5
        // moves it 150 units.
        float multiplier = GameObject.Find("BackgroundArt").GetComponent<LevelController>().kZoom * 2;
        RectTransform scrollRect = GameObject.Find("scroll").GetComponent<RectTransform>();

        for (int i = 0; i < 50; i++)
        {
            scrollRect.anchoredPosition = new Vector2(scrollRect.anchoredPosition.x, scrollRect.anchoredPosition.y + multiplier);
            yield return new WaitForEndOfFrame();
        }

        gameController.GetComponent<EndGame>().sloted = true;

        StartCoroutine(ScaleTo(GameObject.Find("scroll")));
    }

    public void StartBasementEndScript()
    {
        // This public entry point runs the holmes_big fade sequence and then shows the
        // basement_hint text.
        StartCoroutine(BasementEndScript());
    }

    IEnumerator BasementEndScript()
    {
        Image holmesImage = GameObject.Find("holmes_big").GetComponent<Image>();

        while (holmesImage.color.a < 1.0f)
        {
            holmesImage.color = new Color(1, 1, 1, holmesImage.color.a + 0.05f);
            yield return new WaitForEndOfFrame();
        }

        // The image holds at full opacity for 5 seconds, then fades out at the same 0.05 per
        // frame.
        yield return new WaitForSeconds(5);

        while (holmesImage.color.a > 0.0f)
        {
            holmesImage.color = new Color(1, 1, 1, holmesImage.color.a - 0.05f);
            yield return new WaitForEndOfFrame();
        }

        GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true, LanguageController.Instance.GetString("basement_hint"));
    }

    IEnumerator ScaleTo(GameObject obj)
    {
        // The scene needs a LevelCanvas with a CanvasScaler and a ScrollRect child.
        GameObject canvas = GameObject.Find("LevelCanvas");
        ScrollRect scroll = canvas.GetComponentInChildren<ScrollRect>();

        RectTransform RT = obj.GetComponent<RectTransform>();
        // The scroll target is the midpoint of obj's anchors. Anchors (0.2,0.4) to (0.4,0.6) give
        // (0.3,0.5).
        Vector2 newNormalizedPosition = (RT.anchorMin + RT.anchorMax) / 2;

        float originalScale = canvas.GetComponent<CanvasScaler>().scaleFactor;
        // The zoom target is at least 2. An original scale of 1 zooms to 2, and 1.8 zooms to 2.3.
        float targetScale = Mathf.Max(2, originalScale + 0.5f);

        float elapsedTime = 0.0f;
        float time = 2;
        while (elapsedTime < time)
        {
            // Each frame lerps from the current scroll position rather than the starting one, so
            // the motion eases in faster than linear. The loop stops before t reaches 1, and no
            // final assignment follows.
            Vector2 newPosition = Vector2.Lerp(scroll.normalizedPosition, newNormalizedPosition, (elapsedTime / time));
            canvas.GetComponent<CanvasScaler>().scaleFactor = Mathf.Lerp(originalScale, targetScale, (elapsedTime / time));
            scroll.normalizedPosition = newPosition;
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator ItemBackToUI(int index)
    {
        // The item first moves under the slot's parent, so it travels in the same space as the
        // slots. It is placed inside the slot only on arrival.
        gameObject.transform.SetParent(repositoryCatcher.repoSlots[index].transform.parent);

        float dist = 10;
        while (dist > 1)
        {
            // Distance is measured before each step of up to 30 units. From 95 units away the
            // steps are 30, 30, 30 and 5, and the loop exits on the following check.
            dist = Vector3.Distance(transform.position, repositoryCatcher.repoSlots[index].transform.position);

            gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, repositoryCatcher.repoSlots[index].transform.position, 30);

            yield return new WaitForSeconds(Time.deltaTime);
        }

        gameObject.transform.SetParent(repositoryCatcher.repoSlots[index].transform);

        yield return new WaitForSeconds(Time.deltaTime);
    }
}

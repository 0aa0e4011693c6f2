/*
 * Drives a loading or intro screen made of elements with LoadscreenImageAndTextManager components.
 * Awake clears activeElements and makes the screen skippable after about 2.05 seconds. Once
 * skippable, a click or moveNext advances every element to its next keypoint.
 * CheckForEndOfAllAnimations runs when all elements have ended, and either finishes the intro
 * inside the level being opened or loads the target level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using lannebex.domain;

public class LoadSceneAnimationController : MonoBehaviour {
    public GameObject activityIndicator;
    public List<GameObject> activeElements;
    public bool moveNext = false;
    public bool isAnimationEnded;

    public bool isSkipable;

	// Use this for initialization
	void Awake () {
		// Resetting the list here discards any inspector entries; the elements must be added after
		// Awake.
		activeElements = new List<GameObject>();
        StartCoroutine(MakeSkipable());
	}

    public void StartAllAnimations()
    {
        foreach (var item in activeElements)
        {
            item.GetComponent<LoadscreenImageAndTextManager>().StartAnimationCoroutine();
        }
    }
	
	// Update is called once per frame
	void Update () {
        // moveNext is cleared only when skipable, so an earlier request stays pending and fires as
        // soon as isSkipable turns true.
        if ((Input.GetButtonDown("Fire1") || moveNext))
        {
            if (isSkipable)
            {
                UnityEngine.Debug.Log("We move to next screen");
                moveNext = false;
                foreach (var item in activeElements)
                {
                    item.GetComponent<LoadscreenImageAndTextManager>().NextKeypoint();
                }
            }
        }
	}

    public void CheckForEndOfAllAnimations()
    {
        // The product stays 1 only if every element has ended; one unfinished element makes it 0.
        // An empty list also gives 1.
        var check = 1;

        foreach (var item in activeElements)
        {
            check *= item.GetComponent<LoadscreenImageAndTextManager>().isEnded ? 1 : 0;
        }

        // Inside the level that is being opened, the ended script is its intro.
        if (check == 1 && SceneManager.GetActiveScene().buildIndex != 0 && AppController.Instance.LevelToLoad == SceneManager.GetActiveScene().buildIndex)
            StartCoroutine(OpenLevelOrHidePrescriptCoroutine());
        else if (check == 1)
            StartCoroutine(OpenLevelCoroutine());
    }

    private IEnumerator MakeSkipable()
    {
        // The two waits add up to a 2.05-second delay before skipping is allowed.
        yield return new WaitForSeconds(0.05f);
        yield return new WaitForSeconds(2f);
        isSkipable = true;
    }

    private IEnumerator OpenLevelCoroutine()
    {        
        activityIndicator.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        // Loading never starts before the skip delay has passed.
        while(!isSkipable)
            yield return new WaitForSeconds(0.1f);

        // If the target is another scene, it loads directly. In scene 0 the game resumes the last
        // played level, raised to at least 2. Otherwise the target is the current scene, so the
        // music fades to the menu track and scene 1 opens.
        if (AppController.Instance.LevelToLoad != SceneManager.GetActiveScene().buildIndex)
        {     
            SceneManager.LoadScene(AppController.Instance.LevelToLoad);
        }
        else if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            // Wraps to scene 1 when the last played level is the final scene; with 10 scenes,
            // LastPlayedLevel 9 gives 9 + 1 == 10.
            if (AppController.Instance.LastPlayedLevel + 1 == SceneManager.sceneCountInBuildSettings)
				AppController.Instance.MoveToLevel(1, false);
            else{
				//for fix Exept: Fade out task is __not__ on a background thread. Index was out of range. 
				if(AppController.Instance.LastPlayedLevel < 2)
					AppController.Instance.LastPlayedLevel = 2;
                AppController.Instance.MoveToLevel(AppController.Instance.LastPlayedLevel, false);
			}
        }
        else if(AppController.Instance.LevelToLoad == SceneManager.GetActiveScene().buildIndex)
        {
            AppController.Instance.AudioManager.fadeOut(AppController.Instance.AudioManager.BackgroundSource, 1f, 0);
            AppController.Instance.AudioManager.fadeIn(AppController.Instance.AudioManager.MenuSource, 2f, 0);
            AppController.Instance.MoveToLevel(1, false); 
        }
    }

    private IEnumerator OpenLevelOrHidePrescriptCoroutine()
    {
        // Marks the intro as finished for other components to read.
        isAnimationEnded = true;

        // The activity indicator shows only in the two cases below that actually change the scene.
        if(SceneManager.GetActiveScene().buildIndex == 0 || SceneManager.GetActiveScene().buildIndex + 1 == SceneManager.sceneCountInBuildSettings)
            activityIndicator.SetActive(true);

        // Waits for a physics step before flagging the zoom info panel.
        yield return new WaitForFixedUpdate();

        //set skip bonus info
        if(GameObject.Find("ZoomInfoPanel") != null)
            GameObject.Find("ZoomInfoPanel").GetComponent<ZoomInfoManager>().waitBeforeSetup = true;

        yield return null;
        // Scene 0 resumes the last played level and the last scene returns to scene 1; in any
        // other scene nothing more happens and play stays in the current level.
        if (SceneManager.GetActiveScene().buildIndex == 0)
      {
				//for fix Exept: Fade out task is __not__ on a background thread. Index was out of range. 
				if(AppController.Instance.LastPlayedLevel < 2)
					AppController.Instance.LastPlayedLevel = 2;
                AppController.Instance.MoveToLevel(AppController.Instance.LastPlayedLevel, false);
		}
        else if (SceneManager.GetActiveScene().buildIndex + 1 == SceneManager.sceneCountInBuildSettings)
        {
			AppController.Instance.AudioManager.fadeOut(AppController.Instance.AudioManager.BackgroundSource, 1f, 0);
			AppController.Instance.AudioManager.fadeIn(AppController.Instance.AudioManager.MenuSource, 2f, 0);
            AppController.Instance.MoveToLevel(1, false);
		}
    }
}

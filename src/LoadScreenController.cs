/*
 * Shows a localized story text on a loading screen and then loads the target level, either after
 * 20 seconds or when the player presses Fire1 once a 2-second delay has passed. Awake starts the
 * timer and the skip delay, then fills the text, and Update watches for the skip press.
 * AppController.Instance.LevelToLoad decides which scene loads. When it equals the current scene,
 * the timer goes to MainMenu while a skip calls MoveToLevel(1, false).
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using lannebex.domain;

public class LoadScreenController : MonoBehaviour
{
    public GameObject image;
    public GameObject storyText;

    private Text textScript;
    /// <summary>
    /// Set on the first accepted press, so presses in later frames do nothing.
    /// </summary>
    private bool press = false;
    /// <summary>
    /// Stays false for the first 2 seconds until ReadyToSkip sets it.
    /// </summary>
    private bool readyToSkip = false;

	void Awake()
	{
          StartCoroutine(OpenLevelCoroutine());
          StartCoroutine(ReadyToSkip());
		  
		  SetStoryText();
	}

    #region skipping
    void Update()
    {
        if (Input.GetButtonDown("Fire1") && readyToSkip && !press)
        {
            press = true;
            PlayClick();
            // Cancels the 20-second timer in OpenLevelCoroutine so it cannot load a scene a second
            // time.
            StopAllCoroutines();
            

            StartCoroutine(EndGame());
            if (AppController.Instance.LevelToLoad != SceneManager.GetActiveScene().buildIndex)
                SceneManager.LoadScene(AppController.Instance.LevelToLoad);
            else
                AppController.Instance.MoveToLevel(1, false);
        }
    }
    #endregion

    IEnumerator EndGame()
    {
        image.GetComponent<Animator>().SetTrigger("hideNewspaper");
        yield return new WaitForSeconds(1f);
        if (AppController.Instance.LevelToLoad != SceneManager.GetActiveScene().buildIndex)
            SceneManager.LoadScene(AppController.Instance.LevelToLoad);
        else
            AppController.Instance.MoveToLevel(1, false);
    }
    
    public void SetStoryText()
    {
        string localizedStr = string.Empty;

        textScript = storyText.GetComponent<Text>();
        // Story keys are offset by two from the build index, so LevelToLoad 5 gives the key
        // "Level3text".
        string stringToPass = "Level" + (AppController.Instance.LevelToLoad - 2) + "text";

        // The last build index has no following scene and gets the end message instead. With 10
        // scenes, index 8 shows its story text and index 9 shows the end message.
        if (AppController.Instance.LevelToLoad + 1 < SceneManager.sceneCountInBuildSettings)
        {
            localizedStr = LanguageController.Instance.GetString(stringToPass);
        }
        else
        {
            localizedStr = LanguageController.Instance.GetString("common_message_end");
        }

        textScript.text = localizedStr;
    }

    IEnumerator OpenLevelCoroutine()
    {
        yield return new WaitForSeconds(20f);

        if (AppController.Instance.LevelToLoad != SceneManager.GetActiveScene().buildIndex)
            SceneManager.LoadScene(AppController.Instance.LevelToLoad);
        else if (AppController.Instance.LevelToLoad == SceneManager.GetActiveScene().buildIndex)
            SceneManager.LoadScene("MainMenu");
        else
            AppController.Instance.MoveToLevel(1, false);
    }

    IEnumerator ReadyToSkip()
    {
        yield return new WaitForSeconds(2f);

        readyToSkip = true;
    }

    #region PlayClick
    public void PlayClick()
    {
        // The volume is read again before each play, so a changed sound setting applies at once.
        GetComponent<AudioSource>().volume = AppController.Instance.SoundVolume;
        GetComponent<AudioSource>().Play();
    }
    #endregion
}

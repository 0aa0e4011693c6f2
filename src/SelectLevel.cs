/*
 * Sets up one level button on the map. The level number comes from the GameObject's name. The
 * button is locked or unlocked against the player's progress, the last-played level is
 * highlighted, and the star rating is shown. Update polls AppController.OpenAllLevels so the
 * button unlocks at runtime. An open button plays its sound, shows a spinner and loads the level.
 * A locked one shows a dialog.
 */
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;

public class SelectLevel : MonoBehaviour
{
    private int currentLevelNumber;
    private int countStar;    

	public GameObject whiteBackground;
	public GameObject lockImage;
	public GameObject starsImage;
	public GameObject countText;
    public GameObject activityIndicator;

    public Sprite oneStar;
    public Sprite twoStar;
    public Sprite threeStar;

    private bool levelIsClosed = true;

    private void Start()
    {
		// Expects names like "Level7Button", which gives 7. Any other text left after removing
		// "Level" and "Button" makes int.Parse throw, and Start stops there.
		currentLevelNumber = int.Parse(gameObject.name.Replace("Level", string.Empty).Replace("Button", string.Empty));
        int nextLevelNumber = currentLevelNumber + 1;
        // Buttons 0 and 1 are always open because nextLevelNumber is 2 or less. For example, with
        // MaxPlayedLevel 5, buttons 0 to 4 are open and 5 onward are locked.
        if (currentLevelNumber < AppController.Instance.MaxPlayedLevel || nextLevelNumber <= 2)
        {
            levelIsClosed = false;            
        }
        else
        {
            levelIsClosed = true;
        }

        SetLevelClosed();

        // Button n is highlighted when LastPlayedGameLevel is n + 1, the same offset used for
        // stars and loading.
        if (currentLevelNumber == AppController.Instance.LastPlayedGameLevel - 1) 
        {
            if (null != whiteBackground)
            {
      		    whiteBackground.SetActive (true);
            }
        }
        else if (null != whiteBackground)
        {
       		whiteBackground.SetActive (false);
        }

        // Stars are read for level n + 1, matching the level that OpenSelectedLevel loads. A count
        // of 0 leaves starsImage in its Inspector state.
        if (AppController.GetStarsForLevel(currentLevelNumber + 1) > 0)
        {
            starsImage.SetActive (true);
            switch(AppController.GetStarsForLevel(currentLevelNumber + 1))
            { 
                case 1: starsImage.GetComponent<Image>().sprite = oneStar; break;
                case 2: starsImage.GetComponent<Image>().sprite = twoStar; break;
                case 3: starsImage.GetComponent<Image>().sprite = threeStar; break;
                // A star count above 3 shows no sprite.
                default: starsImage.GetComponent<Image>().sprite = null; break;
            }
        }
    } 
    
    void OnApplicationQuit()
    {
        StopAllCoroutines();
    }

    void Update()
    {
        // Checked every frame. It only ever unlocks, and once levelIsClosed is false the block
        // does nothing more.
        if (AppController.Instance.OpenAllLevels)
        {
            if (levelIsClosed)
            {
                levelIsClosed = false;
                SetLevelClosed();
            }
        }
    }

    public void OpenSelectedLevel()
    {
        if (levelIsClosed)
        {
            NortevikUtils.NortevikDebugOut("NORTEVIK SelectLevel : OnPushSelected - level is closed");
            // Both arguments are passed through unchanged to AppController.DisplayDialog,
            // "level_locked" first and "step_by_step_msg" second.
            AppController.Instance.DisplayDialog("level_locked", "step_by_step_msg");
            return; 
        }
        else
        {
		    NortevikUtils.NortevikDebugOut("NORTEVIK SelectLevel : OnPushSelected");
		    StopAllCoroutines();		
		    GetComponent<AudioSource>().volume = AppController.Instance.SoundVolume;
		    GetComponent<AudioSource>().Play();
            activityIndicator.SetActive(true);
            // Loads level n + 1 for button n, so "Level0Button" loads level 1.
            AppController.Instance.MoveToLevel(currentLevelNumber + 1, false);	
	    }
    } 

	public void SetLevelClosed()
	{	 
		if (null != lockImage)
        {
		    // The lock icon mirrors levelIsClosed. With no lockImage assigned, locking still
		    // blocks clicks but shows nothing.
		    lockImage.SetActive(levelIsClosed);
        }

	}
}

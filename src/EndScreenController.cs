/*
 * Works out the end-of-level score and star rating, and records level progress in AppController
 * and PlayerPrefs. Awake registers the static Instance, raises MaxPlayedLevel and counts
 * completions per scene build index. ScoreAndStarsCalculation then takes one of two paths, chosen
 * by the level's ItemScore. It rates elapsed time against BaseTime, or it rates a raw score
 * against BaseScore after saving played items and showing a progress message.
 */
using UnityEngine;
using UnityEngine.UI;
using lannebex.domain;

public class EndScreenController : MonoBehaviour
{
	/// <summary>
	/// Static reference to the most recently awakened instance; ScoreAndStarsCalculation writes its
	/// results through it.
	/// </summary>
	public static EndScreenController Instance;

	public GameObject placeStar;
	public Sprite oneStar;
	public Sprite twoStar;
	public Sprite theerStar;

	public Sprite endscreenImageSprite;

	public GameObject endscreenImage;

	public Text scores;
	public GameObject scoreMessage;
	public GameObject scoreMessageBack;
	public GameObject leaderboard;

	public int score;
    /// <summary>
    /// Cached in Awake; used for the per-level PlayerPrefs keys and the AppController star and item
    /// records.
    /// </summary>
    private int sceneBuildIndex;

	private void Awake()
	{
		Instance = this;
		sceneBuildIndex = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
		// Example: LastPlayedLevel 4 and MaxPlayedLevel 4 raise MaxPlayedLevel to 5; a replay of
		// an earlier level leaves it unchanged.
		if (AppController.Instance.LastPlayedLevel + 1 > AppController.Instance.MaxPlayedLevel) {
			AppController.Instance.MaxPlayedLevel = AppController.Instance.LastPlayedLevel + 1;
		}

		// "FindGame"+index counts completions of that scene. PassedLevelsCount grows only the
		// first time a scene is completed.
		if (!PlayerPrefs.HasKey ("FindGame" + sceneBuildIndex)) {
			PlayerPrefs.SetInt ("PassedLevelsCount", PlayerPrefs.GetInt ("PassedLevelsCount") + 1);
			PlayerPrefs.SetInt ("FindGame" + sceneBuildIndex, 1);
		} else {
			PlayerPrefs.SetInt ("FindGame" + sceneBuildIndex, PlayerPrefs.GetInt ("FindGame" + sceneBuildIndex) + 1);
		}
	}

	/// <summary>
	/// value is elapsed time on the ItemScore &lt;= 0 path and the earned score on the other path.
	/// </summary>
	public void ScoreAndStarsCalculation(float value)
	{
		string levelName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		NortevikUtils.NortevikDebugOut("Score for level " + levelName);
		// A BaseScore of -1 marks a level with no LevelParameters entry.
		if(AppController.getLevelParameters(levelName).BaseScore == -1)
		{
			NortevikUtils.NortevikDebugOut("we have no LevelParameters for LevelName = " + levelName);
			Instance.score = 10000;
		}

		float defaultScore = AppController.getLevelParameters(levelName).BaseScore;
        float minimumTime = AppController.getLevelParameters(levelName).BaseTime;
        float totalScore = 0;

        // Time-based path. Example with BaseScore 1000 and BaseTime 60: value 15 gives 1000*60/15
        // = 4000 and 3 stars (15 < 19.8), value 25 gives 2400 and 2 stars, and value 90 gives 1000
        // and 1 star.
        if (AppController.getLevelParameters(levelName).ItemScore <= 0)
        {
            // Clamping to 1 keeps minimumTime / timeResult finite when value is 0 or negative.
            float eps = 1f;
            float timeResult = Mathf.Max(eps, value);

            totalScore = (int)defaultScore;
            if (timeResult < minimumTime)
            {
                totalScore = (int)(totalScore * (minimumTime / timeResult));
            }

            Instance.score = (int)totalScore;
            Instance.scores.text = ((int)totalScore).ToString();
            if (timeResult < minimumTime*0.33)
            {
                AppController.SetStarsForLevel(sceneBuildIndex, 3);
                Instance.placeStar.GetComponent<Image>().sprite = Instance.theerStar;
            }
            else {
                if (timeResult < minimumTime * 0.5)
                {
                    AppController.SetStarsForLevel(sceneBuildIndex, 2);
                    Instance.placeStar.GetComponent<Image>().sprite = Instance.twoStar;
                }
                else {
                    AppController.SetStarsForLevel(sceneBuildIndex, 1);
                    Instance.placeStar.GetComponent<Image>().sprite = Instance.oneStar;
                }
            }
            Instance.CheckAchiv();
        }
        else
        {
            // Runs only when one of the three game-logic singletons exists, saving its played
            // items first so that the counts read below include this round.
            if (null != GameLogicFind.Instance || GameLogicFindPair.Instance != null || GameLogicDifference.Instance != null)
            {
                Text tmpText = scoreMessage.GetComponent<Text>();
                tmpText.text = LanguageController.Instance.GetString("replay_prompt_msg");

                if (null != GameLogicFind.Instance)
                {
                    GameLogicFind.Instance.SavePlayedItemsToPrefs();
                }
                else if (null != GameLogicFindPair.Instance)
                {
                    GameLogicFindPair.Instance.SavePlayedItemsToPrefs();
                }
                else if (null != GameLogicDifference.Instance)
                {
                    GameLogicDifference.Instance.SavePlayedItemsToPrefs();
                }
                int allNeedsCount = AppController.GetMaxPlayedItemsCountForLevel(sceneBuildIndex);
                int currentItemsCount = AppController.GetPlayedItemsCountForLevel(sceneBuildIndex);
                // A max of -1 means no limit is known. The message shows only while some items are
                // still unplayed; otherwise the end-screen sprite is shown if one is assigned.
                if (allNeedsCount != -1 && currentItemsCount != allNeedsCount)
                {
                    scoreMessage.SetActive(true);

                    string resultText = tmpText.text;
                    // Fills the first "%d" with the played count and the second with the
                    // remainder. Example: "%d found, %d left" with 7 of 10 gives "7 found, 3
                    // left".
                    System.Text.RegularExpressions.Regex regExp = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape("%d"));
                    string tmpResult = regExp.Replace(resultText, currentItemsCount.ToString(), 1);
                    int remainingItems = allNeedsCount - currentItemsCount;
                    tmpResult = regExp.Replace(tmpResult, remainingItems.ToString(), 1);
                    tmpText.text = tmpResult;
                }
                else
                {
                    scoreMessage.SetActive(false);
                    if (endscreenImageSprite != null)
                    {
                        endscreenImage.SetActive(true);
                        endscreenImage.GetComponent<Image>().sprite = endscreenImageSprite;
                    }
                }
            }
            
            // The score is truncated to an integer before it is rated.
            totalScore = value;
            totalScore = (int)totalScore;

            Instance.score = (int)totalScore;
            Instance.scores.text = totalScore.ToString();

            // Example with BaseScore 1000: above 2750 gives 3 stars, above 1400 gives 2 stars, and
            // anything else gives 1 star.
            if (totalScore > defaultScore * 2.75)
            {
                AppController.SetStarsForLevel(sceneBuildIndex, 3);
                Instance.placeStar.GetComponent<Image>().sprite = Instance.theerStar;
            }
            else if (totalScore > defaultScore * 1.4)
            {
                AppController.SetStarsForLevel(sceneBuildIndex, 2);
                Instance.placeStar.GetComponent<Image>().sprite = Instance.twoStar;
            }
            else
            {
                AppController.SetStarsForLevel(sceneBuildIndex, 1);
                Instance.placeStar.GetComponent<Image>().sprite = Instance.oneStar;
            }
        }

        CheckAchiv();
    }

	public void CheckAchiv()
	{
    }
}

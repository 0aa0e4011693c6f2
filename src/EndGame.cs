/*
 * Ends a level once the active game logic reports no items left. After a 3-second delay it blocks
 * clicks, logs a level-end analytics event with the score, and counts achievements for levels
 * finished without black screens or hints. It then either shows the stand panel or opens the score
 * dialog directly. From the stand, a Fire1 press opens the score dialog, but only after a 2-second
 * wait. The stop flag makes the delayed call fire once per level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fabric.Answers;
using lannebex.domain;

public class EndGame : MonoBehaviour {

	public GameObject dialog;
	public GameObject stand;

	bool stop = false;
	bool atStand;
	public bool sloted = true;

	void Start ()
	{
		// A RepositoryPanel with a non-empty slots list clears sloted, which the GameLogicFind
		// branch of Update requires before ending the level.
		if (GameObject.Find("RepositoryPanel") != null && GameObject.Find("RepositoryPanel").GetComponent<RepositoryCatcher>().slots.Count > 0)
		{
			sloted = false;
		}
	}
	
	void Update () 
	{

		// atStand is set only by EnableSkipStand, so presses during the stand panel's first two
		// seconds are ignored.
		if (Input.GetButtonDown("Fire1") && atStand)
		{
			Debug.Log("Start OpenScorescreen()");
			atStand = false;
			stand.SetActive(false);
			OpenScorescreen();
		}

		// GameLogicFind takes precedence, and GameLogicFindPair is checked only when no
		// GameLogicFind instance exists.
		if (GameLogicFind.Instance != null)
		{
			if (GameLogicFind.Instance.isNullItems && !stop && sloted)
			{
				stop = true;
				Invoke("DialogTrue", 3f);
				
			}
		}
		else if (GameLogicFindPair.Instance != null)
		{
			if (GameLogicFindPair.Instance.isNullItems && !stop)
			{
				stop = true;
				Invoke("DialogTrue", 3f);
			}
		}
	}

	public void DialogTrue()
	{
		AppController.IgnoreClicking(true);

		NortevikUtils.NortevikDebugOut("TIMETRAP - EndGame - DialogTrue");
 
		Answers.LogLevelEnd(SceneManager.GetActiveScene().name, AppController.Instance.ScoreValue, true, new Dictionary<string, object> {
			{ "LocationIndex", SceneManager.GetActiveScene().buildIndex }
		});

		if (null != GameLogicFind.Instance)
		{
			if (GameLogicFind.Instance.countBlackScreen == 0)
			{
				AppController.Instance.AchivLevelsWithoutBlackScreen++;
			}
		}
		else if (null != GameLogicFindPair.Instance)
		{
			if (GameLogicFindPair.Instance.countBlackScreen == 0)
			{
				AppController.Instance.AchivLevelsWithoutBlackScreen++;
			}
		}
		if (null != GameButtonsPanel.Instance)
		{
			if (GameButtonsPanel.Instance.countHint == 0)
			{
				AppController.Instance.AchivLevelsWithoutHint++;
			}
		}

		if (AppController.Instance.FoundStandItem > 0)
		{
			StartCoroutine(EnableSkipStand());

			stand.SetActive(true);
			stand.GetComponent<PanelFadeAnimationScript>().openPanel = true;
			
		}
		else
		{
			OpenScorescreen();
		}
	}

	System.Collections.IEnumerator EnableSkipStand()
	{
		Debug.Log("Start EnableSkipStand()");
		yield return new WaitForSeconds(2f);
		atStand = true;
		Debug.Log("End EnableSkipStand()");
	}

	void OpenScorescreen()
	{

		dialog.SetActive(true);
		if (null != EndScreenController.Instance)
		{
			EndScreenController.Instance.ScoreAndStarsCalculation(AppController.Instance.ScoreValue);
		}
		AppController.Instance.PlayedLevelsRateCount++;
		AppController.Instance.CheckRateDialog();

	}
}

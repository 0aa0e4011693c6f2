/*
 * Runs a spot-the-difference level whose elements exist as right and left copies paired by
 * GameObject name. Awake wires each item's Button to FoundDifference and gives each item's parent
 * background a Button and BackCatcher for near misses. Start picks the level's set from a
 * completion count stored in PlayerPrefs under the scene name. Each find scores with the
 * multiplier held in AppController, restarts DifferenceTimer's countdown and counts down, and
 * reaching zero raises the stored count and opens the end screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using lannebex.domain;

public class GameLogicDifference : MonoBehaviour {

	public static GameLogicDifference Instance;

	/// <summary>
	/// Candidate pairs for random selection; RandomElements removes chosen entries from both lists
	/// at the same index, so the two lists have to stay index-aligned.
	/// </summary>
	public List<GameObject> levelRight;		// to pick and set
	public List<GameObject> levelLeft;

	public List<GameObject> firstElements;			// random targets here
	public List<GameObject> secondElements;			//
	public List<GameObject> thirdElements;			//

	/// <summary>
	/// Remaining unfound pairs; DifferenceHint reads both lists with one index.
	/// </summary>
	public List<GameObject> selectedElementsRight;		// result - per category db / random
	public List<GameObject> selectedElementsLeft;		//

	/// <summary>
	/// Image names of the right-side set, captured once in Start and saved by
	/// SavePlayedItemsToPrefs.
	/// </summary>
	private List<string> playedItemsNames;			// result - persistent names of items
		
	public Text countDifferences;
	public GameObject oval;
	public GameObject hint;
	public GameObject cycle;
	public GameObject score;
	public GameObject multi;
	public GameObject timerText;
	public GameObject endScreen;

	/// <summary>
	/// Start overwrites this with the level's ItemsToFind, and RandomElements picks that many
	/// pairs.
	/// </summary>
	public int countDiff = 10;
	public bool moving = false;

	private GameObject rightOval;
	private GameObject leftOval;
	private GameObject lightItem;

	void Awake () {
		Instance = this;

		// FindGameObjectsWithTag returns only active objects, so only items active during Awake
		// get wired.
		initCatcher ();
	}

	void Start () {
		countDiff = AppController.getLevelParameters (SceneManager.GetActiveScene ().name).ItemsToFind;
				
		// display diffs
		countDifferences.GetComponent<TextPanelWorker>().DisplayText(true, countDiff + " " + LanguageController.Instance.GetString ("differences"));		

		// Stored completion count: 0, 1 and 2 choose the fixed sets, and any higher value chooses
		// a random set from levelRight.
		int levelState = PlayerPrefs.GetInt (SceneManager.GetActiveScene ().name, 0);

		// Select desired elements
		switch (levelState) {
		case 0:
			SelectElements (firstElements);
			break;
		case 1:
			SelectElements (secondElements);
			break;
		case 2:
			SelectElements (thirdElements);
			break;
		default:
			RandomElements (levelRight);
			break;
		}

		// Also covers a fixed set in which no element found a same-named left partner.
		if (selectedElementsRight.Count == 0 || selectedElementsLeft.Count == 0) {	// Fallback
			RandomElements (levelRight);
		}

		playedItemsNames = ItemsHelper.GetElementsImageNames (selectedElementsRight);
	}

	private void initCatcher () {
		GameObject[] items = GameObject.FindGameObjectsWithTag ("Items");
		foreach (GameObject item in items) {
			if (item != null) {
				GameObject _background = item.transform.parent.gameObject;
				if (_background != null) {
					// A background gets its Button and BackCatcher only once, however many items
					// share it.
					if (_background.GetComponent<Button> () == null) {
						Button hoverBtn = _background.AddComponent<Button> ();
						BackCatcher catcher = _background.AddComponent<BackCatcher> ();
						hoverBtn.transition = Selectable.Transition.None;
						hoverBtn.onClick.AddListener (() => {
							catcher.OnBackgroundTap ();
						});
					}
				}
				// A tap on a selected element finds that difference.
				item.GetComponent<Button> ().onClick.AddListener (() => {
					FoundDifference (item);
				});
			}
		}
	}

	/// <summary>
	/// Marks the tapped element and its same-named partner on the other side as found, scores it
	/// with the multiplier, restarts the multiplier timer and counts the difference down.
	/// </summary>
	public void FoundDifference (GameObject element) {
		// Matching by name lets a tap on either copy find the pair; the tap is ignored when either
		// copy is absent from its list.
		GameObject right = selectedElementsRight.Find (el => el.name == element.name);
		GameObject left = selectedElementsLeft.Find (el => el.name == element.name);
		if (right == null || left == null) {
			return;
		}

		foreach (GameObject found in new GameObject[] { right, left }) {
			GameObject mark = GameObject.Instantiate (cycle);
			mark.transform.SetParent (found.transform.parent);
			mark.transform.localPosition = found.transform.localPosition;
			mark.transform.localScale = new Vector3 (1, 1, 1);
			found.GetComponent<Button> ().interactable = false;
		}
		// Taken out at the end of the frame, so that this tap still reads as a tap on a difference.
		StartCoroutine (RemoveFound (right, left));

		// Points use the multiplier before it is raised: ItemScore 100 at x1 scores 100 and shows
		// x2, and the next find scores 200.
		int points = AppController.getLevelParameters (SceneManager.GetActiveScene ().name).ItemScore * AppController.Instance.ScoreMultiplierValue;
		AppController.Instance.ScoreMultiplierValue++;
		AppController.Instance.ScoreValue += points;

		DifferenceTimer timer = DifferenceTimer.Instance;
		timer.score.text = "Score: " + AppController.Instance.ScoreValue.ToString ();
		timer.multi.text = "x" + AppController.Instance.ScoreMultiplierValue;
		// countClick starts at 0.8, so the first find gives 5 / 1.0 = 5 seconds and the second 5 /
		// 1.2 ≈ 4.2 seconds. DifferenceTimer resets it to 0.8 on timeout or penalty.
		timer.countClick += 0.2f;
		timer.timeScore = 5f / timer.countClick;
		timer.timeScoreFull = timer.timeScore;
		timer.startTimer = true;
		// Clears misses gathered in the current click window.
		timer.countPress = 0;

		AppController.Instance.AudioManager.PlayFound ();
		CheckCountDifference ();
	}

	private IEnumerator RemoveFound (GameObject right, GameObject left) {
		yield return new WaitForEndOfFrame ();
		selectedElementsRight.Remove (right);
		selectedElementsLeft.Remove (left);
	}

	private void SelectElements(List<GameObject> elements) {
		// Each right element is paired with the first left element of the same name; a right
		// element without a match is still added on the right.
		foreach (GameObject element in elements) {
			element.SetActive (true);
			element.GetComponent <Button> ().interactable = true;
			selectedElementsRight.Add (element);

			foreach (GameObject el in levelLeft) {
				if (element.name == el.name) {
					el.GetComponent <Button> ().interactable = true;
					selectedElementsLeft.Add (el);
					break;
				}
			}
		}
	}

	/// <summary>
	/// The parameter shadows the levelRight field and is called with that same list, so removals
	/// shrink the field while levelLeft shrinks in step.
	/// </summary>
	private void RandomElements(List<GameObject> levelRight) {
		int n;
		for (int i = 0; i < countDiff; i++) {
			do {
				// The upper bound is exclusive for ints, so every remaining entry can be chosen.
				n = Random.Range (0, levelRight.Count);
			} 
			while (levelRight [n] == null);
			levelRight [n].SetActive (true);
			levelLeft [n].gameObject.GetComponent<Button> ().interactable = true;
			levelRight [n].gameObject.GetComponent <Button> ().interactable = true;
			selectedElementsLeft.Add (levelLeft [n].gameObject);
			selectedElementsRight.Add (levelRight [n].gameObject);
			levelRight.RemoveAt (n);
			levelLeft.RemoveAt (n);
		}
	}

	public void CheckCountDifference () {
		countDiff -= 1;
		// Above 5 the number is joined to a localized word, while 5 down to 0 use whole localized
		// keys. A negative count matches no case and leaves the text unchanged.
		if (countDiff > 5) {
			countDifferences.text = countDiff + " " + LanguageController.Instance.GetString ("differences");
		} else {
			switch (countDiff) {
			case 5:
				countDifferences.text = LanguageController.Instance.GetString ("5 differences");
				break;
			case 4:
				countDifferences.text = LanguageController.Instance.GetString ("4 differences");
				break;
			case 3:
				countDifferences.text = LanguageController.Instance.GetString ("3 differences");
				break;
			case 2:
				countDifferences.text = LanguageController.Instance.GetString ("2 differences");
				break;
			case 1:
				countDifferences.text = LanguageController.Instance.GetString ("1 differences");
				break;
			case 0:
				countDifferences.text = LanguageController.Instance.GetString ("Well done!");
				
				int levelState = PlayerPrefs.GetInt (SceneManager.GetActiveScene ().name, 0);

				// Completion moves state from 0 to 1, and from any other value one step on.
				if (levelState == 0) {
					PlayerPrefs.SetInt (SceneManager.GetActiveScene ().name, 1);
				} else {
					PlayerPrefs.SetInt (SceneManager.GetActiveScene ().name, levelState + 1);
				}

				endScreen.SetActive (true);
				EndScreenController.Instance.score = AppController.Instance.ScoreValue;

				// Achievement counters rise only for a level finished without a penalty overlay,
				// or without hints.
				if (DifferenceTimer.Instance != null && DifferenceTimer.Instance.countBlack == 0) {
					AppController.Instance.AchivLevelsWithoutBlackScreen += 1;

				}
				if (GameButtonsPanel.Instance != null && GameButtonsPanel.Instance.countHint == 0) {
					AppController.Instance.AchivLevelsWithoutHint += 1;
				}

				if (EndScreenController.Instance != null) {
					EndScreenController.Instance.ScoreAndStarsCalculation (AppController.Instance.ScoreValue);
				}
				break;
			}
		}
	}

	public void DifferenceHint () {
		// CancelInvoke stops the earlier timed removal from destroying the new ovals early.
		if (rightOval != null) {
			CancelInvoke ("DestroyOvals");
			DestroyOvals ();
		}
		// The bound is exclusive, so any selected element can be hinted.
		int n = Random.Range (0, Instance.selectedElementsRight.Count);

		GameObject elRight = Instance.selectedElementsRight [n].gameObject;

		rightOval = GameObject.Instantiate (Instance.oval);
		rightOval.transform.SetParent (Instance.selectedElementsRight [n].gameObject.transform.parent);
		rightOval.transform.localPosition = Instance.selectedElementsRight [n].gameObject.transform.localPosition;
		rightOval.transform.localScale = new Vector3 (1, 1, 1);

		leftOval = GameObject.Instantiate (Instance.oval);
		leftOval.transform.SetParent (Instance.selectedElementsLeft [n].gameObject.transform.parent);
		leftOval.transform.localPosition = Instance.selectedElementsLeft [n].gameObject.transform.localPosition;
		leftOval.transform.localScale = new Vector3 (1, 1, 1);

		GameButtonsPanel.Instance.ScrollMoveToObj (elRight);

		// Hint ovals are removed after 3 seconds; a second hint within that time removes the
		// earlier ovals first.
		Invoke ("DestroyOvals", 3f);
	}

	private void DestroyOvals () {
		Destroy (rightOval);
		Destroy (leftOval);
	}

	public void SavePlayedItemsToPrefs() {
		// Saved under the build index, whereas the completion count is keyed by scene name.
		AppController.SetPlayedItemsForLevel (SceneManager.GetActiveScene ().buildIndex, playedItemsNames);
	}
}

/*
 * Runs two per-frame timers: a countdown that keeps the score multiplier alive, restarted by
 * GameLogicDifference on each find, and a click window that penalises rapid misses. Update
 * advances the countdown first, then counts misses in an open window, and last opens a new window
 * on a release when none is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using lannebex.domain;

public class DifferenceTimer : MonoBehaviour{

	public static DifferenceTimer Instance;

	private Time timerScore;
	private Time timerClick;

	public Text score;
	public Text multi;
	public Image timerProgresbar;
	public GameObject black;

	public float timeScoreFull;
	public float timeScore = 5;
	public float timeClick = 2;
	public float countClick = 0.8f;
	public bool startTimer = false;
	public bool startClick = false;

	public int countBlack = 0;
	public int countPress = 0;

	public bool ignoreClickCounting = false;

	void Awake () {
		Instance = this;
		countClick = 0.8f;
	}

	void Update () {

		if (startTimer == true) {
			// The fill shows remaining time as a fraction of the length set on the last find.
			timerProgresbar.fillAmount = timeScore / timeScoreFull;

			timeScore -= Time.deltaTime;
			if (timeScore <= 0) {
				timerProgresbar.fillAmount = 0;
				multi.text = string.Empty;
				countClick = 0.8f;
				startTimer = false;
				AppController.Instance.ScoreMultiplierValue = 1;

			}

		}

		if (startClick == true) {

			timeClick -= Time.deltaTime;

			if (Input.GetButtonUp("Fire1")) { 		// emu ok - mouse up

				// The release that opens a window is not counted, because the window only opens at
				// the end of Update.
				if (GUIHelper.IsPlayArea(Input.mousePosition) && !GUIHelper.IsActiveItem(Input.mousePosition) && !ignoreClickCounting) {
					countPress += 1;
					Debug.Log(countPress + " wrong clicks");
				}

				// A fourth miss within the first 2 seconds costs 2000 points; -100 blocks another
				// penalty in the same window.
				if (timeClick >= 0) {
					if (countPress > 3) {
					
						// check if score dialog is opened - cancel this
						EndScreenResiser res = FindObjectOfType<EndScreenResiser>();
						if (res != null && res.gameObject.activeSelf) {
							NortevikUtils.NortevikDebugOut("Skip bonus - score dialog is opened");
							countPress = 0;		// !!break serial
						} else {

							AppController.Instance.AudioManager.PlayPenalty();

							AppController.Instance.ScoreValue -= 2000;
							score.text = "Score: " + AppController.Instance.ScoreValue.ToString ();
							multi.text = string.Empty;
							black.SetActive (true);
							countClick = 0.8f;
							countPress = -100;
							countBlack += 1;

							AppController.Instance.ScoreMultiplierValue = 1;
						}

					}
				} 
			}
			// The window closes 3 seconds after opening, as timeClick runs from 2 to -1.
			if (timeClick <= -1) {
				countPress = 0;
				timeClick = 2;
				startClick = false;
				black.SetActive (false);
			}
		}

		if (Input.GetButtonUp("Fire1")) {			// emu ok - mouse up

			if (startClick == false) {
				timeClick = 2;
				startClick = true;
			}

		}

	}
}

/*
 * On Awake, sets the score message's Text to the localized string for "replay_prompt_msg" and then
 * hides it, so the message starts inactive with its text already in place.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndScreenResiser : MonoBehaviour 
{

	public GameObject Panel;
	public GameObject InterfaceGO;

	public GameObject Stars;
	public GameObject Score;
	public GameObject ScoreMessage;

	public GameObject ButtonReplay;
	public GameObject ButtonNext;
	public GameObject ButtonMenu;

	void Awake () 
	{
		ResizeDialog ();
	}

	void ResizeDialog()
	{
		ScoreMessage.GetComponent<Text> ().text = LanguageController.Instance.GetString("replay_prompt_msg");
		ScoreMessage.SetActive (false);
	}
}

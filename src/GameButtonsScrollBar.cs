/*
 * Drives the in-game menu buttons: the shop button, the map button and the skip button. The shop
 * button logs an "Open shop" event to Unity Analytics and to Fabric Answers, then opens the shop
 * panel with a fade and calls GameButtonsPanel.Menu. The skip button branches on the player's
 * FeatureSkip flag. When it is set, rect1 and, if assigned, rect2 are shaken with DOTween, and the
 * next build index loads when a shake completes. Otherwise the suggestion dialog on DialogGO opens
 * with a fade.
 */
using System.Collections.Generic;
using DG.Tweening;
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;



public class GameButtonsScrollBar : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so other scripts can use it from their own Start onward.
	/// </summary>
	public static GameButtonsScrollBar Instance;
	public GameObject DialogGO;

	private RectTransform scrollBar;

	private Vector3 startPos;
	/// <summary>
	/// Copies the starting x position and uses y 75. It is filled only when scrollBar is non-null
	/// in Start.
	/// </summary>
	private Vector3 needPos;
	public RectTransform rect1;
	public RectTransform rect2;

	private bool pressMission;
	private bool moveScrollBar;
	/// <summary>
	/// Set by the first completed shake and never cleared here, so a second shake callback cannot
	/// start a second level load.
	/// </summary>
	private bool isMovingToNextLevel; 

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		if (scrollBar != null)
		{
			startPos = scrollBar.anchoredPosition;
			needPos = new Vector3(scrollBar.anchoredPosition.x, 75, 0);
		}
	}

	public void ShopInGame()
	{
        AppController.Instance.AudioManager.PlayMenuButton();
        Dictionary<string, object> parameters1 = new Dictionary<string, object>();
        parameters1.Add("location", UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        UnityEngine.Analytics.Analytics.CustomEvent("Open shop", parameters1);
		Dictionary<string, object> parameters2 = new Dictionary<string, object>();
		parameters2.Add("LocationName",  UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		parameters2.Add("LocationIndex",  UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
		Fabric.Answers.Answers.LogCustom("Open shop", parameters2);

		GameButtonsPanel.Instance.ShopGO.GetComponent<ShopPanelManager>().OpenShopDialog();

		GameButtonsPanel.Instance.ShopGO.GetComponent<PanelFadeAnimationScript>().resetPanel = true;
		GameButtonsPanel.Instance.ShopGO.GetComponent<PanelFadeAnimationScript>().openPanel = true;
		GameButtonsPanel.Instance.Menu();
	}

	public void MapInGame()
	{
		AppController.Instance.AudioManager.PlayMenuButton();
		// Always loads build index 1, whichever scene is active.
		AppController.Instance.MoveToLevel(1, false);
	}

	public void JumpTimeInGame()
	{
		AppController.Instance.AudioManager.PlayMenuButton();
		if (AppController.Instance.nortevikPlayer.FeatureSkip)
		{	      
			// With both rects assigned, two tweens each call MoveToNextLvl when they finish. The
			// isMovingToNextLevel flag reduces that to one load.
			ShakeDisplay(rect1);

			if (rect2 != null)
				ShakeDisplay(rect2);			            
		}
		else if (null != DialogGO)
		{
			GameButtonsPanel.Instance.closeMenuIfNeeded();
			GameButtonsPanel.Instance.removeWordsHighlightingIfNeeded();
			DialogGO.GetComponent<SuggestDialogManager>().OpenDialog(SuggestDialogManager.DialogType.Skip);
			DialogGO.GetComponent<PanelFadeAnimationScript>().resetPanel = true;
			DialogGO.GetComponent<PanelFadeAnimationScript>().openPanel = true;
		}
	}

	private void ShakeDisplay(Transform _trans)
	{
		// The shake lasts 3 seconds with strength 5, vibrato 30 and randomness 90, with no
		// snapping and fading out. The level change waits for the full 3 seconds.
		_trans.DOShakePosition(3f, 5f, 30, 90f, false, true).OnComplete(MoveToNextLvl);
	}

	private void MoveToNextLvl()
	{
		if (!isMovingToNextLevel)
		{
			isMovingToNextLevel = true;
			// Loads the next build index after the active one, so index 4 leads to 5. Nothing here
			// checks it against the number of scenes.
			AppController.Instance.MoveToLevel(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + 1, false);
		}
	}
}

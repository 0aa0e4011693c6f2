/*
 * On Awake, keeps the puzzle's aspect ratio while stretching it to full height. The new width is
 * the original width times the reference height above the parent's anchorMin.y, divided by the
 * original height, and the anchors are centred horizontally.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleResiser : MonoBehaviour {

	private float width;
	private float height;
	private float deviceWidth;
	private float deviceHeight;
	private RectTransform rect;

	void Awake () {
		rect = gameObject.GetComponent<RectTransform> ();
		width = rect.sizeDelta.x;
		height = rect.sizeDelta.y;
		ResetSize ();
	}

	private void ResetSize ()
	{
		float puzzleHeight = GameObject.Find("LevelCanvas").GetComponent<CanvasScaler>().referenceResolution.y * (1 - rect.parent.GetComponent<RectTransform>().anchorMin.y);
		float x = width * puzzleHeight / height;
		rect.sizeDelta = new Vector2(x, 0);
		rect.anchorMin = new Vector2 (0.5f, 0);
		rect.anchorMax = new Vector2 (0.5f, 1);
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays buttons out in a row, tilts and shrinks them by distance from the centre and snaps the
/// panel to the nearest.
/// </summary>
public class CoverFlowScroll : MonoBehaviour
{
	//ScrollPanel
	public RectTransform scrollPanel;
	//Array of Buttons
	public GameObject[] buttonsArray;
	//Center of the scroll area
	public RectTransform center;
	//Distance between buttons
	public int distanceBetweenButtons;
	public int spacingBetweenButtons;
	//The button that appears in the middle when game starts
	public int startButtonIndex;
	//Distance of each button from the center
	private float[] distance;
	//While dragging = true
	private bool dragging = false;
	//Button closest to center
	public int minDistanceButtonIndex;
	//Max angle that a button will be transformed to
	public float maxAngle = 89.0f;
	//Max angle change speed
	public float angleChangeSpeed = 10;
	//Min scale that a button will be transformed to
	public float minScale = 0.4f;
	//Min scale change speed
	public float scaleChangeSpeed = 10;
	//Default lerp speed
	public float lerpSpeed = 100;
	//targeting nearest button
	private bool targetNearestButton = true;

	void Start()
	{
		//Initializes distance array
		distance = new float[buttonsArray.Length];

		for (int i = 0; i < buttonsArray.Length; i++)
		{
			//Distance between the buttons is equal to the width of any button
			distanceBetweenButtons = (int)buttonsArray [i].GetComponent<RectTransform>().sizeDelta.x;
			//position the buttons next to eachother
			buttonsArray[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(distanceBetweenButtons + spacingBetweenButtons, 0) * i;
		}
		//initial scroll panel position
		scrollPanel.anchoredPosition = new Vector2(startButtonIndex * -(distanceBetweenButtons + spacingBetweenButtons), 0);
	}

	void Update()
	{
		float minDistance = float.MaxValue;
		for (int i = 0; i < buttonsArray.Length; i++)
		{
			//Measure distance
			distance[i] = center.transform.position.x - buttonsArray[i].transform.position.x;

			//Get the shortest distance
			if (Mathf.Abs(distance[i]) < minDistance)
			{
				minDistance = Mathf.Abs(distance[i]);
			}

			//Define angle for current button
			buttonsArray[i].GetComponent<RectTransform>().localEulerAngles = new Vector3(0, -1 * Mathf.Sign(distance[i]) * Mathf.Sign(maxAngle) * Mathf.Min(Mathf.Abs(maxAngle), Mathf.Abs(distance[i]) * 0.15f * angleChangeSpeed), 0);
			//Define scale for current button
			float scale = Mathf.Max(minScale, 1 - Mathf.Abs(distance[i]) * 0.001f * scaleChangeSpeed);
			buttonsArray[i].GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
		}

		if (targetNearestButton)
		{
			for (int i = 0; i < buttonsArray.Length; i++)
			{
				//Find the button closest to center and make it the last sibling so it gets rendered on top 
				if (minDistance == Mathf.Abs(distance[i]))
				{
					// Drawn last, so the centre button is rendered on top.
					buttonsArray[i].transform.SetAsLastSibling();
					minDistanceButtonIndex = i;
				}
			}
		}

		//if dragging == false, lerp to button index
		if (dragging == false)
		{
			// The target is the button's negated local x, which lands it on the centre while the
			// panel sits at the parent origin.
			LerpToButton(-(int)buttonsArray[minDistanceButtonIndex].GetComponent<RectTransform>().anchoredPosition.x);
		}
	}

	//Logic that lerps scollPanel position to selected button index 
	void LerpToButton(int position)
	{
		float newX = Mathf.Lerp(scrollPanel.anchoredPosition.x, position, Time.deltaTime * lerpSpeed);
		// Within 5 units it snaps exactly, so the lerp has a finish.
		if (Mathf.Abs(position - newX) < 5)
		{
			newX = position;
		}
		Vector2 newPosition = new Vector2(newX, scrollPanel.anchoredPosition.y);

		scrollPanel.anchoredPosition = newPosition;
	}

	public void StartDrag()
	{
		// The slower lerp speed stays after the drag ends.
		lerpSpeed = 5f;
		dragging = true;
		targetNearestButton = true;
	}

	public void EndDrug()
	{
		dragging = false;
	}

	public void GoToButton(int buttonIndex)
	{
		// Stops the nearest-button search so Update snaps to buttonIndex; the next StartDrag turns
		// the search back on.
		targetNearestButton = false;
		minDistanceButtonIndex = buttonIndex;
		// Raising buttons 0..buttonIndex in order leaves buttonIndex on top.
		for (int i=0;i<buttonIndex+1;i++)
		{
			buttonsArray[i].transform.SetAsLastSibling();
		}
	}
}

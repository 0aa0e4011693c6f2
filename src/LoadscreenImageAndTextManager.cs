/*
 * Plays a list of keypoints on one UI image, text, or image with text, running one keypoint
 * coroutine at a time. A keypoint either fades alpha, scales and moves the RectTransform over a
 * number of frames, waits, or holds until a tap. Initialize must run first to cache the
 * components. StartAnimationCoroutine then runs the keypoint at currentKeypointIndex, and each
 * finished keypoint calls it again for the next one. NextKeypoint queues skip requests that the
 * running keypoint consumes, and when the list runs out the parent LoadSceneAnimationController is
 * asked to check whether all animations have ended.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadscreenImageAndTextManager : MonoBehaviour
{
	[HideInInspector] public List<Keypoint> keypointsList = new List<Keypoint>();

	private Image thisImage;

	private Text thisText;

	private RectTransform thisRect;

	public GameObject textGO;

	public bool isImage;

	public bool isText;

	public bool isImageWithText;

	private int currentKeypointIndex;

	/// <summary>
	/// Counts skip requests from NextKeypoint that no keypoint has consumed yet.
	/// </summary>
	private int tryToIncreaseIndex;

	[HideInInspector] public bool isEnded;

	[HideInInspector] public bool skipTillNextTimeWait;

	private bool ignoreFirstTap;

	/// <summary>
	/// Text color read in Initialize; fades replace only its alpha, so the RGB values are kept.
	/// </summary>
	private Color thisTextcolor;

	public Vector3 startPosition;

	/// <summary>
	/// Holds the negated target of the last move; keypoints with a delta-distance flag of 1 measure
	/// from it.
	/// </summary>
	public Vector3 fromPosition;

	public void Initialize()
	{
		if (isImage)
			thisImage = GetComponent<Image>();
		if (isText)
		{
			thisText = GetComponent<Text>();
			thisTextcolor = thisText.color;
		}
		if (isImageWithText)
		{
			thisImage = GetComponent<Image>();
			thisText = textGO.GetComponent<Text>();
			thisTextcolor = thisText.color;
		}
		thisRect = GetComponent<RectTransform>();
	}

	public void StartAnimationCoroutine()
	{
		// Stopping first ensures only one keypoint coroutine runs at a time.
		StopAllCoroutines();
		if (currentKeypointIndex < keypointsList.Count)
		{
			StartCoroutine(MoveToNextKeypoint(keypointsList[currentKeypointIndex]));
		}
		else
		{
			isEnded = true;
			gameObject.GetComponent<RectTransform>().parent.GetComponent<LoadSceneAnimationController>().CheckForEndOfAllAnimations();
		}
	}

	public void NextKeypoint()
	{
		tryToIncreaseIndex++;
		skipTillNextTimeWait = true;
	}

	private IEnumerator MoveToNextKeypoint(Keypoint currentKeypoint)
	{
		// A zero deltaTime makes a hold keypoint. It waits frame by frame until NextKeypoint
		// queues a request, and the restart then replaces this loop with the next keypoint.
		if (currentKeypoint.deltaTime == 0f)
		{
			while (true)
			{
				if (tryToIncreaseIndex > 0)
				{
					currentKeypointIndex++;
					skipTillNextTimeWait = false;
					tryToIncreaseIndex--;
					StartAnimationCoroutine();
				}
				yield return null;
			}
		}
		// One step per frame: a deltaTime of 0.5 gives 15 steps, and 0.51 gives ceil(15.3) = 16.
		int countSteps = Mathf.CeilToInt(currentKeypoint.deltaTime * 30f);
		float currentAlpha = 0f;
		float currentScale = 0f;
		float alphaStep = 0f;
		float scaleStep = 0f;
		if (isImage || isImageWithText)
		{
			currentAlpha = thisImage.color.a;
		}
		if (isText)
		{
			currentAlpha = thisText.color.a;
		}
		currentScale = thisRect.localScale.x;

		if (currentKeypoint.alpha != -1f)
		{
			// Example: alpha 0 to 1 over 15 steps adds about 0.067 per frame. A value of -1 in a
			// keypoint field means that value is left as it is.
			alphaStep = (currentKeypoint.alpha - currentAlpha) / countSteps;
		}
		else
		{
			alphaStep = 0f;
		}
		if (currentKeypoint.scale != -1f)
		{
			scaleStep = (currentKeypoint.scale - currentScale) / countSteps;
		}
		else
		{
			scaleStep = 0f;
		}
		Vector3 toPosition = default(Vector3);
		Vector2 difference = default(Vector2);
		bool doMove = false;
		// Example: with startPosition and fromPosition at (0,0), an absolute pos (100,-1) becomes
		// (100,0,0). That gives a toPosition of (-100,0) and a difference of (-6.67,0) over 15
		// steps, and subtracting it each frame moves the rect +100 in x.
		if (currentKeypoint.pos != new Vector3(-1f, -1f, -1f))
		{

            // A -1 component of the target falls back to the matching component of startPosition.
            currentKeypoint.pos = new Vector3(currentKeypoint.pos.x == -1 ? startPosition.x : currentKeypoint.pos.x,
                                              currentKeypoint.pos.y == -1 ? startPosition.y : currentKeypoint.pos.y,
                                              0);

            Debug.Log("currentKeypoint.pos : " + currentKeypoint.pos);


			doMove = true;
			toPosition = new Vector3((currentKeypoint.isDeltaDistanceX == 1 ? fromPosition.x : startPosition.x) - currentKeypoint.pos.x, (currentKeypoint.isDeltaDistanceY == 1 ? fromPosition.y : startPosition.y) - currentKeypoint.pos.y, 0f);
			difference = new Vector2((toPosition.x - fromPosition.x)/countSteps, (toPosition.y - fromPosition.y)/countSteps);
			fromPosition = toPosition;
		}
		if (!skipTillNextTimeWait)
		{
			int i = 0;
			while (i < countSteps)
			{
				// A pending skip on a non-fixed keypoint abandons it part-way and starts the next
				// keypoint.
				if (tryToIncreaseIndex > 0 && !currentKeypoint.isFixed)
				{
					tryToIncreaseIndex--;
					currentKeypointIndex++;
	
						StartAnimationCoroutine();
					// The next keypoint has taken over; this one moves no further.
					yield break;
				}

				// Only fixed keypoints step alpha and scale in this loop; non-fixed ones only
				// move. The image color is set to white with the stepped alpha.
				if (currentKeypoint.isFixed)
				{
					float newScale = currentScale + scaleStep * (i + 1);
					if (isImage || isImageWithText)
					{
						thisImage.color = new Color(1f, 1f, 1f, currentAlpha + alphaStep * (i + 1));
					}
					if (isText || isImageWithText)
					{
						thisText.color = new Color(thisTextcolor.r, thisTextcolor.g, thisTextcolor.b, currentAlpha + alphaStep * (i + 1));
					}
					thisRect.localScale = new Vector3(newScale, newScale, newScale);
					// A pending skip cuts the stepping of a fixed keypoint short, and the snap
					// below then applies its final values. The request is not consumed here, so it
					// carries over to the next keypoint.
					if (tryToIncreaseIndex > 0)
					{
						break;
					}
				}
				if (doMove)
				{
					thisRect.anchoredPosition -= new Vector2(difference.x, difference.y);
				}
				yield return null;
				i++;
			}
		}
		else if (skipTillNextTimeWait && !currentKeypoint.isFixed)
		{
			int i = 0;
			while (i < countSteps)
			{
				if (tryToIncreaseIndex > 0)
				{
					skipTillNextTimeWait = false;
					tryToIncreaseIndex--;
					currentKeypointIndex++;
					StartAnimationCoroutine();
				}
				yield return null;
				i++;
			}
		}
		// Fixed keypoints snap to their exact end values, which removes any rounding left over
		// from the per-frame steps.
		if (currentKeypoint.isFixed)
		{
			if (isImage || isImageWithText)
			{
				if (currentKeypoint.alpha != -1f)
				{
						thisImage.color = new Color(1f, 1f, 1f, currentKeypoint.alpha);
				}
			}
			if (isText || isImageWithText)
			{
				if (currentKeypoint.alpha != -1f)
				{
						thisText.color = new Color(thisTextcolor.r, thisTextcolor.g, thisTextcolor.b, currentKeypoint.alpha);
				}
			}
			if (currentKeypoint.scale != -1f)
			{
					thisRect.localScale = new Vector3(currentKeypoint.scale, currentKeypoint.scale, currentKeypoint.scale);
			}
			if (doMove)
			{
					thisRect.anchoredPosition = new Vector2(-toPosition.x, -toPosition.y);
			}
		}
		currentKeypointIndex++;
		if (!currentKeypoint.isFixed)
		{
			// A finished non-fixed keypoint tells the parent controller to move on. After the
			// frame ends, it consumes one pending request before starting the next keypoint.
			thisRect.parent.GetComponent<LoadSceneAnimationController>().moveNext = true;
			yield return new WaitForEndOfFrame();
			if (tryToIncreaseIndex > 0)
			{
				tryToIncreaseIndex--;
			}
			StartAnimationCoroutine();
		}
		else
			StartAnimationCoroutine();
		yield break;
	}
}

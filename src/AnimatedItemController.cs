using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Plays a keyframe movement (position, scale, alpha, rotation) read from an XML "object" node
/// and/or a sprite frame list; each loops or waits for triggerActive.
/// </summary>
public class AnimatedItemController : MonoBehaviour
{

	public int objectIndex;
	public bool triggerActive = false; //if isLooped != true active trigger to play animation
	private int currentKeypointIndex;
	private int currentSpriteIndex;
	private List<Keypoint> keypointsList = new List<Keypoint>(); //Keypoints for movement animation
	public List<Sprite> animationSpritesList = new List<Sprite>(); //Sprites for sprite animation
	public List<int> frameDelayList = new List<int> (); //delays between sprite frames(1 delay = 0.01s)
	private Image thisImage;
	private RectTransform thisRect;
	public string xmlPath = string.Empty; //xml file path
	public bool isLooped = true; //if true animation play's always
	private float deviceHeight;
	private float deviceWidth;
	private bool isPanorama;
	private Vector3 startPosition = Vector3.zero;
	private float kZoom = 1f;


    void Awake()
	{
		//read xml file
		TextAsset textAsset = (TextAsset)Resources.Load(xmlPath, typeof(TextAsset));
		// Without a readable asset or path the keypoint list stays empty and no movement animation
		// starts.
		if(null != textAsset && xmlPath != string.Empty)
		{
			//create Keypoints list
			XmlDocument xmlDoc = new XmlDocument ();
			try
			{
				// A parse failure is only logged; the lookups below then run on an empty document
				// and the indexer returns null for objectIndex.
				xmlDoc.LoadXml(textAsset.text);
			}
			catch(System.Exception exc)
			{
				Debug.LogError("In: "+ xmlPath + " error: " + exc.Message);
			}
			// get the array of animations from the XML file
			XmlNodeList animationNodeList = xmlDoc.GetElementsByTagName("object");
			// take a specific animation
			XmlNode animationNode = animationNodeList [objectIndex];
			// objectIndex selects which "object" element of the file drives this item.
			keypointsList = new List<Keypoint> ();
			// add keypoints of the animation into other array
			keypointsList.AddRange(CreateKeyPointList(animationNode));
		}
		// Image and RectTransform are cached here, so Awake must finish before Start, Update or
		// either coroutine uses them.
		thisImage = gameObject.GetComponent<Image>();
		thisRect = gameObject.GetComponent<RectTransform>();

    }

	void Start()
	{
		//Apply image size rules for different resolutions
		if(null != PanoramaScrollingManager.Instance){
			// get background type
			isPanorama = true;
		}
		// Must run before the coroutines start so kZoom is set when the first keypoint scales its
		// position.
		CalculateAspect ();

		// if looped and the list is not empty start movement animation
		if (keypointsList.Count > 0 && isLooped) 
		{
			StartAnimationCoroutine ();
		}

		// if looped and the list is not empty start sprite animation
		if (animationSpritesList.Count > 0 && isLooped) 
		{
			// A looped item animates from Start; a non-looped one waits for triggerActive in
			// Update.
			StartCoroutine (AnimationCoroutine ());
		}
    }

	// Update is called once per frame
	void Update()
	{
		// check resolution changes for new scaling of images
		if (deviceHeight != Screen.height || deviceWidth != Screen.width) {
			CalculateAspect ();
		}

		// if not looped and not end and triggerActive is true play sprite animation
		if (animationSpritesList.Count > 0 && !isLooped && triggerActive && currentSpriteIndex < animationSpritesList.Count)
		{
			// With keypoints too, the flag is left for the movement branch below, so one trigger
			// starts both animations.
			triggerActive = keypointsList.Count > 0;
			StartCoroutine (AnimationCoroutine ());
		}

		// if not looped and not end and triggerActive is true play movement animation
		if (keypointsList.Count > 0 && !isLooped && triggerActive)
		{
			triggerActive = false;
			StartAnimationCoroutine ();
		}
    }

	/// <summary>
	/// Runs at start and again whenever the screen size changes.
	/// </summary>
	private void CalculateAspect()
	{
		//get new resolution params
		deviceHeight = Screen.height;
		deviceWidth = Screen.width;
		// check scaling zoom of background image if available
		if (!isPanorama && GameObject.Find ("BackgroundArt") != null) {
			// Non-panorama: kZoom is replaced by the background zoom and the rect is resized. Each
			// further resolution change multiplies sizeDelta again, e.g. zoom 1.5 twice gives
			// 2.25x.
			kZoom = GameObject.Find ("BackgroundArt").GetComponent<LevelController> ().kZoom;
			thisRect.sizeDelta *= kZoom;
		} else if (GameObject.Find ("BackgroundArt") != null) {
			// Panorama: zoom compounds into kZoom instead, e.g. 1 then 1.5 twice gives 2.25.
			kZoom *= GameObject.Find ("BackgroundArt").GetComponent<LevelController> ().kZoom;
		}
	}

	/// <summary>
	/// The attributes of the node itself become the first keypoint (zero time, fixed); each child
	/// node becomes one further keypoint.
	/// </summary>
	private List<Keypoint> CreateKeyPointList(XmlNode currentXmlNode)
	{
		int i = 0;
		float totalTime = 0;
		List<Keypoint> resultList = new List<Keypoint> ();
		// check the first node - initialize the animation object
		if (currentXmlNode != null) {

			bool isFixed = true;
			int isTrigger = 0;
			float time = 0;
			float tempScale;
			float tempAlpha;
			float tempRotate;

			float tempDistanceX = -1;
			float tempDistanceY = -1;

			Vector3 tempDistance = Vector3.zero;

			XmlAttribute curNode = currentXmlNode.Attributes ["scale"];
			if (curNode != null) {
				tempScale = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			} else {
				// -1 marks "not set" for scale and alpha; the mover then leaves that channel
				// unchanged.
				tempScale = -1;
			}

			curNode = currentXmlNode.Attributes ["rotate"];
			if (curNode != null) {
				tempRotate = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			} else {
				tempRotate = 0;
			}

			curNode = currentXmlNode.Attributes ["alpha"];
			if (curNode != null) {
				tempAlpha = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			} else {
				tempAlpha = -1;
			}

			curNode = currentXmlNode.Attributes ["x"];
			if (curNode != null) {
				tempDistanceX = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			}

			curNode = currentXmlNode.Attributes ["y"];
			if (curNode != null) {
				tempDistanceY = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (tempDistanceX != -1 || tempDistanceY != -1) {
				tempDistance = new Vector3 (tempDistanceX, tempDistanceY, 0);
			} else {
				// (-1,-1,-1) marks "no position"; one axis given leaves the other at -1.
				tempDistance = new Vector3 (-1f, -1f, -1f);
			}

			Keypoint firstKeyPoint = new Keypoint (
				time, 
				tempScale, 
				tempAlpha, 
				tempDistance,
				0,		
				0,
				isFixed,
				isTrigger,
				tempRotate
			);

			resultList.Add (firstKeyPoint);
		}

		// Without an animation node (objectIndex past the file's objects) there are no keypoints.
		if (currentXmlNode == null) {
			return resultList;
		}

		// check other nodes to create other keypoints
		foreach (XmlNode node in currentXmlNode.ChildNodes)
		{
			bool doDelta = false;
			int triggerID = 0;
			int isDeltaDistanceX = 0;
			int isDeltaDistanceY = 0;
			float deltaTime = 0;
			float scale = 0;
			float rotate = 0;
			float alpha = 0;
			float tempDX = -1;
			float tempDY = -1;
			float tempPointX = -1;
			float tempPointY = -1;
			Vector3 endPoint = Vector3.zero;

			// check delta
			XmlAttribute curNode = node.Attributes ["dt"];
			if (curNode != null) {
				doDelta = true;
				deltaTime = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
				// "dt" is a step duration; totalTime keeps the running sum so absolute "time"
				// values can be turned into deltas.
				totalTime += deltaTime;
			}else{
				// check time
				curNode = node.Attributes ["time"];
				if (curNode != null) {
					// i counts only nodes with a "time" attribute and becomes their triggerID.
					i = i + 1;
					triggerID = i;
					doDelta = false;
					if (curNode.Value.Split (new char[]{ ',' }).Length <= 1) {
						if (curNode.Value.Contains ("wait")) {
							deltaTime = 0;
						} else {
							doDelta = true;
							// Absolute time minus elapsed, e.g. time=2.5 after 1.0 s gives a 1.5 s
							// step.
							deltaTime = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture) - totalTime;
							totalTime += deltaTime;
						}
					} else {
						if (curNode.Value.Split (new char[]{ ',' }) [1].Contains ("#")) {
							// In "a,b" form the second part is the duration; a '#' there gives 30
							// s. These steps keep doDelta false, so they are not applied.
							deltaTime = 30;
						} else {
							deltaTime = float.Parse (curNode.Value.Split (new char[]{ ',' }) [1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
						}
					}
				}
			}

			// check scale
			curNode = node.Attributes ["scale"];
			if (curNode != null) {
				scale = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			} else {
				scale = -1f;
			}

			// check rotate
			curNode = node.Attributes ["rotate"];
			if (curNode != null) {
				rotate = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			} else {
				rotate = 0;
			}

			// check alpha
			curNode = node.Attributes ["alpha"];
			if (curNode != null) {
				alpha = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			} else {
				alpha = -1f;
			}

			// check distance
			curNode = node.Attributes ["x"];
			if (curNode != null) {
				tempPointX = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			}

			curNode = node.Attributes ["y"];
			if (curNode != null) {
				tempPointY = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			}

			// check delta distance
			curNode = node.Attributes ["dx"];
			if (curNode != null) {
				isDeltaDistanceX = 1;
				tempDX = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			}

			curNode = node.Attributes ["dy"];
			if (curNode != null) {
				isDeltaDistanceY = 1;
				tempDY = float.Parse (curNode.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
			}
			// if isDeltaDistanceX != 0 x = delta distance
			if (isDeltaDistanceX == 1) {
				// A dx or dy value overwrites x or y and marks that axis as relative to the
				// previous position.
				tempPointX = tempDX;
			}
			// if isDeltaDistanceY != 0 y = delta distance
			if (isDeltaDistanceY == 1) {
				tempPointY = tempDY;
			}
			// if point exist set it
			if (tempPointX != -1 || tempPointY != -1) {
				// An axis that is not given keeps its place: a zero step from the previous position.
				if (tempPointX == -1) {
					isDeltaDistanceX = 1;
					tempPointX = 0;
				}
				if (tempPointY == -1) {
					isDeltaDistanceY = 1;
					tempPointY = 0;
				}
				endPoint = new Vector3 (tempPointX, tempPointY, 0);
			} else {
				endPoint = new Vector3 (-1f, -1f, -1f);
			}

			// set the keypoint
			Keypoint newKeyPoint = new Keypoint (
				deltaTime,
				scale,
				alpha,
				endPoint,
				isDeltaDistanceX,
				isDeltaDistanceY,
				doDelta,
				triggerID,
				rotate
			);
			resultList.Add (newKeyPoint);
		}
		return resultList;
	}

	// start movement animation for the current keypoint
	public void StartAnimationCoroutine()
	{
		// if index is within the list
		if (currentKeypointIndex < keypointsList.Count) {
			// currentKeypointIndex carries over between calls, so a non-looped trigger resumes
			// after the last played keypoint.
			StartCoroutine (MoveToNextKeypoint(keypointsList[currentKeypointIndex]));
		} 
		// if looped start animation for first keyPoint
		else if (isLooped) {
			currentKeypointIndex = 0;
			// A non-looped list that has run out stays finished; later triggers do nothing.
			StartCoroutine (MoveToNextKeypoint (keypointsList[currentKeypointIndex]));
		}
	}

	// coroutine for sprite animation
	private IEnumerator AnimationCoroutine()
	{
		// set approprite sprite to gameObject
		thisImage.sprite = animationSpritesList [currentSpriteIndex];
		// wait necessary number of milliseconds
		yield return new WaitForSeconds(frameDelayList [currentSpriteIndex] * 0.01f);

		// increment sprite
		currentSpriteIndex++;

		// if end sprite list - check isLooped
		if (currentSpriteIndex == animationSpritesList.Count) {
			// restart animation
			if (isLooped) {
				currentSpriteIndex = 0;
				// Each frame starts a new coroutine instead of looping inside this one.
				StartCoroutine (AnimationCoroutine());
			}
		} else {
			// start sprite animation coroutine again
			StartCoroutine (AnimationCoroutine());
		}
	}

	// core function - move animation
	private IEnumerator MoveToNextKeypoint(Keypoint currentKeypoint)
	{
		// 1 keypoint - 1 delay = 0.01s; delay between scaleing, alpheChanging and rotating steps;
		int countSteps; 
		// 60 steps per second of deltaTime, e.g. 1.5 s gives 90 steps; each step waits at least
		// 0.01 s, so real time depends on frame rate.
		countSteps = Mathf.CeilToInt(currentKeypoint.deltaTime * 60);

		// default countStep value
		if (countSteps == 0) {
			// Zero-length keypoints still run one step, which also avoids dividing by zero below.
			countSteps = 1;
		}
		// get data
		float currentRotate = thisRect.eulerAngles.z;
		float currentAlpha = 0;
		float currentScale = 0;
		float alphaStep;
		float scaleStep;
		float rotateStep;

		currentAlpha = thisImage.color.a;
		currentScale = thisRect.localScale.x;
		// calculate value for alpha delta
		if (currentKeypoint.alpha != -1) {
			alphaStep = (currentKeypoint.alpha - currentAlpha) / countSteps;
		} else {
			alphaStep = 0;
		}
		// calculate value for scale delta
		if (currentKeypoint.scale != -1) {
			scaleStep = (currentKeypoint.scale - currentScale) / countSteps;
		} else {
			scaleStep = 0;
		}
		// calculate value for rotate delta
		rotateStep = (currentKeypoint.rotate) / countSteps;
		Vector2 difference = new Vector2 ();
		bool doMove = false;

		// do not do delta for first point
		if (currentKeypointIndex == 0) {
			// check alpha
			if (currentKeypoint.alpha != -1) {
				thisImage.color = new Color (1, 1, 1, currentKeypoint.alpha);
			}
			// check scale
			if (currentKeypoint.scale != -1) {
				thisRect.transform.localScale = new Vector3 (currentKeypoint.scale, currentKeypoint.scale, currentKeypoint.scale);
			}

			// check point
			Vector3 toPosition;
			// The first keypoint sets values at once. A zero position or the (-1,-1,-1) marker
			// counts as "no move".
			if (currentKeypoint.pos == Vector3.zero || currentKeypoint.pos == new Vector3 (-1f, -1f, -1f)) {
				// if no point - no move
				toPosition = thisRect.anchoredPosition;
			} else {
				// else calculate new position and move to this position
				toPosition = new Vector3 (-currentKeypoint.pos.x, -currentKeypoint.pos.y, 0) * kZoom;
				// Stored x is negated twice, so the x sign survives; y is flipped.
				thisRect.anchoredPosition = new Vector2 (-toPosition.x, toPosition.y);
			}
			startPosition = toPosition;
		}
		// do delta for other points
		else {
			// if point exist do action
			if (currentKeypoint.pos != new Vector3 (-1f, -1f, -1f)) {
				doMove = true;
				// calculate delta differences
				Vector3 toPosition = new Vector3 (
					startPosition.x * currentKeypoint.isDeltaDistanceX - currentKeypoint.pos.x * kZoom, 
					startPosition.y * currentKeypoint.isDeltaDistanceY - currentKeypoint.pos.y * kZoom, 
					0);
				difference = new Vector2 (
					(toPosition.x - startPosition.x) / countSteps, 
					(toPosition.y - startPosition.y) / countSteps
				);
				// startPosition is the target already, so the next relative keypoint chains from
				// here.
				startPosition = toPosition;
			}
		}
		// do animation loop
		for (int i = 0; i < countSteps; i++) {
			// set  fixed
			if (currentKeypoint.isFixed) {
				// calculate new scale
				float tempScale = currentScale + scaleStep * (i + 1);
				// change alpha
				thisImage.color = new Color (1, 1, 1, currentAlpha + alphaStep * (i + 1));
				// set rotation
				thisRect.transform.Rotate (0, 0, rotateStep);
				// set scale
				this.thisRect.transform.localScale = new Vector3 (tempScale, tempScale, tempScale);
				// Items that are not fixed only wait out their duration with no visual change.
				if (doMove) {
					// calculate new position by x and y
					thisRect.anchoredPosition += new Vector2 (-difference.x, difference.y);
				}
			}
			yield return new WaitForSeconds (0.01f);
		}
		// animation for current keypoint is end - start for next keypoint - increment index
		currentKeypointIndex++;
		// Chains the next keypoint; this is the only place the index moves forward.
		StartAnimationCoroutine ();
    }
}

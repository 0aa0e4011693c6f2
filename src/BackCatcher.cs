/*
 * Turns a tap on an empty part of a background image into a tap on the nearest selectable element,
 * so near misses still count. The Button that GameLogicDifference adds to each background calls
 * OnBackgroundTap. That method converts the pointer to coordinates measured from the background's
 * lower-left corner and derives a hit radius of about 0.3 cm from screen density.
 * ProcessForFindScene then gathers candidates from whichever game-logic singletons exist and picks
 * the one whose rectangle is closest. It fires that element's Button only if the point passes the
 * element's RaycastMask check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackCatcher : MonoBehaviour {

	/// <summary>
	/// Camera used to map screen points into this background; it stays null when the tag names
	/// neither side.
	/// </summary>
	private Camera activeCamera;

	// Use this for initialization
	void Awake () {
		// Each background picks its camera by its own tag, looking the camera object up by name
		// once here.
		if (gameObject.tag == "LeftBackground") {
			activeCamera = GameObject.Find ("CameraLeft").GetComponent<Camera> ();
		}
		if (gameObject.tag == "RightBackground") {
			activeCamera = GameObject.Find ("CameraRight").GetComponent<Camera> ();
		}
	}

	/// <summary>
	/// Takes the tap as an offset from this background's lower-left corner and the hit radius in
	/// the same local units; it only logs when nothing is close enough.
	/// </summary>
	private void  ProcessForFindScene(Vector2 tapLocalPosition, float criticalDistance) {
		float minDistance = float.MaxValue;
		GameObject targetObject = null;

		// find nearest object to tap
		List<GameObject> lookupList = new List<GameObject> ();
		if (GameLogicFind.Instance != null && GameLogicFind.Instance.activeItems != null) {
			for (int idx = 0; idx < GameLogicFind.Instance.activeItems.Count; idx++) {
				GameObject obj = GameLogicFind.Instance.activeItems [idx].gameObject;
				if (obj != null) {
					lookupList.Add (obj);
				}
			}
		}
		if (GameLogicFindPair.Instance != null && GameLogicFindPair.Instance.activeItems != null) {
			for (int idx = 0; idx < GameLogicFindPair.Instance.activeItems.Count; idx++) {
				GameObject obj = GameLogicFindPair.Instance.activeItems [idx].gameObject;
				if (obj != null) {
					lookupList.Add (obj);
				}
			}
		}
		// Only elements on the same side as this background are candidates, because the tap
		// coordinates are local to this background.
		if (GameLogicDifference.Instance != null && GameLogicDifference.Instance.selectedElementsLeft != null && GameLogicDifference.Instance.selectedElementsRight != null) {
			if (gameObject.tag == "LeftBackground") {		// Left background is under
				for (int idx = 0; idx < GameLogicDifference.Instance.selectedElementsLeft.Count; idx++) {
					GameObject obj = GameLogicDifference.Instance.selectedElementsLeft [idx].gameObject;
					if (obj != null) {
						lookupList.Add (obj);
					}
				}
			}
			if (gameObject.tag == "RightBackground") {		// Right background is on top
				for (int idx = 0; idx < GameLogicDifference.Instance.selectedElementsRight.Count; idx++) {
					GameObject obj = GameLogicDifference.Instance.selectedElementsRight [idx].gameObject;
					if (obj != null) {
						lookupList.Add (obj);
					}
				}
			}
		}

		// With no game element left, the Next/Replay button becomes the only candidate when it is
		// active and interactable, so a tap near it still presses it.
		if (lookupList.Count == 0) {
			// leave default element or null
			GameObject btn = GameObject.Find("Button");		// Next/Replay button
			if (btn && btn.activeSelf) {
				Button btnComp = btn.GetComponent<Button> ();
				if (btnComp != null && btnComp.interactable) {
					lookupList.Add (btn);
				}
			}
		}

		// find min distance to bounding box
		for (int idx = 0; idx < lookupList.Count; idx++) {
			GameObject targetCandidate = lookupList [idx];

			if (targetCandidate != null) {
				RectTransform targetCandidateRT = targetCandidate.GetComponent<RectTransform> ();
				RectTransform targetCandidateParent = (RectTransform)targetCandidateRT.parent;

				// Converts the candidate's offset from its parent's pivot to an offset from the
				// parent's lower-left corner, matching the tap; e.g. localPosition (10, 0) in a
				// 400x300 parent with pivot (0.5, 0.5) gives (210, 150).
				Vector2 targetObjPos = new Vector2 (targetCandidateRT.localPosition.x + targetCandidateParent.pivot.x * targetCandidateParent.rect.width, 
										targetCandidateRT.localPosition.y + targetCandidateParent.pivot.y * targetCandidateParent.rect.height);
				
				// Rectangle edges: with x 210, width 100 and pivot 0.5, the left edge is 160 and
				// the right edge 260.
				float swlimit = targetObjPos.x - targetCandidateRT.pivot.x * targetCandidateRT.rect.width;
				float swrlimit = swlimit + targetCandidateRT.rect.width;

				float shlimit = targetObjPos.y - targetCandidateRT.pivot.y * targetCandidateRT.rect.height;
				float shrlimit = shlimit + targetCandidateRT.rect.height;

				float dX = 0.0f;

				// dX and dY stay zero on any axis where the tap lies within the rectangle, so a
				// tap inside it gives distance 0.
				if (tapLocalPosition.x < swlimit) {
					// tap left side
					dX = swlimit - tapLocalPosition.x;
				} else if (tapLocalPosition.x > swrlimit) {
					// tap right side
					dX = tapLocalPosition.x - swrlimit;
				}

				float dY = 0.0f;

				if (tapLocalPosition.y < shlimit) {
					// tap down
					dY = shlimit - tapLocalPosition.y;
				} else if (tapLocalPosition.y > shrlimit) {
					// tap up
					dY = tapLocalPosition.y - shrlimit;
				}

				float finalDistance = dX * dX + dY * dY;
				// The square root is taken only above 1. Values up to 1 stay squared, which keeps
				// their order and keeps them below every rooted value, so the choice of nearest is
				// unchanged. For dX 3 and dY 4 the distance is 5.
				if (finalDistance > 1.0f) {
					finalDistance = Mathf.Sqrt (finalDistance);
				}

				// Strict comparison keeps the earlier candidate on a tie, so list order (Find,
				// FindPair, then difference items) breaks ties.
				if (finalDistance < minDistance) {
					minDistance = finalDistance;
					targetObject = targetCandidate;
				}
			}
		}

		if (targetObject == null) {
			NortevikUtils.NortevikDebugWarning ("CATCHER : no items to check");
			return;
		} else if (minDistance < criticalDistance) {

			NortevikUtils.NortevikDebugWarning ("CATCHER : selected item " + targetObject.name + " dst=" + minDistance + " critical=" + criticalDistance);

			// A close element is still rejected when the clamped point fails its mask check.
			bool isOk = CheckPointForRaycastMask(targetObject, tapLocalPosition);
			if (isOk) {
				Button btnComp = targetObject.GetComponent<Button> ();
				if (btnComp) {
					btnComp.onClick.Invoke ();
				}
			} else {
				NortevikUtils.NortevikDebugWarning ("We checked nearest to tap point in texture and nearest point to it, and they are all transparent");
			}

			return;
		} else {
			NortevikUtils.NortevikDebugWarning ("CATCHER : nearest item " + targetObject.name + " dst=" + minDistance + " critical=" + criticalDistance);
		}
	}

	// Internal for ProcessForFindScene, checks local point [not tap] on target
	private bool CheckPointForRaycastMask(GameObject target, Vector2 point) {
		RectTransform targetRT = target.GetComponent<RectTransform> ();
		RectTransform targetParent = (RectTransform)targetRT.parent;
		Vector2 targetObjPos = new Vector2 (targetRT.localPosition.x + targetParent.pivot.x * targetParent.rect.width, 
			targetRT.localPosition.y + targetParent.pivot.y * targetParent.rect.height);

		float wlimit = targetObjPos.x - targetRT.pivot.x * targetRT.rect.width;
		float wrlimit = wlimit + targetRT.rect.width;

		float hlimit = targetObjPos.y - targetRT.pivot.y * targetRT.rect.height;
		float hrlimit = hlimit + targetRT.rect.height;

		// Clamps the point into the target's rectangle, giving its nearest point for a tap
		// outside; with edges 160..260, x 100 becomes 160 and yields offset 0. Without a
		// RaycastMask the point is rejected.
		float distX = Mathf.Max(point.x, wlimit);
		distX = Mathf.Min (distX, wrlimit);
		float distY = Mathf.Max (point.y, hlimit);
		distY = Mathf.Min (distY, hrlimit);

		Vector2 texturedTapPosWrtPivot = new Vector2 (distX - wlimit, distY - hlimit);
			// point to raycast
		if (target.GetComponent<UnityEngine.UI.Extensions.RaycastMask> () != null) {
			return target.GetComponent<UnityEngine.UI.Extensions.RaycastMask> ()
				.IsRaycastLocationValid (texturedTapPosWrtPivot, Camera.main, true);
		}
		return false;
	}

	public void OnBackgroundTap() {

		Vector3 touchPosition = Input.mousePosition;

		RectTransform thisRT = (RectTransform) transform;

		Vector2 targetTouchPosWrtPivot;

		// Reconstructing tap coordinates wrt center as RectTransformUtility does not do this in ScreenPointToLocalPointInRectangle
		// it calculates wrt pivot
		Vector2 centerTouchPosWrtPivot;
		RectTransformUtility.ScreenPointToLocalPointInRectangle (
			(RectTransform) transform, 
			touchPosition, 
			activeCamera, out centerTouchPosWrtPivot);

		// Shifts the pivot-relative point to the lower-left corner: with pivot (0.5, 0.5) and size
		// 800x600, local (0, 0) becomes (400, 300).
		targetTouchPosWrtPivot = new Vector2 (centerTouchPosWrtPivot.x + thisRT.pivot.x*thisRT.rect.width, centerTouchPosWrtPivot.y + thisRT.pivot.y*thisRT.rect.height);
			
		Vector2 pt100;
		Vector2 pt200;

		// Two screen points 100 pixels apart measure the local units covered by one screen pixel;
		// e.g. 200 local units apart gives coordCoef 2.
		RectTransformUtility.ScreenPointToLocalPointInRectangle (
			(RectTransform) transform, 
			new Vector2(100.0f, 200.0f), 
			activeCamera, out pt100);

		RectTransformUtility.ScreenPointToLocalPointInRectangle (
			(RectTransform) transform, 
			new Vector2(200.0f, 200.0f), 
			activeCamera, out pt200);

		float coordCoef = Vector2.Distance (pt100, pt200) / 100.0f;		

		float dpi = Screen.dpi;
		// Screen.dpi is 0 when the platform cannot report it; 240 is used then, and the result is
		// clamped to 40–640.
		if (dpi == 0.0f) {
			dpi = 240.0f;
		}
		if (dpi < 40.0f) {
			dpi = 40.0f;
		} else if (dpi > 640.0f) {
			dpi = 640.0f;
		}
		// dpi times units per pixel gives local units per inch, and dividing by 2.54 gives units
		// per centimetre. With dpi 320 and coordCoef 2 that is 640 per inch, about 252 per cm, and
		// a radius of about 75.6 units.
		float pixels1unit = dpi * coordCoef;
		float size1UnitInCm = pixels1unit / 2.54f;

		float criticalDistance = size1UnitInCm * 0.3f;

		// Nothing is processed when no object named GameController exists.
		GameObject obj = GameObject.Find ("GameController");
		if (obj) {
			ProcessForFindScene (targetTouchPosWrtPivot, criticalDistance);
		}

	}
}

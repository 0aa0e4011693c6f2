/*
 * Makes border pieces close over a loading panel. One frame after Start it sets every border's
 * height to half the vertical gap between the parent and this object. Once the attached load
 * animation reports it has ended, the borders shrink to zero and the parent is hidden. Clicks are
 * ignored from Start until the shrinking finishes.
 */
using System.Collections;
using System.Collections.Generic;
using lannebex.domain;
using UnityEngine;

public class BorderResiser : MonoBehaviour {

    public GameObject[] borders;

    private float size;
	private bool check = true;

    void Start() {
		AppController.IgnoreClicking (true);
        StartCoroutine(WaitForNextStart());
    }

    private IEnumerator WaitForNextStart() {
        yield return null;
        size = (gameObject.transform.parent.GetComponent<RectTransform>().sizeDelta.y - gameObject.GetComponent<RectTransform>().sizeDelta.y) / 2;
        foreach (GameObject border in borders) {
            border.GetComponent<RectTransform>().sizeDelta = new Vector2(0, size);
        }
    }

    void Update() {
        if (gameObject.GetComponent<LoadSceneAnimationController>().isAnimationEnded && check) {
            StartCoroutine(ClosePanel());
        }
    }

    private IEnumerator ClosePanel() {
		check = false;
        while (size > 0) {
            // Shrinks 100 units per second. The last step can overshoot: size 3 minus a step of 5
            // gives -2, and that value is applied once before the loop ends.
            size -= Time.deltaTime * 100;
            foreach (GameObject border in borders) {
                border.GetComponent<RectTransform>().sizeDelta = new Vector2(0, size);
            }
            yield return null;
        }
		AppController.IgnoreClicking (false);
        gameObject.transform.parent.gameObject.SetActive(false);
    }

}

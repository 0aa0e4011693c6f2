/*
 * Animates a UI panel through flags polled in Update. openPanel scales the second RectTransform in
 * the hierarchy from 0 to 1, hidePanel fades all child images and texts to transparent, and
 * resetPanel restores the alphas recorded in Awake. Each coroutine clears its own flag, and
 * starting an open or hide stops any running animation first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelFadeAnimationScript : MonoBehaviour {

    public bool hidePanel;
    public bool openPanel;
    public bool resetPanel;

    /// <summary>
    /// Alphas are recorded in child order in Awake, and ReturnToStartValue pairs them by index, so
    /// the set of children must stay the same in between.
    /// </summary>
    List<float> imagesAlphaValue = new List<float>();
    List<float> textAlphaValue = new List<float>();

    void Awake()
    {
        // Index 1 is the first RectTransform after the object's own, inactive ones included.
        // Shrinking it to 0.01 makes the panel start hidden, and OpenCoroutine uses the same
        // index.
        gameObject.GetComponentsInChildren<RectTransform>(true)[1].localScale = new Vector3(0.01f, 0.01f, 0.01f);
        SetAlphaStartValue();
    }

    void Update () {
		if (resetPanel)
        {
            ReturnToStartValue();
        }

        if (hidePanel)
        {
            // If both flags are set in one frame, the open animation wins because it starts last
            // and its StopAllCoroutines ends the hide.
            StopAllCoroutines();
            StartCoroutine(HideCoroutine());
        }

        if (openPanel)
        {
            StopAllCoroutines();
            StartCoroutine(OpenCoroutine());
        }
    }

    void SetAlphaStartValue()
    {
        Image[] allImageElements = gameObject.transform.GetComponentsInChildren<Image>(true);
        Text[] allTextElements = gameObject.transform.GetComponentsInChildren<Text>(true);

        for (int i = 0; i < allImageElements.Length; i++)
        {
            imagesAlphaValue.Add(allImageElements[i].color.a);
        }
        for (int i = 0; i < allTextElements.Length; i++)
        {
            textAlphaValue.Add(allTextElements[i].color.a);
        }
    }

    void ReturnToStartValue()
    {
        resetPanel = false;
        Image[] allImageElements = gameObject.transform.GetComponentsInChildren<Image>(true);
        Text[] allTextElements = gameObject.transform.GetComponentsInChildren<Text>(true);

        for (int i = 0; i < allImageElements.Length; i++)
        {
            allImageElements[i].color = new Color(allImageElements[i].color.r, allImageElements[i].color.g, allImageElements[i].color.b, imagesAlphaValue[i]);
        }
        for (int i = 0; i < allTextElements.Length; i++)
        {
            allTextElements[i].color = new Color(allTextElements[i].color.r, allTextElements[i].color.g, allTextElements[i].color.b, textAlphaValue[i]);
        }
    }

    IEnumerator OpenCoroutine()
    {
        // The flag is cleared at the end of the starting frame, before the next Update could
        // restart the animation.
        yield return new WaitForEndOfFrame();
        openPanel = false;
        RectTransform panelRectTransform = gameObject.GetComponentsInChildren<RectTransform>(true)[1];
        Debug.Log(panelRectTransform.name);

        // Steps 0.05 per frame, about 21 frames from 0 to 1. Float drift can skip the final step,
        // so scale is set to exactly one afterwards.
        for (float scale = 0;  scale <= 1; scale += 0.05f)
        {          
            panelRectTransform.localScale = new Vector3(scale,scale,scale);
            yield return new WaitForEndOfFrame();
        }
        panelRectTransform.localScale = Vector3.one;
    }

    IEnumerator HideCoroutine()
    {
        hidePanel = false;
        Image[] allImageElements = gameObject.transform.GetComponentsInChildren<Image>(true);
        Text[] allTextElements = gameObject.transform.GetComponentsInChildren<Text>(true);

        // Each frame subtracts the growing loop value from the current alpha, so after n frames
        // the total drop is about 0.01*n*(n-1)/2. An opaque image reaches zero near frame 15 and
        // text, at triple rate, near frame 9. About 100 frames run before every alpha is pinned to
        // zero.
        for (float alpha = 0; alpha <= 1; alpha += 0.01f)
        {
            foreach(Image image in allImageElements)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - alpha);
            }
            foreach(Text text in allTextElements)
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a - (alpha * 3));
            }
            yield return new WaitForEndOfFrame();
        }
        foreach(Image image in allImageElements)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
        }
        foreach(Text text in allTextElements)
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
        }
    }
}

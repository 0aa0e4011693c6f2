/*
 * Makes a panel of buttons scroll endlessly sideways over a background while keeping its vertical
 * scroll in range. Each frame, Update clamps the panel's y to plus or minus offset. It also shifts
 * any button that drifts more than 4000 units from center, scaled by zoom and canvas scale, by one
 * background width to the other side. When the screen size or fullscreen state changes and the
 * zoom differs, CalculateAspect rescales every button from the positions and sizes Start recorded,
 * then CalculateOffset recomputes the limit. A single Instance is kept, and a second copy destroys
 * its own component.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;


public class PanoramaScrollingManager : MonoBehaviour
{
    #region Variables

    private List<Vector2> buttonsStartPosition = new List<Vector2>();
    private List<Vector2> sizeStartValue = new List<Vector2>();
    public static PanoramaScrollingManager Instance;
    public RectTransform scrollPanel;
    public List<GameObject> buttonsArray;
    public RectTransform center;
    public Vector2 sizeBG;
    private float[] distance;
    /// <summary>
    /// Cumulative zoom read from BackgroundArt; it stays 1 until CalculateAspect first runs.
    /// </summary>
    private float kZoom = 1;
    /// <summary>
    /// The zoom last applied. Update compares it with the child LevelController's kZoom to decide
    /// whether to rescale.
    /// </summary>
    private float currentZoom;
    private float deviceHeight;
    private float deviceWidth;
    /// <summary>
    /// The half-range of the panel's vertical scroll; it is public but overwritten by
    /// CalculateOffset.
    /// </summary>
    public float offset;
    private float currentScaleFactor;
    private CanvasScaler scaler;
    private bool currentScreenState;

    #endregion Variables

    #region Awake and Update
    private void Awake()
    {
        currentScreenState = Screen.fullScreen;

        if (Instance == null)
            Instance = this;
        else
            Destroy(this);
    }

    void Start()
    {
        // CalculateAspect reads the start lists by button index, so a null entry keeps its place
        // with a zero value.
        distance = new float[buttonsArray.Count];
        scaler = GameObject.Find("LevelCanvas").GetComponent<CanvasScaler>();

        for (int i = 0; i < buttonsArray.Count; i++)
        {
            if (buttonsArray[i] != null)
            {
                buttonsStartPosition.Add(buttonsArray[i].GetComponent<RectTransform>().anchoredPosition);
                sizeStartValue.Add(buttonsArray[i].GetComponent<RectTransform>().sizeDelta);
            }
            else
            {
                buttonsStartPosition.Add(Vector2.zero);
                sizeStartValue.Add(Vector2.zero);
            }
        }
    }

    void Update()
    {
        if(deviceHeight != Screen.height || deviceWidth != Screen.width || Screen.fullScreen != currentScreenState)
        {
            // A rescale needs both a screen change and a zoom mismatch. deviceWidth and
            // deviceHeight start at 0, so the first frames count as a screen change.
            if(currentZoom != gameObject.GetComponentInChildren<LevelController>().kZoom)
                StartCoroutine(CalculateAspect());
        }

        // The vertical limit is worked out again whenever the canvas scale or the zoom changes.
        if (scaler.scaleFactor != currentScaleFactor)
            CalculateOffset();

        if (scrollPanel.anchoredPosition.y > offset)
            scrollPanel.anchoredPosition = new Vector2(scrollPanel.anchoredPosition.x, offset);

        if (scrollPanel.anchoredPosition.y < -offset)
            scrollPanel.anchoredPosition = new Vector2(scrollPanel.anchoredPosition.x, -offset);

        for (var i = 0; i < buttonsArray.Count; i++)
        {
            if (buttonsArray[i] != null)
            {
                distance[i] = center.transform.position.x - buttonsArray[i].transform.position.x;

                // Example: with kZoom 1 and a scale factor of 0.5, a button 2100 units left of
                // center exceeds 2000 and jumps right by sizeBG.x.
                if (distance[i] > 4000 * kZoom * currentScaleFactor)
                {
                    var anchoredX = buttonsArray[i].GetComponent<RectTransform>().anchoredPosition.x;
                    var anchoredY = buttonsArray[i].GetComponent<RectTransform>().anchoredPosition.y;
                    var moveAnchored = new Vector2(anchoredX + sizeBG.x * kZoom, anchoredY);
                    buttonsArray[i].GetComponent<RectTransform>().anchoredPosition = moveAnchored;
                }

                if (distance[i] < -4000 * kZoom * currentScaleFactor)
                {
                    var anchoredX = buttonsArray[i].GetComponent<RectTransform>().anchoredPosition.x;
                    var anchoredY = buttonsArray[i].GetComponent<RectTransform>().anchoredPosition.y;
                    var moveAnchored = new Vector2(anchoredX - sizeBG.x * kZoom, anchoredY);
                    buttonsArray[i].GetComponent<RectTransform>().anchoredPosition = moveAnchored;
                }
            }
        }
    }
    #endregion Awake and Update

    #region CalculateAspect
    IEnumerator CalculateAspect()
    {
        // Screen size, fullscreen state and zoom are read only after a 0.05 second delay.
        yield return new WaitForSeconds(0.05f);
        currentScreenState = Screen.fullScreen;
        deviceHeight = Screen.height;
        deviceWidth = Screen.width;
        kZoom = GameObject.Find("BackgroundArt").GetComponent<LevelController>().cummulativeZoom;
        currentZoom = gameObject.GetComponentInChildren<LevelController>().kZoom;

        for (int i = 0; i < buttonsArray.Count; i++)
        {
            if (buttonsArray[i] != null)
            {
                // Scaling from the stored start values, not the current ones, keeps repeated calls
                // from compounding: a start of (200,50) with kZoom 1.5 gives (300,75) every time.
                buttonsArray[i].GetComponent<RectTransform>().anchoredPosition = buttonsStartPosition[i] * kZoom;
                buttonsArray[i].GetComponent<RectTransform>().sizeDelta = sizeStartValue[i] * kZoom;

                // Buttons with a Particle2DUGUI component also get their local scale set to kZoom.
                if (buttonsArray[i].GetComponent<Particle2DUGUI>() != null)
                    buttonsArray[i].GetComponent<RectTransform>().localScale = Vector3.one * kZoom;
            }
        }
        CalculateOffset();
    }
    #endregion CalculateAspect

    #region CalculateOffset
    private void CalculateOffset()
    {
        currentScaleFactor = GameObject.Find("LevelCanvas").GetComponent<CanvasScaler>().scaleFactor;

        // Example: with sizeBG.y 2000, kZoom 1 and a scale factor of 2, this line gives 1000. The
        // next line gives (2000-1000)/2 + 55 = 555, so the panel's y stays within -555 to 555.
        offset = sizeBG.y * kZoom / currentScaleFactor;
        offset = (sizeBG.y * kZoom - offset) / 2 + offset * 0.055f;
    }
    #endregion CalculateOffset
}

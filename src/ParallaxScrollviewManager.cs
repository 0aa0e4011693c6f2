using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ParallaxScrollviewManager class.
/// </summary>
public class ParallaxScrollviewManager : MonoBehaviour
{
    /// <summary>
    /// X position of the center of screen.
    /// </summary>
    public const int CenterOffSet = 4000;

    /// <summary>
    /// Parallax speed of the objects.
    /// </summary>
    public float parallaxValue;

    /// <summary>
    /// Displacement values of panel.
    /// </summary>
    public RectTransform scrollPanel;

    /// <summary>
    /// Properties of additional parallax objects.
    /// </summary>
    public List<GameObject> buttonsArray;

    /// <summary>
    /// Camera transform.
    /// </summary>
    public RectTransform center;

    /// <summary>
    /// Displacement values of panel.
    /// </summary>
    public Vector2 sizeBG;

    private GameObject mainLevelPanel;

    private List<Vector2> buttonsStartPosition = new List<Vector2>();
    private List<Vector2> sizeStartValue = new List<Vector2>();

    private float speed = 1.1f;
    private float[] distance;

    private float kZoom = 1f;
    private float currentZoom;

    private float deviceHeight;
    private float deviceWidth;

    /// <summary>
    /// The original pivot point of the vertical parallax.
    /// </summary>
    public float offset;

    private float currentScaleFactor;
    private CanvasScaler scaler;
    private RectTransform mainScrollPanel;
    private bool currentScreenState;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // Remembered so that a later switch between windowed and fullscreen mode also triggers a
        // zoom recalculation in Update.
        currentScreenState = Screen.fullScreen;

        // Layer speed relative to the main map. With parallaxValue 0.2 the factor is 1.2 * 1.1 =
        // 1.32, so this layer moves 1.32 px for every 1 px of the map.
        speed = (1 + parallaxValue) * 1.1f;
        mainLevelPanel = GameObject.Find("LevelPanel");
        distance = new float[buttonsArray.Count];
        scaler = GameObject.Find("LevelCanvas").GetComponent<CanvasScaler>();

        // set initial position of objects:
        mainScrollPanel = mainLevelPanel.GetComponent<PanoramaScrollingManager>().scrollPanel;
        // Runs once. The positions saved here are the base that CalculateAspect scales by kZoom,
        // so calling it again would append duplicate entries.
        ResetObjectsPosition();
    }

    /// <summary>
    /// Resets the objects position.
    /// </summary>
    private void ResetObjectsPosition()
    {
        // set horizontal position for additional parallax objects ( clouds e.t.c. ):
        foreach (GameObject obj in buttonsArray)
        {
            // An empty slot has nothing to place.
            if (obj == null)
                continue;
            // Pushes each object outward in proportion to the layer speed. Because x becomes x *
            // speed, an object at x = 1000 with speed 1.32 ends up at 1320, which lines it up with
            // the faster scroll.
            obj.GetComponent<RectTransform>().anchoredPosition = new Vector2((obj.GetComponent<RectTransform>().anchoredPosition.x) +
                                                                             (obj.GetComponent<RectTransform>().anchoredPosition.x * (speed - 1)),
                                                                             obj.GetComponent<RectTransform>().anchoredPosition.y);
        }

        // save original size and position for every object:
        for (int id = 0; id < buttonsArray.Count; id++)
        {
            // A null slot keeps its place with a zero value, so both lists stay indexed like
            // buttonsArray.
            if (buttonsArray[id] != null)
            {
                buttonsStartPosition.Add(buttonsArray[id].GetComponent<RectTransform>().anchoredPosition);
                sizeStartValue.Add(buttonsArray[id].GetComponent<RectTransform>().sizeDelta);
            }
            else
            {
                buttonsStartPosition.Add(Vector2.zero);
                sizeStartValue.Add(Vector2.zero);
            }
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // calculate horizontal parallax position:
        scrollPanel.anchoredPosition =
            new Vector2((mainScrollPanel.anchoredPosition.x) * speed,
                        (mainScrollPanel.anchoredPosition.y));

        // The cached width and height start at 0, so this test passes on the first frame and the
        // initial zoom gets calculated.
        if (deviceHeight != Screen.height || deviceWidth != Screen.width || Screen.fullScreen != currentScreenState)
        {
            // Recalculation only starts when the child LevelController's zoom differs from the
            // cached one. Each frame that passes this test starts another coroutine until the
            // delayed update of currentZoom lands.
            if (currentZoom != gameObject.GetComponentInChildren<LevelController>().kZoom)
            {
                StartCoroutine(CalculateAspect());
            }
        }

        // currentScaleFactor starts at 0, so the first frame always computes the vertical offset.
        if (scaler.scaleFactor != currentScaleFactor)
        {
            CalculateOffset();
        }

        // calculate vertical parallax position:
        if (scrollPanel.anchoredPosition.y > offset)
        {
            // Clamps the vertical parallax to the range [-offset, offset].
            scrollPanel.anchoredPosition = new Vector2(scrollPanel.anchoredPosition.x, offset);
        }
        if (scrollPanel.anchoredPosition.y < -offset)
        {
            scrollPanel.anchoredPosition = new Vector2(scrollPanel.anchoredPosition.x, -offset);
        }

        // infinity scroll for clouds:
        for (int id = 0; id < buttonsArray.Count; id++)
        {
            if (buttonsArray[id] != null)
            {
                // Measured in world space, while the wrap distance below is scaled by kZoom and
                // the canvas scale factor so that both use the same units.
                distance[id] = center.transform.position.x - buttonsArray[id].transform.position.x;

                // When the object has fallen too far behind the centre, it jumps forward by one
                // background width at the current zoom and speed, which keeps it looping without
                // end.
                if (distance[id] > CenterOffSet * kZoom * currentScaleFactor)
                {
                    float x = buttonsArray[id].GetComponent<RectTransform>().anchoredPosition.x + sizeBG.x * kZoom * speed;
                    float y = buttonsArray[id].GetComponent<RectTransform>().anchoredPosition.y;
                    Vector2 newPosition = new Vector2(x, y);
                    buttonsArray[id].GetComponent<RectTransform>().anchoredPosition = newPosition;
                }

                // The mirror case: an object too far ahead jumps back by one background width.
                if (distance[id] < -CenterOffSet * kZoom * currentScaleFactor)
                {
                    float x = buttonsArray[id].GetComponent<RectTransform>().anchoredPosition.x - sizeBG.x * kZoom * speed;
                    float y = buttonsArray[id].GetComponent<RectTransform>().anchoredPosition.y;
                    Vector2 newPosition = new Vector2(x, y);
                    buttonsArray[id].GetComponent<RectTransform>().anchoredPosition = newPosition;
                }
            }
        }
    }

    /// <summary>
    /// Calculates the aspect.
    /// </summary>
    /// <returns>The aspect.</returns>
    private IEnumerator CalculateAspect()
    {
        // pause before recalculation
        yield return new WaitForSeconds(0.05f);
        // These values are recorded only after the delay, so the size test in Update keeps passing
        // and starting coroutines during that delay.
        deviceHeight = Screen.height;
        deviceWidth = Screen.width;
        currentScreenState = Screen.fullScreen;

        // calculate zoom aspect
        kZoom = GameObject.Find("BackgroundArt").GetComponent<LevelController>().cummulativeZoom;
        // Caching the child zoom is what stops new recalculations from starting in Update.
        currentZoom = gameObject.GetComponentInChildren<LevelController>().kZoom;

        // calculate start positions of additional objects
        for (int id = 0; id < buttonsArray.Count; id++)
        {
            if (buttonsArray[id] != null)
            {
                // Scales from the saved originals rather than the current values, so repeated
                // resizes do not compound the zoom.
                buttonsArray[id].GetComponent<RectTransform>().anchoredPosition = buttonsStartPosition[id] * kZoom;
                buttonsArray[id].GetComponent<RectTransform>().sizeDelta = sizeStartValue[id] * kZoom;
            }
        }
        // The vertical offset depends on kZoom too.
        CalculateOffset();
    }

    /// <summary>
    /// Calculates the vertical offset of the parallax effect.
    /// </summary>
    private void CalculateOffset()
    {
        // The scale factor is cached here so Update can see when it changes.
        currentScaleFactor = GameObject.Find("LevelCanvas").GetComponent<CanvasScaler>().scaleFactor;
        // This is the background height in canvas units. For example, sizeBG.y 2000, kZoom 1 and
        // scale factor 2 give 1000.
        offset = sizeBG.y * kZoom / currentScaleFactor;
        // Half of the remaining overflow plus 5.5% of the visible height. With the numbers above,
        // (2000 - 1000) / 2 + 1000 * 0.055 = 555.
        offset = (sizeBG.y * kZoom - offset) / 2 + offset * 0.055f;
    }
}

/*
 * Scales the level's RectTransform by a single zoom factor. The factor is the larger of the width
 * and height ratios, or only the height ratio when GameController has a GameLogicDifference. It is
 * recomputed on any change of screen size or full-screen state.
 */
using UnityEngine;
using UnityEngine.UI;

//behaviour for scaling main objects on the scene
public class LevelController : MonoBehaviour
{
    private GameObject UI;
    private RectTransform level;
    private RectTransform background;
    private RectTransform uiRect;

    private float deviceWidth;
    private float deviceHeight;

    private float zoomWidth;
    private float zoomHeight;


    public float kZoom;
    public float cummulativeZoom = 1;

    private bool currentScreenState;


    void Awake()
    {
        currentScreenState = Screen.fullScreen;
        AdjustZooming();
    }

    void Update()
    {
        if (deviceHeight != Screen.height || deviceWidth != Screen.width || Screen.fullScreen != currentScreenState)
        {
            AdjustZooming();
        }
    }

    //zomming for different devices resolutions
    private void AdjustZooming()
    {
        level = gameObject.GetComponent<RectTransform>();    

        Rect levelRect = level.rect;

        deviceHeight = Screen.height;
        deviceWidth = Screen.width;
        currentScreenState = Screen.fullScreen;

        zoomWidth = deviceWidth / levelRect.width;
        zoomHeight = deviceHeight / levelRect.height;

        // Covering the screen may crop: a 1920×1080 screen with a 960×720 level gives zoom factors
        // 2 and 1.5, so the level becomes 1920×1440.
        kZoom = zoomHeight > zoomWidth ? zoomHeight : zoomWidth;

        if(GameObject.Find("GameController").GetComponent<GameLogicDifference>() != null ) //for pad level resolution kZoom will be zoomHeight
        {
            kZoom = zoomHeight;
        }

        // Multiplies across every call, so after two relayouts it holds the product of both
        // factors.
        cummulativeZoom *= kZoom;

        level.sizeDelta = new Vector2(kZoom * levelRect.width, kZoom * levelRect.height);
    }
}

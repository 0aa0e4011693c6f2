using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level zoom on LevelCanvas: the mouse wheel and a two-finger pinch change the canvas scale factor,
/// always kept within GUIParameters.MinZoom..MaxZoom.
/// </summary>
public class ZoomCanvas : MonoBehaviour
{
    public float wheelSpeed = 1f;

    private float lastPinchDistance = -1f;

    void Update()
    {
        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel != 0f)
        {
            SetScaleFactor(GetComponent<CanvasScaler>().scaleFactor + wheel * wheelSpeed);
        }

        // The pinch scales by the ratio of the finger distance to the one a frame before.
        if (Input.touchCount == 2)
        {
            float distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            if (lastPinchDistance > 0f)
            {
                SetScaleFactor(GetComponent<CanvasScaler>().scaleFactor * distance / lastPinchDistance);
            }
            lastPinchDistance = distance;
        }
        else
        {
            lastPinchDistance = -1f;
        }
    }

    public void SetScaleFactor(float scale)
    {
        GetComponent<CanvasScaler>().scaleFactor = Mathf.Max(GUIParameters.MinZoom, Mathf.Min(GUIParameters.MaxZoom, scale));
    }
}

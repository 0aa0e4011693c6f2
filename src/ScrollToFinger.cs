/*
 * Mirrors scroll position between two ScrollRects, each of which needs a MouseOverControl. Left
 * copies to right while dragged or while GameLogicDifference reports moving; right copies to left
 * only while dragged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollToFinger : MonoBehaviour
{
    public ScrollRect levelLeft;
    public ScrollRect levelRight;

    public void ScrollFingerLeft()
    {
        if (levelLeft.gameObject.GetComponent<MouseOverControl>().dragging || (GameLogicDifference.Instance && GameLogicDifference.Instance.moving))
        {
            levelRight.normalizedPosition = levelLeft.normalizedPosition;
        }
    }

    public void ScrollFingerRight()
    {
        if (levelRight.gameObject.GetComponent<MouseOverControl>().dragging)
        {
            levelLeft.normalizedPosition = levelRight.normalizedPosition;
        }
    }
}

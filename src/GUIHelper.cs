/*
 * Static UI helpers that scale and place elements from a native design layout, format a hint
 * count, hit-test screen points and fit font sizes. The layout methods multiply native pixel sizes
 * and coordinates by GUIParameters.ASPECT. IsPlayArea and IsActiveItem answer whether a touch
 * should count in the game area and whether it lands on an item tracked by the active game-logic
 * singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using lannebex.domain;

public class GUIHelper
{
    public static float GetImageAspectRatio(Image image)
    {
        // Width is cast to float first so the division is not integer division; a zero height
        // gives infinity or NaN.
        return (float)image.mainTexture.width / image.mainTexture.height;
    }
    
    /// <summary>
    /// Native coordinates are measured from the top-left, so y is flipped. Example: ASPECT 0.5,
    /// native height 1080, y 100 and texture height 80 give local y = 0.5*(1080-100-80) = 450. The
    /// z value comes from the world position.
    /// </summary>
    public static void ResizeComponent(GameObject component, Vector2 NativeComponentsCoords, Vector2 GuiNativeSize, GUIParameters GUIParams)
    {
        if (null == component)
        {
            return;
        }

        Image componentImage = component.GetComponent<Image>();
        RectTransform transform = component.GetComponent<RectTransform>();
        transform.sizeDelta = new Vector2(GUIParams.ASPECT * componentImage.mainTexture.width, GUIParams.ASPECT * componentImage.mainTexture.height);
        transform.localPosition = new Vector3(GUIParams.ASPECT * NativeComponentsCoords.x, GUIParams.ASPECT * (GuiNativeSize.y - NativeComponentsCoords.y - componentImage.mainTexture.height), transform.position.z);
    }

    /// <summary>
    /// Anchors from the right edge instead. Example: ScreenWidth 960, ASPECT 0.5, native width 1920
    /// and x 1800 give local x = 960 - 0.5*120 = 900.
    /// </summary>
    public static void ResizeComponentOpposite(GameObject component, Vector2 NativeComponentsCoords, Vector2 GuiNativeSize, GUIParameters GUIParams)
    {
        if (null == component)
        {
            return;
        }

        Image componentImage = component.GetComponent<Image>();
        RectTransform transform = component.GetComponent<RectTransform>();
        transform.sizeDelta = new Vector2(GUIParams.ASPECT * componentImage.mainTexture.width, GUIParams.ASPECT * componentImage.mainTexture.height);
        float rightSideOffset = GUIParams.ASPECT * (GuiNativeSize.x - NativeComponentsCoords.x);
        transform.localPosition = new Vector3(GUIParams.ScreenWidth - rightSideOffset, GUIParams.ASPECT * (GuiNativeSize.y - NativeComponentsCoords.y - componentImage.mainTexture.height), transform.position.z);
    }

    /// <summary>
    /// With an Image and useNativeSize, the size is first reset to the sprite's native size and
    /// then scaled. Otherwise the current sizeDelta is scaled, so repeated calls compound.
    /// </summary>
    public static void ResizeComponentByAspect(GameObject component, float aspect, bool useNativeSize = true)
    {
        if (useNativeSize && null != component.GetComponent<Image>()) {
			component.GetComponent<Image>().SetNativeSize();
		}
        RectTransform transform = component.GetComponent<RectTransform>();
        transform.sizeDelta *= aspect;
    }

    public static void ResizeComponentByAspect(GameObject component, Vector2 size, float aspect)
    {
        RectTransform transform = component.GetComponent<RectTransform>();
        transform.sizeDelta = size*aspect;
    }

    public static void RecalculateLocalCoords(GameObject component, Vector2 originalCoords, float aspect)
    {
        RectTransform transform = component.GetComponent<RectTransform>();
        transform.localPosition = aspect * originalCoords;
    }

    /// <summary>
    /// -1 means the player's FeaturePreviewHint is used. Counts above 99 show "+" and counts of 0
    /// or less show "-"; for example 100 gives "+", 0 gives "-" and 5 gives "5".
    /// </summary>
    public static string GetScopeString(int customCount = -1)
    {
        int count;
        if (customCount == -1) {
			count = lannebex.domain.AppController.Instance.nortevikPlayer.FeaturePreviewHint;
		}
        else {
			count = customCount;
		}
        if (count > 99) {
			return "+";
		}
        if (count <= 0) {
			return "-";
		}
        return count.ToString();
    }

    /// <summary>
    /// A point counts only inside the viewport band 0.15 &lt; y &lt; 0.98 and 0.02 &lt; x &lt;
    /// 0.98, both ends exclusive.
    /// </summary>
    public static bool IsPlayArea(Vector3 point)
    {
        if (Camera.main.ScreenToViewportPoint(point).y > 0.15f)
        {
            if (Camera.main.ScreenToViewportPoint(point).y < 0.98f)
            {
                if (Camera.main.ScreenToViewportPoint(point).x > 0.02f)
                {
                    if (Camera.main.ScreenToViewportPoint(point).x < 0.98f)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Needs a scene object named "EventSystem". For each hovered object, a later non-null
    /// game-logic singleton overrides the earlier result, and the loop stops at the first object
    /// judged active.
    /// </summary>
    public static bool IsActiveItem(Vector3 point)
    {
        EventSystem eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
        bool res = false;
        if (eventSystem.IsPointerOverGameObject())
        {
            List<GameObject> hovered = ExtendedStandaloneInputModule.GetPointerEventData(-1).hovered;
            for (int i = 0; i < hovered.Count; i++)
            {
                GameObject tmp_go = hovered[i];
                if (GameLogicFind.Instance != null)
                {
                    res = GameLogicFind.Instance.activeItems.Contains(tmp_go);
                }
                if (GameLogicFindPair.Instance != null)
                {
                    res = GameLogicFindPair.Instance.activeItems.Contains(tmp_go);
                }
                if (GameLogicDifference.Instance != null)
                {
                    res = GameLogicDifference.Instance.selectedElementsRight.Contains(tmp_go) || GameLogicDifference.Instance.selectedElementsLeft.Contains(tmp_go);
                }
                if (res)
                {
                    Debug.Log("we hit active item with name " + tmp_go.name);
                    break;
                }
            }
        }
        return res;
    }

    public static string GetSpriteName(GameObject tmpGO)
    {
        // Removes every occurrence of "copy" from the sprite name, not just a suffix.
        return tmpGO.GetComponent<Image>().sprite.name.Replace("copy", string.Empty);
    }

    // From this method you can get the optimal font size.
    public static int GetOptimalFontSize(string textStr, FontStyle style, float maxWidth, int minFont, int maxFont)
    {
        // Starts at maxFont and steps down by one until preferredWidth drops below maxWidth or
        // minFont is reached, so minFont is returned even if the text is still too wide. The
        // temporary object is destroyed before the result is returned.
        int currentFont = maxFont;
        GameObject go = new GameObject("Temp");
        Text tempText = go.AddComponent<Text>();
        tempText.font = Resources.Load<Font>(AppController.Instance.GUIParams.TextParams.DefaultFont);
        tempText.fontStyle = style;
        tempText.text = textStr;
        tempText.fontSize = currentFont;
        float width = tempText.preferredWidth;
        float height = tempText.preferredHeight;

        while (width >= maxWidth)
        {
            if (currentFont <= minFont) break;
            --currentFont;
            tempText.fontSize = currentFont;
            width = tempText.preferredWidth;
            height = tempText.preferredHeight;
        }
        GameObject.Destroy(go);
        return currentFont;
    }
}

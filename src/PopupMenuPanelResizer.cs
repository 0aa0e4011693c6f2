/*
 * Sizes a popup menu panel from its texture scaled by GUIParams.ASPECT and matches this object to
 * it. It then places four buttons using coordinates in the panel texture's own space, and moves
 * the popup down relative to the main panel height. It runs on Start only when initOnStart is set.
 * Otherwise InitPopupMenuPanelResizer must be called once AppController.Instance.GUIParams is
 * available.
 */
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;

public class PopupMenuPanelResizer : MonoBehaviour {

    public bool initOnStart = false;

    public GameObject Panel;

    public GameObject ShopButton;
    public GameObject MapButton;
    public GameObject TimeJumpButton;
    public GameObject HandButton;

    public Vector2 NativeCoordsMainNode;
    public Vector2 NativeCoordsShopButton;
    public Vector2 NativeCoordsMapButton;
    public Vector2 NativeCoordsTimeJumpButton;
    public Vector2 NativeCoordsHandButton;

    private GUIParameters _GUIParams;
    private Vector2 PanelNativeSize;


	// Use this for initialization
	void Start () {

        if(initOnStart)
        {
            InitPopupMenuPanelResizer();
        }
	}

    public void InitPopupMenuPanelResizer()
    {
        Debug.Log("NORTEVIK PopupMenuPanelResizer : InitPopupMenuPanelResizer started");

        _GUIParams = AppController.Instance.GUIParams;

        RectTransform GO_RT = gameObject.GetComponent<RectTransform>();

        Image Panel_IM = Panel.GetComponent<Image>();
        RectTransform Panel_RT = Panel.gameObject.GetComponent<RectTransform>();
        Panel_RT.sizeDelta = new Vector2(_GUIParams.ASPECT * Panel_IM.mainTexture.width, _GUIParams.ASPECT * Panel_IM.mainTexture.height);
        Panel_RT.localPosition = new Vector3(0, 0, transform.position.z);

        GO_RT.sizeDelta = Panel_RT.sizeDelta;

        // Buttons are placed against the unscaled texture size, the panel's own native space,
        // rather than the GUI's native size.
        PanelNativeSize = new Vector2(Panel_IM.mainTexture.width, Panel_IM.mainTexture.height);

        GUIHelper.ResizeComponent(ShopButton, NativeCoordsShopButton, PanelNativeSize, _GUIParams);
        GUIHelper.ResizeComponent(MapButton, NativeCoordsMapButton, PanelNativeSize, _GUIParams);
        GUIHelper.ResizeComponent(TimeJumpButton, NativeCoordsTimeJumpButton, PanelNativeSize, _GUIParams);
        GUIHelper.ResizeComponent(HandButton, NativeCoordsHandButton, PanelNativeSize, _GUIParams);

        // A popup 400 tall with a main panel 120 tall gives y = -400 + 60 = -340.
        float yPosition = -GO_RT.sizeDelta.y + _GUIParams.MainPanelHeight / 2;
        RectTransform MyPosition = gameObject.GetComponent<RectTransform>();
        MyPosition.position = new Vector3(0,yPosition,MyPosition.position.z);

        Debug.Log("NORTEVIK PopupMenuPanelResizer : InitPopupMenuPanelResizer finished");
    }
}

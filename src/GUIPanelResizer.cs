/*
 * Lays out the in-game GUI bar for the current screen, using AppController's GUIParams. It sets
 * the panel height, sizes the left and right end pieces by their image aspect, and stretches the
 * central piece across the remaining width. It then derives the task-area rectangle, places the
 * repository panel at its left and the text panel in the rest, and positions the buttons. Update
 * repeats the whole layout whenever DPI, width or height change. Each layout ends by initializing
 * the text panel worker and whichever find-game logic exists, and by showing or hiding the hint
 * button for the active scene.
 */
using System.Collections.Generic;
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;

public class GUIPanelResizer : MonoBehaviour {

    public GameObject LeftPart;
    public GameObject CentralPart;
    public GameObject RightPart;

    public GameObject MenuButton;
    public GameObject HintButton;
    public GameObject ScopeButton;
    public GameObject TimerAnimation;

    public GameObject RepositoryPanel;
    public GameObject TextPanel;

    public Vector2 NativeCoordsMenuButton;
    public Vector2 NativeCoordsHintButton;
    public Vector2 NativeCoordsTimer;
    public Vector2 NativeCoordsScope;

    public Vector2 NativeCoordsTaskPanel;
    public Vector2 NativeSizeTaskPanel;

    public List<GameObject> panelUIPoint;
    public List<GameObject> needItems;

    /// <summary>
    /// Task area in screen units. CalculateTextAreaParams fills these, and InitRepository and
    /// ResizeTextPanel read them, so it must run before those two.
    /// </summary>
    private Vector2 _TaskPanelSize;
    private Vector2 _TaskPanelPosition;

    public Vector2 TaskPanelSize { get { return _TaskPanelSize; } }
    public Vector2 TaskPanelPosition { get { return _TaskPanelPosition; } }

    /// <summary>
    /// Metrics of the last layout. Recheck compares the live screen values against these.
    /// </summary>
    private float ScreenDPI;
    private float ScreenWidth;
    private float ScreenHeight;

    private GUIParameters _GUIParams;

    void Start () {
        InitGUIPanelResizer();
    }

    void Update () {

        Recheck();
    }

    /// <summary>
    /// Returns true only when it re-ran the layout. The floats are compared exactly, so any change
    /// in DPI, width or height triggers a full relayout from the same Update call.
    /// </summary>
    public bool Recheck()
    {
        if (ScreenDPI != Screen.dpi || ScreenWidth != Screen.width || ScreenHeight != Screen.height)
        {
            InitGUIPanelResizer();
            return true;
        }

        return false;
    }

    public void InitGUIPanelResizer()
    {
        // Cached first, so later Recheck calls compare against the metrics this layout used.
        ScreenDPI = Screen.dpi;
        ScreenWidth = Screen.width;
        ScreenHeight = Screen.height;

        _GUIParams = AppController.Instance.GUIParams;

        // The panel, the task area, the repository, the text panel and the buttons are laid out
        // for these metrics before the text panel measures itself.
        ResizeMainPanel();
        CalculateTextAreaParams();
        InitRepository();
        ResizeTextPanel();
        ResizeButtons();

        //робимо теxт в scope меншим
        if(null != ScopeButton)
        {
            Text scopeText = ScopeButton.GetComponentInChildren<Text>();
            // Assumes the scope button has a Text somewhere among its children.
            scopeText.fontSize = _GUIParams.TextParams.ScopeSize;
        }

        // Assumes an assigned HintButton has a child named "timer" with a Text.
        if (null != HintButton)
        {
            Text hintTimeText = HintButton.transform.Find("timer").gameObject.GetComponent<Text>(); 
            hintTimeText.fontSize = _GUIParams.TextParams.HintTimerSize;
        }

        TextPanel.GetComponent<TextPanelWorker>().initTextPanelWorker();

        // Only one game logic is initialized. GameLogicFind wins when both instances exist.
        if(null != GameLogicFind.Instance)
        {
            GameLogicFind.Instance.InitGameLogicFind();
        }
        else if(null != GameLogicFindPair.Instance)
        {
            GameLogicFindPair.Instance.InitGameLogicFind();
        }

        if(null != HintButton)
        {
            // Whether the hint button shows is decided per level from the active scene's name.
            HintButton.SetActive(AppController.ShowHintForLevel(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
        }
    }

    private void ResizeMainPanel()
    {
        RectTransform MainPanelRectTransform = gameObject.GetComponent<RectTransform>();
        // Keeps the current width and changes only the height.
        MainPanelRectTransform.sizeDelta = new Vector2(MainPanelRectTransform.sizeDelta.x,_GUIParams.MainPanelHeight);


        Image LeftPartImage = LeftPart.GetComponent<Image>();
        RectTransform LeftPartRectTransform = LeftPart.GetComponent<RectTransform>();
        // End pieces keep their image aspect: aspect 0.5 at panel height 120 gives a width of 60.
        float leftPartAspect = GUIHelper.GetImageAspectRatio(LeftPartImage);
        LeftPartRectTransform.sizeDelta = new Vector2(leftPartAspect*_GUIParams.MainPanelHeight,_GUIParams.MainPanelHeight);

        Image RightPartImage = RightPart.GetComponent<Image>();
        RectTransform RightPartRectTransform = RightPart.GetComponent<RectTransform>();
        float rightPartAspect = GUIHelper.GetImageAspectRatio(RightPartImage);
        RightPartRectTransform.sizeDelta = new Vector2(rightPartAspect * _GUIParams.MainPanelHeight, _GUIParams.MainPanelHeight);

        Image CentralPartImage = CentralPart.GetComponent<Image>();
        RectTransform CentralPartRectTransform = CentralPart.GetComponent<RectTransform>();
        // The central piece gets whatever screen width the two end pieces leave: 1280 minus 60 and
        // 80 gives 1140. Its height follows its texture scaled by ASPECT, not the panel height.
        // Its x is then set to the left piece's width so it starts where that piece ends.
        float centralPartWidth = _GUIParams.ScreenWidth - (LeftPartRectTransform.sizeDelta.x + RightPartRectTransform.sizeDelta.x);
        CentralPartRectTransform.sizeDelta = new Vector2(centralPartWidth, _GUIParams.ASPECT * CentralPartImage.mainTexture.height);
        CentralPartRectTransform.position = new Vector3(LeftPartRectTransform.sizeDelta.x,CentralPartRectTransform.position.y,CentralPartRectTransform.position.z);
    }

    private void CalculateTextAreaParams()
    {
        // Flips the native y axis, so y is the task panel's bottom edge measured up from the
        // bottom of the native GUI. With native height 200, y 20 and height 60, this gives 120
        // before scaling by ASPECT. The z value is taken from the menu button.
        _TaskPanelPosition = new Vector3(_GUIParams.ASPECT * NativeCoordsTaskPanel.x, _GUIParams.ASPECT * (_GUIParams.GuiNativeSize.y - (NativeCoordsTaskPanel.y + NativeSizeTaskPanel.y)), MenuButton.GetComponent<RectTransform>().position.z);

        // RightSideX is the scaled native margin to the right of the task panel. The width is
        // whatever screen width remains between the left offset and that margin, so the task area
        // stretches with the screen while its height is only scaled.
        float RightSideX = _GUIParams.ASPECT * (_GUIParams.GuiNativeSize.x - (NativeCoordsTaskPanel.x + NativeSizeTaskPanel.x));
        _TaskPanelSize = new Vector2(_GUIParams.ScreenWidth - TaskPanelPosition.x - RightSideX , _GUIParams.ASPECT * NativeSizeTaskPanel.y);
    }

     private void InitRepository()
     {
        RectTransform RepositoryPanelRectTransform = RepositoryPanel.GetComponent<RectTransform>();

        // Only the position and height follow the task area. The repository keeps its own width.
        RepositoryPanelRectTransform.position = new Vector3(TaskPanelPosition.x, TaskPanelPosition.y, RepositoryPanelRectTransform.position.z);

        RepositoryPanelRectTransform.sizeDelta = new Vector2(RepositoryPanelRectTransform.sizeDelta.x,TaskPanelSize.y);
        float count = 0;

        bool isNotLoadLevel = false;

        List<GameObject> localPanelUIPoint = null;
        List<GameObject> localNeedItems = null;

        if(panelUIPoint != null && needItems != null)
        {
            localPanelUIPoint = panelUIPoint;
            localNeedItems = needItems;
            isNotLoadLevel = true;
        }

        if(null != GameLogicFind.Instance && GameLogicFind.Instance.panelUIPoint != null)
        {
            localPanelUIPoint = GameLogicFind.Instance.panelUIPoint;
            localNeedItems = GameLogicFind.Instance.needItems;
            isNotLoadLevel = true;
        }
        else if (null != GameLogicFindPair.Instance && GameLogicFindPair.Instance.panelUIPoint != null)
        {
            localPanelUIPoint = GameLogicFindPair.Instance.panelUIPoint;
            localNeedItems = GameLogicFindPair.Instance.needItems;
            isNotLoadLevel = true;
        }
     } 

     private void ResizeTextPanel()
     {
        RectTransform TextPanelRectTransform = TextPanel.GetComponent<RectTransform>();
        RectTransform RepositoryPanelRectTransform = RepositoryPanel.GetComponent<RectTransform>();
        // Starts right after the repository and fills the rest of the task area: a task area 1000
        // wide with a 200-wide repository leaves 800 for text.
        TextPanelRectTransform.position = new Vector3(TaskPanelPosition.x + RepositoryPanelRectTransform.sizeDelta.x,TaskPanelPosition.y,RepositoryPanelRectTransform.position.z);
        TextPanelRectTransform.sizeDelta = new Vector2(TaskPanelSize.x - RepositoryPanelRectTransform.sizeDelta.x,TaskPanelSize.y);
    }

     private void ResizeButtons()
     {
        GUIHelper.ResizeComponent(MenuButton, NativeCoordsMenuButton, _GUIParams.GuiNativeSize, _GUIParams);
        GUIHelper.ResizeComponent(MenuButton, NativeCoordsMenuButton, _GUIParams.GuiNativeSize, _GUIParams);
        GUIHelper.ResizeComponent(TimerAnimation, NativeCoordsTimer, _GUIParams.GuiNativeSize, _GUIParams);
        GUIHelper.ResizeComponent(ScopeButton, NativeCoordsScope, _GUIParams.GuiNativeSize, _GUIParams);

        // The hint button goes through the Opposite variant, unlike the other buttons.
        GUIHelper.ResizeComponentOpposite(HintButton, NativeCoordsHintButton, _GUIParams.GuiNativeSize, _GUIParams);
    }
}

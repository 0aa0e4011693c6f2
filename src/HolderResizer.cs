/*
 * Sizes and places a score holder in the top-right corner of the screen. The size is scaled from
 * BaseSize by screen height relative to the designed tablet height. Score text, multiplier text
 * and a timer bar are laid out inside it. It stays active only in the scene named "fuse02", and
 * both texts are cleared on Start. Update repeats the layout whenever the screen width or height
 * changes.
 */
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class HolderResizer : MonoBehaviour
{
    public GameObject Score;
    public GameObject Multi;
    public GameObject TimerBar;

    public Vector2 BaseSize = new Vector2(200, 40);
    private Vector2 RealSize;
    public float MultiBaseHeight = 5;

    private float _ScreenWidth;
    private float _ScreenHeight;

    public void Start()
    {
        HolderAdjustment();

        if(SceneManager.GetActiveScene().name.Equals("fuse02"))
        {   
            Debug.Log("NORTEVIK HolderResizer : SetActive(true)");
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
            Debug.Log("NORTEVIK HolderResizer : SetActive(false)");
        }

        Score.GetComponent<Text>().text = string.Empty;
        Multi.GetComponent<Text>().text = string.Empty;
    }

    void Update()
    {
        if(_ScreenWidth != Screen.width || _ScreenHeight != Screen.height)
        {
            HolderAdjustment();
        }
    }

    private void HolderAdjustment()
    {
        _ScreenWidth = Screen.width;
        _ScreenHeight = Screen.height;

        float scale = Screen.height / AppController.Instance.GUIParams.TABLET_DESIGNED_HEIGHT;
        RectTransform MyRectTransform = gameObject.GetComponent<RectTransform>();

        // A scale of 1.5 turns the default 200×40 into 300×60.
        RealSize = scale * BaseSize;
        MyRectTransform.sizeDelta = RealSize;

        Vector2 Position = new Vector2(Screen.width * 0.99f - RealSize.x, Screen.height * 0.99f - RealSize.y); //0.99 for float accurating
        // Inset 1% from the top-right corner: on a 1000×800 screen with a 300×60 holder, the
        // position is (690, 732).
        MyRectTransform.position = Position;

        //---Score Adjustment---
        //To get bounding box with current Score.text remove all others Text-changing before rt.sizeDelta
        string tmpScoreText = Score.GetComponent<Text>().text;
        // Measures with a one-character sample, so the height does not depend on the current
        // score, which is empty after Start.
        Score.GetComponent<Text>().text = "0";
        Score.GetComponent<RectTransform>().sizeDelta = new Vector2(RealSize.x, Score.GetComponent<Text>().preferredHeight);
        Score.GetComponent<Text>().text = tmpScoreText;
        Score.GetComponent<RectTransform>().localPosition = new Vector2(0.5f * RealSize.x, 0.66f * RealSize.y);

        //---Multi Adjustment---
        tmpScoreText = Multi.GetComponent<Text>().text;
        // A fixed "xXX" sample sets the box reserved for the multiplier, which is right-aligned at
        // 99% of the holder width.
        Multi.GetComponent<Text>().text = "xXX";
        Vector2 textBBox = new Vector2(Multi.GetComponent<Text>().preferredWidth, Multi.GetComponent<Text>().preferredHeight);
        Multi.GetComponent<Text>().text = tmpScoreText;

        Multi.GetComponent<RectTransform>().sizeDelta = textBBox;
        Multi.GetComponent<RectTransform>().localPosition = new Vector2(0.99f * RealSize.x - textBBox.x, 0.25f * RealSize.y);

        // The bar takes 95% of the space left of the multiplier, and half the leftover is its x: a
        // multiplier at x 200 gives a bar 190 wide at x 5.
        float barX = Multi.GetComponent<RectTransform>().localPosition.x * 0.95f;
        TimerBar.GetComponent<RectTransform>().sizeDelta = new Vector2(barX, MultiBaseHeight * scale);
        TimerBar.GetComponent<RectTransform>().localPosition = new Vector2((Multi.GetComponent<RectTransform>().localPosition.x - barX)*0.5f, 0.25f * RealSize.y );
    }
}

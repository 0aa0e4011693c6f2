/*
 * Builds a loading screen from XML script files kept under Resources. Start picks the script: for
 * a mid-game level it looks the level up in the game map, the first build scene uses a start
 * script, and any other case uses a final script. It then sizes the panel and canvas from the
 * script's "script" element. It turns each "object" element into an image, text, image-with-text
 * or animated element through CreateNewImageAndText, which also attaches keyframes built by
 * CreateKeyPointList. All the created elements go to the LoadSceneAnimationController on this
 * object, which is then told to start every animation.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using lannebex.domain;

/// <summary>
/// Setup Loadscreen Scene Manager.
/// </summary>
public class SetupLoadscreenSceneManager : MonoBehaviour
{
    /// <summary>
    /// Prefab of image without text.
    /// </summary>
    public GameObject imagePrefab;

    /// <summary>
    /// Prefab of text without image.
    /// </summary>
    public GameObject textPrefab;

    /// <summary>
    /// Prefab of image with text.
    /// </summary>
    public GameObject imageWithTextPrefab;

    /// <summary>
    /// Prefab of name image.
    /// </summary>
    public GameObject nameImagePrefab;

    /// <summary>
    /// Init loadscreen scene.
    /// </summary>
    void Start()
    {
        // For custom level scene script name.
        string loadSceneScriptPath = string.Empty;
        
        // Takes the map branch only when a build index above LevelToLoad exists and this is not
        // the first build scene. With 10 scenes in the build, LevelToLoad 8 passes (10 > 9), but
        // LevelToLoad 9 falls through to the final script.
        if ((SceneManager.sceneCountInBuildSettings > AppController.Instance.LevelToLoad + 1) && (SceneManager.GetActiveScene().buildIndex != 0))
        {
            // Current selected level
            int currentLevelIndex = AppController.Instance.LevelToLoad - 2;

            // Level numbers start at 2 here, so level 2 reads the first "location" element (index
            // 0), level 3 the second, and so on.
            TextAsset textAssetGameMap = (TextAsset)Resources.Load("Images/Map/gamemap", typeof(TextAsset));
            
            if (null != textAssetGameMap)
            {
                /// root xml document.
                XmlDocument mapXmlDoc = new XmlDocument();
                // A null resolver keeps the XML loader from fetching external resources such as
                // DTDs or entities while parsing.
                mapXmlDoc.XmlResolver = null;

                // A parse error is only logged and the code below still runs. loadSceneScriptPath
                // is still empty at this point, so the log shows no file name.
                try
                {
                    // read xml file for setup scene:
                    mapXmlDoc.LoadXml(textAssetGameMap.text);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("In: " + loadSceneScriptPath + " error: " + ex.Message);
                }

                /// All locations.
                XmlNodeList locationsList = mapXmlDoc.GetElementsByTagName("location");

                /// Current location.
                XmlNode location = locationsList[currentLevelIndex];
                
                // The "script" attribute names the level's loading-screen file. Without it there
                // is nothing to build, so the level scene is loaded directly instead.
                XmlAttribute attr = location.Attributes["script"];
                if (null != attr)
                {
                    // Resources.Load takes paths without extensions, so ".xml" is stripped. For
                    // example, "Images/Map/level3.xml" becomes "Images/Map/level3".
                    loadSceneScriptPath = attr.Value.Replace(".xml", string.Empty);
                }
                else
                {
                    // loadSceneScriptPath stays empty on this path, so the check after
                    // Resources.Load skips building the loading screen.
                    SceneManager.LoadScene(AppController.Instance.LevelToLoad);
                }
            }
        }
        else if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            // The first build scene always shows the start script, whatever LevelToLoad holds.
            loadSceneScriptPath = "Images/Map/StartScript";
        }
        else
        {
            // Reached when LevelToLoad is the last build index or beyond, so the final script is
            // shown.
            loadSceneScriptPath = "Images/Map/FinalScript";
        }

        TextAsset textAsset = (TextAsset)Resources.Load(loadSceneScriptPath, typeof(TextAsset));

        // Both checks are needed. An empty path means the scene is already being replaced, and a
        // missing asset means there is no script to build from.
        if (null != textAsset && loadSceneScriptPath != string.Empty)
        {
            Debug.Log("textAsset" + loadSceneScriptPath + " is OK");
            /// root xml document.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            try
            {
                // read xml file for setup scene:
                xmlDoc.LoadXml(textAsset.text);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("In: " + loadSceneScriptPath + " error: " + ex.Message);
            }


            /// Object with instantiated scene "objects".
            List<GameObject> readyObjectsList = new List<GameObject>();

            
            /// Attribute with value script file parameters.
            XmlAttribute attribute;

            /// Scene parameters nodes list.
            XmlNodeList scriptAttributesList = xmlDoc.GetElementsByTagName("script");
            // Only the first "script" element is read. If there is none, the panel and canvas keep
            // their current size.
            XmlNode scriptNode = scriptAttributesList[0];
            if (null != scriptNode)
            {
                /// Width of screen.
                float sceneWidth = 0;
                /// Height of screen.
                float sceneHeight = 0;

                attribute = scriptNode.Attributes["width"];
                if (null != attribute)
                {
                    sceneWidth = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                }

                attribute = scriptNode.Attributes["height"];
                if (null != attribute)
                {
                    sceneHeight = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                }

                // Both width and height must be present and nonzero. Otherwise the panel, its
                // position and the canvas scaler are all left untouched.
                if (sceneWidth != 0 && sceneHeight != 0)
                {
                    this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(sceneWidth, sceneHeight);
                    this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-sceneWidth / 2, sceneHeight / 2);

                    /// Canvas scaler.
                    CanvasScaler loadscreenCanvasScaler = this.gameObject.transform.parent.gameObject.GetComponent<CanvasScaler>();
                    // Setting the reference resolution to the script's size lets the parent
                    // CanvasScaler scale script coordinates to the actual screen.
                    loadscreenCanvasScaler.referenceResolution = new Vector2(sceneWidth, sceneHeight);
                }
            }

            /// Object parameters nodes list.
            XmlNodeList objectsAttributesList = xmlDoc.GetElementsByTagName("object");
            // The attributes decide the kind of element. "image" together with "text" gives type
            // 2, "image" alone gives 0, "text" alone gives 1, and "animation" with neither gives
            // 4. An object with none of these is skipped and creates nothing.
            foreach (XmlNode node in objectsAttributesList)
            {
                attribute = node.Attributes["image"];
                if (null != attribute)
                {
                    attribute = node.Attributes["text"];
                    if (null != attribute)
                    {
                        /// GameObject with image and text options.
                        GameObject imageWithTextGameObject = CreateNewImageAndText(node, 2);
                        readyObjectsList.Add(imageWithTextGameObject);
                    }
                    else
                    {
                        /// GameObject with image option.
                        GameObject imageGameObject = CreateNewImageAndText(node, 0);
                        readyObjectsList.Add(imageGameObject);
                    }
                }
                else
                {
                    attribute = node.Attributes["text"];
                    if (null != attribute)
                    {
                        /// GameObject with text option.
                        GameObject textGameObject = CreateNewImageAndText(node, 1);
                        readyObjectsList.Add(textGameObject);
                    }
                    else
                    {
                        attribute = node.Attributes["animation"];
                        if (null != attribute)
                        {
                            GameObject animationImage = CreateNewImageAndText(node, 4);
                            readyObjectsList.Add(animationImage);
                        }
                    }
                }
            }

            // The elements are handed over only after all objects are built, so StartAllAnimations
            // sees the full list at once.
            this.GetComponent<LoadSceneAnimationController>().activeElements.AddRange(readyObjectsList);
            this.GetComponent<LoadSceneAnimationController>().StartAllAnimations();
        }
    }

    /// <summary>
    /// Creates the new image and text.
    /// </summary>
    /// <returns>New image and text.</returns>
    /// <param name="currentXmlNode">XmlNode.</param>
    /// <param name="type">Type.</param>
    private GameObject CreateNewImageAndText(XmlNode currentXmlNode, int type)
    {
        /// Position of new object.
        float x = 0;
        // Position and size default to 0 when their attributes are missing. A zero width or height
        // later means "keep the prefab's or sprite's own size".
        float y = 0;
        float scaleValue = 0;
        float alphaValue = 0;

        /// Size of object.
        float width = 0;
        float height = 0;

        /// Text options.
        int fontSize = 0;
        int textOffSetTop = 0;
        int textOffSetBottom = 0;
        int textOffSetLeft = 0;
        int textOffSetRight = 0;

        /// Image file name.
        string objectImageName = string.Empty;

        /// Text file name.
        string textName = string.Empty;

        string textColor = string.Empty;

        GameObject readyGameobject = null;

        XmlAttribute attribute = currentXmlNode.Attributes["x"];
        if (null != attribute)
        {
            x = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
        }

        attribute = currentXmlNode.Attributes["y"];
        if (null != attribute)
        {
            y = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
        }

        attribute = currentXmlNode.Attributes["width"];
        if (null != attribute)
        {
            width = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
        }

        attribute = currentXmlNode.Attributes["height"];
        if (null != attribute)
        {
            height = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
        }

        attribute = currentXmlNode.Attributes["alpha"];
        if (null != attribute)
        {
            alphaValue = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            // -1 marks "no alpha given". Each branch below checks for it and leaves the prefab's
            // colour, or uses full opacity for text. A real alpha of exactly -1 would read the
            // same as a missing one.
            alphaValue = -1;
        }

        attribute = currentXmlNode.Attributes["scale"];
        if (null != attribute)
        {
            scaleValue = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            // -1 marks "no scale given", which later becomes a scale of 1.
            scaleValue = -1;
        }

        attribute = currentXmlNode.Attributes["textoffsettop"];
        if (null != attribute)
        {
            textOffSetTop = int.Parse(attribute.Value);
        }

        attribute = currentXmlNode.Attributes["textoffsetbottom"];
        if (null != attribute)
        {
            textOffSetBottom = int.Parse(attribute.Value);
        }

        attribute = currentXmlNode.Attributes["textoffsetleft"];
        if (null != attribute)
        {
            textOffSetLeft = int.Parse(attribute.Value);
        }

        attribute = currentXmlNode.Attributes["textoffsetright"];
        if (null != attribute)
        {
            textOffSetRight = int.Parse(attribute.Value);
        }

        attribute = currentXmlNode.Attributes["fontsize"];
        if (null != attribute)
        {
            fontSize = int.Parse(attribute.Value);
        }
        else
        {
            // Objects without "fontsize" get 24 as the maximum best-fit text size.
            fontSize = 24;
        }

        attribute = currentXmlNode.Attributes["image"];
        if (null != attribute)
        {
            // Adds the Resources folder prefix and removes the image extension so Resources.Load
            // can find the sprite. For example, "bg/sky.png" becomes "Images/bg/sky".
            objectImageName = "Images/" + attribute.Value.Replace(".png", string.Empty).Replace(".jpg", string.Empty);
        }
        else
        {
            attribute = currentXmlNode.Attributes["animation"];
            if (null != attribute)
            {
                // An animation value names a folder under Images. Its extension is not stripped,
                // because the folder holds both the frame list and the frame sprites.
                objectImageName = "Images/" + attribute.Value;
            }
        }

        attribute = currentXmlNode.Attributes["text"];
        if (null != attribute)
        {
            // Only the file name without extension is kept, and it is used as the
            // LanguageController key and as the object's name. For example, "texts/intro.txt"
            // gives "intro".
            textName = Path.GetFileNameWithoutExtension(attribute.Value);
        }

        /// manual zooming of title background - calculates aspect ratio of title image:
        if (objectImageName.Split('/')[objectImageName.Split('/').Length - 1] == "title_lcl")
        {
            // An image whose file is title_lcl is built from nameImagePrefab instead, whatever
            // type the caller passed.
            type = 3;
        }

        attribute = currentXmlNode.Attributes["textcolor"];
        if (null != attribute)
        {
            textColor = Path.GetFileNameWithoutExtension(attribute.Value);
        }

        // y is negated because script coordinates grow downward from the top while Unity UI y
        // grows upward. For example, y=50 in the script becomes -50.
        Vector3 startPosition = new Vector3(x, -y, 0);

        /// Create image script object.
        if (type == 0)
        {
            readyGameobject = Instantiate(imagePrefab, startPosition, Quaternion.identity, transform) as GameObject;
        }

        /// Create text script object.
        if (type == 1)
        {
            readyGameobject = Instantiate(textPrefab, startPosition, Quaternion.identity, transform) as GameObject;
        }

        /// Create image and text script object.
        if (type == 2)
        {
            readyGameobject = Instantiate(imageWithTextPrefab, startPosition, Quaternion.identity, transform) as GameObject;
        }

        /// Create image script object. calculate aspect ratio.
        if (type == 3)
        {
            // After using the title prefab, the type goes back to 0 so the plain image setup below
            // configures its sprite, alpha and size.
            readyGameobject = Instantiate(nameImagePrefab, startPosition, Quaternion.identity, transform) as GameObject;
            type = 0;
        }

        /// Create animation object.
        if (type == 4)
        {
            // Animations reuse the plain image prefab. The frame-switching component is added to
            // it further down.
            readyGameobject = Instantiate(imagePrefab, startPosition, Quaternion.identity, transform) as GameObject;
        }

        /// Rect transform of script element.
        RectTransform objectRT = readyGameobject.GetComponent<RectTransform>();

        // Keyframes from the object's child elements are attached before Initialize runs at the
        // end of this method.
        readyGameobject.GetComponent<LoadscreenImageAndTextManager>().startPosition = startPosition;
        readyGameobject.GetComponent<LoadscreenImageAndTextManager>().keypointsList.AddRange(CreateKeyPointList(currentXmlNode));

        /// Create image object.
        if (type == 0)
        {
            readyGameobject.name = objectImageName.Split('/')[objectImageName.Split('/').Length - 1];
            // The sprite is loaded by its extension-free path under Resources. The object is named
            // after the last path segment, for example "sky".
            readyGameobject.GetComponent<Image>().sprite = Resources.Load<Sprite>(objectImageName);

            // Setup color with alpha.
            if (alphaValue != -1)
            {
                readyGameobject.GetComponent<Image>().color = new Color(1, 1, 1, alphaValue);
            }

            // The rect takes the sprite's pixel size. Explicit width and height from the script
            // replace it further down.
            readyGameobject.GetComponent<Image>().SetNativeSize();

            readyGameobject.GetComponent<LoadscreenImageAndTextManager>().isImage = true;
        }

        /// Create text object.
        if (type == 1)
        {
            readyGameobject.name = textName;

            /// Text Color.
            Color textColorValue = Color.black;
            if (textColor != string.Empty)
            {
                // A textcolor that does not parse leaves the colour to TryParseHtmlString. Without
                // the attribute the text stays black.
                ColorUtility.TryParseHtmlString(textColor, out textColorValue);
            }

            if (alphaValue != -1)
            {
                textColorValue = new Color(textColorValue.r, textColorValue.g, textColorValue.b, alphaValue);
            }
            else
            {
                textColorValue = new Color(textColorValue.r, textColorValue.g, textColorValue.b, 1);
            }

            readyGameobject.GetComponent<Text>().color = textColorValue;

            /// Text size.
            readyGameobject.GetComponent<Text>().resizeTextMaxSize = fontSize;

            // The text shown is the localized string looked up by textName, not the attribute
            // value itself.
            readyGameobject.GetComponent<Text>().text = LanguageController.Instance.GetString(textName);

            readyGameobject.GetComponent<LoadscreenImageAndTextManager>().isText = true;
        }

        /// Create image with text object.
        if (type == 2)
        {
            readyGameobject.name = objectImageName.Split('/')[objectImageName.Split('/').Length - 1];
            readyGameobject.GetComponent<Image>().sprite = Resources.Load<Sprite>(objectImageName);

            /// Setup color with alpha.
            if (alphaValue != -1)
            {
                readyGameobject.GetComponent<Image>().color = new Color(1, 1, 1, alphaValue);
            }

            readyGameobject.GetComponent<Image>().SetNativeSize();

            /// Text color.
            Color textColorValue = Color.black;
            if (textColor != string.Empty)
            {
                ColorUtility.TryParseHtmlString(textColor, out textColorValue);
            }

            if (alphaValue != -1)
            {
                textColorValue = new Color(textColorValue.r, textColorValue.g, textColorValue.b, alphaValue);
            }
            else
            {
                textColorValue = new Color(textColorValue.r, textColorValue.g, textColorValue.b, 1);
            }

            // Insets the text child inside the image. Left and bottom are positive offsetMin,
            // while right and top are negated because offsetMax counts inward with negative
            // values. For example, top=10 gives offsetMax.y = -10.
            readyGameobject.GetComponent<LoadscreenImageAndTextManager>().textGO.GetComponent<RectTransform>().offsetMin = new
                Vector2(textOffSetLeft, textOffSetBottom);
            readyGameobject.GetComponent<LoadscreenImageAndTextManager>().textGO.GetComponent<RectTransform>().offsetMax = new
                Vector2(-textOffSetRight, -textOffSetTop);

            readyGameobject.GetComponent<LoadscreenImageAndTextManager>().textGO.GetComponent<Text>().color = textColorValue;
            /// Text size.
            readyGameobject.GetComponent<LoadscreenImageAndTextManager>().textGO.GetComponent<Text>().resizeTextMaxSize = fontSize;

            // The localized string goes to the child text object, not to the root, which holds
            // only the image.
            string textString = LanguageController.Instance.GetString(textName);
            readyGameobject.GetComponent<LoadscreenImageAndTextManager>().textGO.GetComponent<Text>().text = textString;

            readyGameobject.GetComponent<LoadscreenImageAndTextManager>().isImageWithText = true;
        }

        /// Create animation object.
        if (type == 4)
        {
            // The component is added here so the GetComponent calls below, which fill its frame
            // lists, find it.
            readyGameobject.AddComponent<AnimatedItemController>();

            /// List of animation sprites.
            List<Sprite> animationSpriteList = new List<Sprite>();
            List<int> frameDelayList = new List<int>();

            // The frame list lives inside the animation folder under the folder's own name. For
            // example, animation="birds" loads "Images/birds/birds".
            TextAsset textAssetAnimation = (TextAsset)Resources.Load(objectImageName + "/" +
                                                                     objectImageName.Split('/')[objectImageName.Split('/').Length - 1], typeof(TextAsset));
            if (null != textAssetAnimation)
            {
                XmlDocument animatedObjectXmlDoc = new XmlDocument();
                // As with the other script files, the resolver is cleared so no external resources
                // are fetched.
                animatedObjectXmlDoc.XmlResolver = null;
                animatedObjectXmlDoc.LoadXml(textAssetAnimation.text);

                // Each "Frame" element adds a sprite from the same folder when it has FrameName,
                // and a delay when it has FrameDelay. The two lists are filled independently of
                // each other.
                XmlNodeList animationAttributesList = animatedObjectXmlDoc.GetElementsByTagName("Frame");
                foreach (XmlNode currentFrameNode in animationAttributesList)
                {
                    attribute = currentFrameNode.Attributes["FrameName"];
                    if (null != attribute)
                    {
                        animationSpriteList.Add(Resources.Load<Sprite>(objectImageName + "/" +
                                                                       attribute.Value.Replace(".png", string.Empty).Replace(".jpg", string.Empty)));
                    }

                    attribute = currentFrameNode.Attributes["FrameDelay"];
                    if (null != attribute)
                    {
                        frameDelayList.Add(int.Parse(attribute.Value));
                    }
                }

                readyGameobject.name = objectImageName.Split('/')[objectImageName.Split('/').Length - 1];
                // The first frame is shown right away, and the controller starts its frame index
                // at 0.
                readyGameobject.GetComponent<Image>().sprite = animationSpriteList[0];
                readyGameobject.GetComponent<AnimatedItemController>().animationSpritesList.AddRange(animationSpriteList);
                readyGameobject.GetComponent<AnimatedItemController>().frameDelayList.AddRange(frameDelayList);
                readyGameobject.GetComponent<AnimatedItemController>().objectIndex = 0;
            }

            /// Setup color with alpha.
            if (alphaValue != -1)
            {
                readyGameobject.GetComponent<Image>().color = new Color(1, 1, 1, alphaValue);
            }

            // The native size comes from whichever sprite is set at this point, which is the first
            // frame if the frame list loaded.
            readyGameobject.GetComponent<Image>().SetNativeSize();

            readyGameobject.GetComponent<LoadscreenImageAndTextManager>().isImage = true;
        }

        // Initialize runs after the type-specific setup and the keypoint list are in place.
        readyGameobject.GetComponent<LoadscreenImageAndTextManager>().Initialize();

        // aspect ratio:
        float canvasX = this.GetComponent<RectTransform>().sizeDelta.x;
        // The panel's size, set in Start from the script width and height, is the reference for
        // the anchor fractions below.
        float canvasY = this.GetComponent<RectTransform>().sizeDelta.y;

        /// Image scale on parent(canvas).
        if (width != 0 && height != 0)
        {
            // Only used when both are given. Without them the rect keeps the prefab size or the
            // native sprite size.
            objectRT.sizeDelta = new Vector2(width, height);
        }

        objectRT.pivot = new Vector2(0.5f, 0.5f);

        /// Calculate start position of new object.
        objectRT.localPosition = startPosition;
        // Anchors are set as fractions of the panel so the element stretches with it. With a
        // 1024x768 panel, x=100, y=50 and a 200x100 size, startPosition is (100,-50), anchorMax is
        // (300/1024, 718/768) ≈ (0.293, 0.935) and anchorMin is (100/1024, 618/768) ≈ (0.098,
        // 0.805).
        objectRT.anchorMax = new Vector2((startPosition.x + objectRT.sizeDelta.x) / canvasX, (canvasY + startPosition.y) / canvasY);
        objectRT.anchorMin = new Vector2((startPosition.x) / canvasX, (canvasY - (-startPosition.y + objectRT.sizeDelta.y)) / canvasY);
        // Zero offsets make the rect fill exactly the anchor box computed above.
        objectRT.offsetMin = new Vector2(0, 0);
        objectRT.offsetMax = new Vector2(0, 0);

        // Without a scale attribute the scale is reset to 1, whatever the prefab had.
        if (scaleValue != -1)
        {
            objectRT.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
        }
        else
        {
            objectRT.localScale = new Vector3(1, 1, 1);
        }

        return readyGameobject;
    }

    /// <summary>
    /// Creates the key point list.
    /// </summary>
    /// <returns>The key point list.</returns>
    /// <param name="currentXmlNode">Current xml node.</param>
    private List<Keypoint> CreateKeyPointList(XmlNode currentXmlNode)
    {
        // Both counters run across all child keyframes of one object. takeNumber counts only
        // keyframes with a "time" attribute, and previousTime is the running total of the timed
        // steps.
        int takeNumber = 0;
        float previousTime = 0;

        List<Keypoint> keypointsList = new List<Keypoint>();

        /// Parsing key frame child nodes:
        foreach (XmlNode childNode in currentXmlNode.ChildNodes)
        {
            // Only elements are key frames; a comment or text node has no attributes.
            if (childNode.NodeType != XmlNodeType.Element)
                continue;
            // Each keyframe starts untimed, with no take and no dx or dy. Scale, position and
            // delta values use -1 to mean "not given".
            bool isTime = false;
            int takeFlag = 0;
            int dxFlag = 0;
            int dyFlag = 0;
            float time = 0f;
            float scale = -1;
            float x = -1;
            float y = -1;
            float dx = -1;
            float dy = -1;
            float alphaKeypoint = 0;
            Vector3 currentKeyPoint = Vector3.zero;

            // "dt" is a step relative to the previous keyframe. It is added to previousTime so
            // that a later absolute "time" can be turned into a step.
            XmlAttribute attribute = childNode.Attributes["dt"];
            if (null != attribute)
            {
                isTime = true;
                time = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                previousTime += time;
            }
            else
            {
                // "time" is consulted only when "dt" is missing, and each such keyframe gets the
                // next take number. For example, the first "time" keyframe gets take 1 and the
                // second gets take 2.
                attribute = childNode.Attributes["time"];
                if (null != attribute)
                {
                    takeNumber++;
                    takeFlag = takeNumber;
                    isTime = false;

                    // A value without a comma is either a "wait" or an absolute time.
                    if (attribute.Value.Split(',').Length <= 1)
                    {
                        if (attribute.Value.Contains("wait"))
                        {
                            // A "wait" keyframe has zero time, stays untimed (isTime false) and
                            // leaves previousTime unchanged.
                            time = 0;
                        }
                        else
                        {
                            isTime = true;
                            // The absolute time is turned into a step from the running total, and
                            // previousTime then equals the absolute value. For example, after
                            // dt=1, time="3" gives a step of 2 and previousTime becomes 3.
                            time = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture) - previousTime;
                            previousTime += time;
                        }
                    }
                    else
                    {
                        // With a comma, only the part after the first comma counts. If it contains
                        // "#", the time is 30.
                        if (attribute.Value.Split(',')[1].Contains("#"))
                        {
                            time = 30;
                        }
                        else
                        {
                            // The time is parsed from that second part and stays untimed, and
                            // previousTime is not advanced, so later absolute times are measured
                            // without it.
                            time = float.Parse(attribute.Value.Split(',')[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }
            }

            attribute = childNode.Attributes["scale"];
            if (null != attribute)
            {
                scale = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // As for x and y, -1 means "scale not given for this keyframe".
                scale = -1;
            }

            attribute = childNode.Attributes["alpha"];
            if (null != attribute)
            {
                alphaKeypoint = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // -1 means "alpha not given". This differs from the default of 0 set above when
                // the loop starts.
                alphaKeypoint = -1;
            }

            attribute = childNode.Attributes["x"];
            if (null != attribute)
            {
                x = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }

            attribute = childNode.Attributes["y"];
            if (null != attribute)
            {
                y = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }

            attribute = childNode.Attributes["dx"];
            if (null != attribute)
            {
                // The flag records that the position is relative, and dx replaces any x given on
                // the same keyframe.
                dxFlag = 1;
                dx = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }

            attribute = childNode.Attributes["dy"];
            if (null != attribute)
            {
                dyFlag = 1;
                dy = float.Parse(attribute.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }

            // Relative deltas take precedence, so a keyframe with both x and dx uses dx.
            if (dxFlag == 1)
            {
                x = dx;
            }

            if (dyFlag == 1)
            {
                y = dy;
            }

            // Four cases. Both coordinates given gives (x, -y, 0). Neither given gives the (-1,
            // -1, -1) marker. A missing x keeps -1 for x and flips y. A missing y keeps x and
            // leaves y at -1, unflipped. A real value of -1 cannot be told apart from a missing
            // one.
            if (x != -1 && y != -1)
            {
                currentKeyPoint = new Vector3(x, -y, 0);
            }
            else if (x == -1 && y == -1)
            {
                currentKeyPoint = new Vector3(-1, -1, -1);
            }
            else if (x == -1)
            {
                currentKeyPoint = new Vector3(x, -y, 0);
            }
            else
            {
                currentKeyPoint = new Vector3(x, y, 0);
            }

            // Keypoints are built in document order, so the list order matches the order of the
            // child elements.
            Keypoint keypoint = new Keypoint(time, scale, alphaKeypoint, currentKeyPoint, dxFlag, dyFlag, isTime, takeFlag, 0f);

            keypointsList.Add(keypoint);
        }

        return keypointsList;
    }
}

/*
 * Builds level item images from an XML layout under Art/Levels in the project data path, run from
 * the component's context menu. Each item element supplies an image path and a rect position. For
 * each one, a UI object is cloned from the template, parented to the canvas, anchored at its
 * top-left, placed at that position and given the same-named sprite from
 * Resources/Images/<nameXML>. Created objects are appended to items.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml;
using System.IO;

public class GenerationItems : MonoBehaviour {

    public static GenerationItems Instance;

    public GameObject tmp;
    public GameObject canvas;
    public List<GameObject> items;

    private GameLogicFind gamelogicFind;

    private Vector3 posPlayer, posEnemy;
    private Vector2 posObj;

    public string nameXML;
    private string savesPath;
    private string nameImg;

    private string str;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        gamelogicFind = GameLogicFind.Instance;
    }

    [ContextMenu("Generate")]
    public void GenerateItems()
    {
        //Используем для загрузки конкретного файла
        savesPath = Application.dataPath;
        savesPath += "/Art/Levels/";
        // For example, nameXML "level1" resolves to <dataPath>/Art/Levels/level1.xml. If that file
        // is missing, nothing is created.
        savesPath += nameXML + ".xml";

        if (File.Exists(savesPath))
        {
            //Создаем поток для загрузки
            using (FileStream file = File.Open(savesPath, FileMode.Open))
            {
                //Создаем документ для хранения данных из XML-файла
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external references such as DTDs are not fetched while
                // loading.
                xmlDoc.XmlResolver = null;
                //Загружаем в него содержимое файла
                xmlDoc.Load(file);

                XmlNodeList xmlItems = xmlDoc.GetElementsByTagName("item");
                foreach (XmlNode xmlItem in xmlItems)
                {
                    XmlNodeList xmlInfo = xmlItem.ChildNodes;

                    // nameImg and posObj are fields that are not reset per item, so an item
                    // lacking an image or rect child reuses the previous item's values.
                    foreach (XmlNode info in xmlInfo)
                    {
                        if(info.Name == "image")
                        {
                            nameImg = info.Attributes["path"].Value;
                        }
                        
                        if (info.Name == "rect")
                        {     
                            posObj.x = int.Parse(info.Attributes["x"].Value);
                            // Y is negated because the XML offset grows downward while the
                            // top-left-anchored UI grows upward, so y=120 becomes -120.
                            posObj.y = -int.Parse(info.Attributes["y"].Value);
                        }
                    }

                    var itm = Instantiate(tmp, posObj, Quaternion.identity);
                    itm.transform.SetParent(canvas.transform);

                    var rtm = itm.GetComponent<RectTransform>();
                    
                    // SetParent keeps world scale, so scale is reset to one. Anchors and pivot go
                    // to the top-left so localPosition matches the XML offset.
                    rtm.localScale = new Vector3(1, 1, 1);
                    rtm.anchorMax = new Vector2(0, 1);
                    rtm.anchorMin = new Vector2(0, 1);
                    rtm.pivot = new Vector2(0, 1);
                    rtm.localPosition = posObj;
                    // Strips extensions anywhere in the path, so "door.png" loads
                    // Resources/Images/<nameXML>/door and names the object "door".
                    nameImg = nameImg.Replace(".png", string.Empty);
                    nameImg = nameImg.Replace(".xml", string.Empty);
                    NortevikUtils.NortevikDebugOut(Resources.Load<Sprite>("Images/" + nameXML + "/" + nameImg));
                    itm.name = nameImg;

                    itm.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/" + nameXML + "/" + nameImg);
                    itm.GetComponent<Image>().SetNativeSize();
                    

                    items.Add(itm);
                    
                }
            }
        }
    }
}

/*
 * Fills one of three main-menu lists under Canvas: saved files from the app's persistent data
 * folder, or help and more-apps links from the Xmls/MainSceneConfig resource. Each entry is a
 * prefab instance added under the container's ScrollRect/Content with a click handler. Nothing
 * here removes earlier entries, so each call appends. Opening a save sets SettingParas and
 * GameManagerHelper as a menu entry does, then loads the save's scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using InterfaceClass;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 主界面的列表：打开文件（ProductsContainer）、帮助说明（HelpInstructionsContainer）、更多应用（MoreAppsContainer），
/// 每项一个按钮，放在容器的ScrollRect/Content下。
/// </summary>
public static class ProductsItemFactory
{
    public enum ProductsItemType
    {
        OpenFilesItem,
        HelpInstructionsItem,
        MoreAppsItem
    }

    public static void createProductsItems(ProductsItemType type)
    {
        Transform canvas = GameObject.Find("Canvas").transform;
        switch (type)
        {
            case ProductsItemType.OpenFilesItem:
                createFileItems(contentOf(canvas.Find("ProductsContainer")));
                canvas.Find("ProductsContainer").gameObject.SetActive(true);
                break;
            case ProductsItemType.HelpInstructionsItem:
                createUrlItems(contentOf(canvas.Find("HelpInstructionsContainer")), "GameScene/HelpInstructions/Item", "Prefabs/Others/HelpInstructionsItem");
                canvas.Find("HelpInstructionsContainer").gameObject.SetActive(true);
                break;
            case ProductsItemType.MoreAppsItem:
                // Shown later by MainManager.
                createUrlItems(contentOf(canvas.Find("MoreAppsContainer")), "GameScene/MoreApps/Item", "Prefabs/Others/MoreAppsItem");
                break;
        }
    }

    private static Transform contentOf(Transform container)
    {
        Transform content = container.Find("ScrollRect/Content");
        // Also points the ScrollRect at Content, so the built entries scroll.
        container.Find("ScrollRect").GetComponent<ScrollRect>().content = content as RectTransform;
        return content;
    }

    private static XmlDocument loadConfig()
    {
        // Reloaded and reparsed on every call; nothing is cached.
        TextAsset xmlTextAsset = Resources.Load("Xmls/MainSceneConfig", typeof(TextAsset)) as TextAsset;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(new StringReader(xmlTextAsset.text));
        return xmlDoc;
    }

    private static GameObject addItem(string prefab, Transform content, string text)
    {
        GameObject item = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
        item.transform.SetParent(content, false);
        item.transform.Find("Label").GetComponent<Text>().text = text;
        return item;
    }

    /// <summary>
    /// 配置中的条目（Text、Url），点击打开网址
    /// </summary>
    private static void createUrlItems(Transform content, string xpath, string prefab)
    {
        foreach (XmlNode node in loadConfig().SelectNodes(xpath))
        {
            // Url and Text are required; a node missing either one throws here.
            string url = node.Attributes["Url"].Value;
            GameObject item = addItem(prefab, content, node.Attributes["Text"].Value);
            item.GetComponent<Button>().onClick.AddListener(() => Application.OpenURL(url));
        }
    }

    /// <summary>
    /// persistentDataPath下保存的文件（根元素SaveFile），新的在前：Label 文件名，Label2 类型，Label3 日期，Image 图标
    /// </summary>
    private static void createFileItems(Transform content)
    {
        List<KeyValuePair<string, XmlElement>> saves = new List<KeyValuePair<string, XmlElement>>();
        // Only *.xml files directly in the folder are read, not those in subfolders.
        foreach (string file in Directory.GetFiles(Application.persistentDataPath, "*.xml"))
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps Load from fetching any external DTD or entity that a file
            // refers to.
            doc.XmlResolver = null;
            // One file that is not well-formed makes Load throw, and the list is not built.
            doc.Load(file);
            if (doc.DocumentElement.Name == "SaveFile")
            {
                saves.Add(new KeyValuePair<string, XmlElement>(Path.GetFileName(file), doc.DocumentElement));
            }
        }
        // Comparing b to a sorts by Date descending: Dates 200, 300 and 100 list as 300, 200, 100.
        // A save without a numeric Date makes long.Parse throw.
        saves.Sort((a, b) => dateOf(b.Value).CompareTo(dateOf(a.Value)));
        foreach (KeyValuePair<string, XmlElement> pair in saves)
        {
            XmlElement save = pair.Value;
            GameObject item = addItem("Prefabs/Others/ProductsItem", content, save.GetAttribute("FileName"));
            item.transform.Find("Label2").GetComponent<Text>().text = save.GetAttribute("TypeStr");
            // Date holds a Windows file time, 100-ns ticks since 1601 UTC, shown here in local
            // time.
            item.transform.Find("Label3").GetComponent<Text>().text = DateTime.FromFileTime(dateOf(save)).ToString("yyyy-MM-dd HH:mm");
            string spritePath = "Pics/UIPics/" + save.GetAttribute("SpriteStr");
            // If the named icon is not a texture in Resources, the prefab's own image is kept.
            if (Resources.Load(spritePath) is Texture2D)
            {
                item.transform.Find("Image").GetComponent<Image>().sprite = StaticFunctions.getSpriteInResources(spritePath);
            }
            // pair and save are new on each iteration, so each button opens its own save.
            item.GetComponent<Button>().onClick.AddListener(() => openFile(pair.Key, save));
        }
    }

    private static long dateOf(XmlElement save)
    {
        return long.Parse(save.GetAttribute("Date"));
    }

    private static void openFile(string fileName, XmlElement save)
    {
        // E.g. "a.xml" becomes "/a.xml".
        SettingParas.fileName = "/" + fileName;
        // E.g. Type "X" gives the script name "GameManagerX".
        GameManagerHelper.ScriptName = "GameManager" + save.GetAttribute("Type");
        // The XPath searches the whole config, at any depth, for an element with this Script; no
        // match or no Url gives an empty help URL.
        XmlNode leaf = loadConfig().SelectSingleNode("//*[@Script='" + GameManagerHelper.ScriptName + "']");
        GameManagerHelper.HelpUrl = leaf == null || leaf.Attributes["Url"] == null ? string.Empty : leaf.Attributes["Url"].Value;
        string scene = save.GetAttribute("Scene");
        // GetAttribute returns an empty string for a missing Scene, so such saves open GameScene.
        SceneManager.LoadScene(scene == string.Empty ? "GameScene" : scene);
    }
}

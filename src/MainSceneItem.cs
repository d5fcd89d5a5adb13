/*
 * Defines main-menu entries. The base constructor gets a new item object from MainManager, fills
 * its label and icon from the XML node and sends the button's click to the subclass's clicked. A
 * category entry loads the next menu level from its node. The other two kinds set static
 * GameManagerHelper and SettingParas fields, then load a scene.
 */
using System.Xml;
using InterfaceClass;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 主菜单的一项：Label显示节点标题（Attributes[2]），Image显示图标，点击整项（Button）进入。
/// </summary>
public abstract class MainSceneItem
{
    public GameObject obj;
    protected XmlNode node;

    protected MainSceneItem(XmlNode node, float delayTime, Sprite sprite)
    {
        this.node = node;
        obj = MainManager.mainManager.addNewItem();
        // Attributes[2] goes by position, so the title must be the node's third attribute.
        obj.transform.Find("Label").GetComponent<Text>().text = node.Attributes[2].Value;
        obj.transform.Find("Image").GetComponent<Image>().sprite = sprite;
        obj.GetComponent<Button>().onClick.AddListener(clicked);
    }

    protected abstract void clicked();

    /// <summary>
    /// 打开计算界面：脚本名取自节点的Script，帮助链接取自Url（可无）
    /// </summary>
    protected void openScreen(string sceneName)
    {
        // Emptied so a screen opened from the menu carries no saved file name; ProductsItemFactory
        // sets one when it opens a save.
        SettingParas.fileName = string.Empty;
        // A node without Script makes Attributes["Script"] null and throws before any scene loads.
        GameManagerHelper.ScriptName = node.Attributes["Script"].Value;
        XmlAttribute url = node.Attributes["Url"];
        GameManagerHelper.HelpUrl = url == null ? string.Empty : url.Value;
        SceneManager.LoadScene(sceneName);
    }
}

/// <summary>
/// 分类：打开下一级菜单
/// </summary>
public class MainSceneItemA : MainSceneItem
{
    public MainSceneItemA(XmlNode node, float delayTime) : base(node, delayTime, MainManager.mainManager.itemAImage)
    {
    }

    protected override void clicked()
    {
        MainManager.mainManager.loadNext(node);
    }
}

/// <summary>
/// 表单界面（场景GameScene）
/// </summary>
public class MainSceneItemB : MainSceneItem
{
    public MainSceneItemB(XmlNode node, float delayTime) : base(node, delayTime, MainManager.mainManager.itemBImage)
    {
    }

    protected override void clicked()
    {
        openScreen("GameScene");
    }
}

/// <summary>
/// 列表界面（场景GameScene_Surveying）
/// </summary>
public class MainSceneItemC : MainSceneItem
{
    /// <summary>
    /// Uses the same itemBImage icon as MainSceneItemB.
    /// </summary>
    public MainSceneItemC(XmlNode node, float delayTime) : base(node, delayTime, MainManager.mainManager.itemBImage)
    {
    }

    protected override void clicked()
    {
        openScreen("GameScene_Surveying");
    }
}

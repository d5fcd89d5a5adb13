/*
 * Runs the main menu scene. It builds a screen of menu items from the Xmls/MainSceneConfig
 * resource and walks down and up that XML tree as items are chosen. It also wires the top bar
 * buttons and a pop-up settings list. currentNode marks the level shown, and items holds wrappers
 * for its children, which are destroyed and rebuilt on every move. A static nodeID set before the
 * scene loads makes Start jump straight to that node. Purchase-gated actions open an AlertWindow
 * and hand off to PurchaseManager on the GameManager object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System.IO;
using DG.Tweening;
using InterfaceClass;
using UnityEngine.Events;

public class MainManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake to the instance that last woke, giving other classes static access to this
    /// scene's manager.
    /// </summary>
    public static MainManager mainManager;

    public string storeName;

    public Sprite itemAImage;
    public Sprite itemBImage;

    private Transform itemParent;
    private Text logoLb;
    private Button returnBtn;
    private Button helpBtn;
    private Button moreBtn;
    private Button openBtn;
    private GameObject cover;
    private GameObject settingsContainer;
    private GameObject helpInstructionsContainer;
    private GameObject productsContainer;
    private GameObject moreAppsContainer;
    private MainSceneItem[] items;
    private PopContainerItem[] popItems;

    private AlertWindow m_lastWindow;
    /// <summary>
    /// Assigning a window destroys the previous one first, so at most one AlertWindow created here
    /// stays on screen; assigning null also destroys the current one.
    /// </summary>
    private AlertWindow lastWindow
    {
        get
        {
            return m_lastWindow;
        }
        set
        {
            if(m_lastWindow!=null)
            {
                m_lastWindow.destroy();
            }
            m_lastWindow = value;
        }
    }

    /// <summary>
    /// Read and cleared in Start: when it is not empty, the scene opens at the node with this ID
    /// instead of the root.
    /// </summary>
    public static string nodeID = string.Empty;

    private XmlNode currentNode;
    /// <summary>
    /// One slot per child of the current node, as filled by the last rebuild.
    /// </summary>
    public int itemsCount
    {
        get
        {
            return items.Length;
        }
    }


    /// <summary>
    /// Settings load here, before any Start runs, so Start can read SettingParas values such as
    /// isAutoSave and isXYInChina.
    /// </summary>
    void Awake () {
        mainManager = this;
        itemAImage = StaticFunctions.getSpriteInResources("Pics/UIPics/MainSceneItemAImage");
        itemBImage = StaticFunctions.getSpriteInResources("Pics/UIPics/MainSceneItemBImage");
        SettingParas.loadPlayPrefs();
    }

    void Start () {
        Umeng.Analytics.Event("MainScene");
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", storeName);
        AndroidStatusBar.statusBarState = AndroidStatusBar.States.TranslucentOverContent;
        AndroidStatusBar.dimmed = true;
        // UI objects are found by path under the object named Canvas, so renaming any of these
        // children breaks the lookups.
        Transform canvasTransform = GameObject.Find("Canvas").transform;
        cover = canvasTransform.Find("Cover").gameObject;
        itemParent = canvasTransform.Find("ItemParent").GetComponent<Transform>();
        logoLb = canvasTransform.Find("LogoContainer/Label").GetComponent<Text>();
        returnBtn = canvasTransform.Find("LogoContainer/ReturnBtn").GetComponent<Button>();
        helpBtn = canvasTransform.Find("LogoContainer/HelpBtn").GetComponent<Button>();
        moreBtn = canvasTransform.Find("LogoContainer/MoreBtn").GetComponent<Button>();
        openBtn = canvasTransform.Find("LogoContainer/OpenBtn").GetComponent<Button>();
        moreAppsContainer = canvasTransform.Find("MoreAppsContainer").gameObject;
        settingsContainer = canvasTransform.Find("SettingsContainer").gameObject;
        helpInstructionsContainer = canvasTransform.Find("HelpInstructionsContainer").gameObject;
        productsContainer = canvasTransform.Find("ProductsContainer").gameObject;
        moreAppsContainer.transform.Find("Btn").GetComponent<Button>().onClick.AddListener(moreAppsBtnClicked);
        productsContainer.transform.Find("Btn").GetComponent<Button>().onClick.AddListener(() => {
            productsContainer.SetActive(false);
            cover.SetActive(false);
        });
        helpInstructionsContainer.transform.Find("Btn").GetComponent<Button>().onClick.AddListener(() =>
        {
            helpInstructionsContainer.SetActive(false);
            cover.SetActive(false);
        });
        // The root items are built before popItems is used, and popItems is indexed by position 0
        // to 4, so the entries must keep this order.
        createMainSceneItems();
        popItems = PopContainerFactory.createPopItems("Xmls/MainSceneConfig");
       
        popItems[0].addListener(aboutItemClicked);
        popItems[1].addListener(moreAppsItemClicked);
        popItems[2].addListener(popItems3Clicked);

        // The auto-save toggle shows SettingParas.isAutoSave, which reads false for non-senior
        // accounts.
        popItems[3].setElement(SettingParas.isAutoSave);
        popItems[3].addListener<bool>(popItems5Changed);
        if (SettingParas.isXYInChina)
        {
            // Choice 0 means X is vertical; axisChoiceChanged maps it back the same way.
            popItems[4].setElement(0);
        }
        else
        {
            popItems[4].setElement(1);
        }
        popItems[4].addListener<int>(axisChoiceChanged);
        createMoreAppsContainer();
        returnBtn.onClick.AddListener(returnBtnClicked);
        helpBtn.onClick.AddListener(helpBtnClicked);
        moreBtn.onClick.AddListener(moreBtnClicked);
        openBtn.onClick.AddListener(openBtnClicked);
        // Checked after all wiring so loadNode can use returnBtn and logoLb. Clearing nodeID stops
        // a later reload of the scene from jumping again.
        if(nodeID!=string.Empty)
        {
            loadNode(nodeID);
            nodeID = string.Empty;
        }
    }

    /// <summary>
    /// Escape, which Unity also reports for the Android back key, asks to quit at the root and
    /// otherwise goes up one level.
    /// </summary>
    void Update () {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(currentNode.Name== "MainItems")
            {
                addQuitWindow();
            }
            else
            {
                returnBtnClicked();
            }
        }
    }

    /// <summary>
    /// Moves to the parent node and rebuilds the screen from its children. The title is taken by
    /// attribute position, not name, so reordering attributes in the XML changes what is shown.
    /// Child i gets delay i * delayInterval; with an interval of 0.1, three children get 0, 0.1 and
    /// 0.2.
    /// </summary>
    public void returnBtnClicked()
    {
        setCurrentNode(currentNode.ParentNode);

        if (currentNode.Name == "MainItems")
        {
            logoLb.text = currentNode.Attributes[0].Value;
        }
        else
        {
            logoLb.text = currentNode.Attributes[2].Value;
        }
        destroyAllItems();
        XmlNodeList nodeList = currentNode.ChildNodes;
        int count = nodeList.Count;
        items = new MainSceneItem[count];
        for (int i = 0; i < count; i++)
        {
            XmlNode node = nodeList[i];
            items[i] = createItem(node, i * SettingParas.delayInterval);
        }
    }

    private void moreBtnClicked()
    {
        if(settingsContainer.activeInHierarchy==false)
        {
            settingsContainer.SetActive(true);
        }
    }

    /// <summary>
    /// Non-senior accounts get a purchase prompt and return early. Senior accounts get the products
    /// list emptied of old rows before ProductsItemFactory fills it with file entries, so repeated
    /// opens do not stack rows.
    /// </summary>
    private void openBtnClicked()
    {
        Umeng.Analytics.Event("FileBtn");
        if (SettingParas.isSeniorAccount==false)
        {
            lastWindow = new AlertWindow(true);
            lastWindow.setElement("打开保存为高级功能\n请花点小钱支持一下我们吧~\n一次购买即可永久解锁所有功能", "购买");
            lastWindow.setLabelBigSize();
            lastWindow.addListener1(()=>
            {
                GameObject.Find("GameManager").GetComponent<PurchaseManager>().OnPurchaseClicked();
            });
            return;
        }
        else
        {
            Transform content = productsContainer.transform.Find("ScrollRect/Content");
            for (int i = 0; i < content.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount stays the same
                // during the loop and every child is visited.
                Destroy(content.GetChild(i).gameObject);
            }
            cover.SetActive(true);
            ProductsItemFactory.createProductsItems(ProductsItemFactory.ProductsItemType.OpenFilesItem);
        }
        
       
    }

    /// <summary>
    /// Uses the same clear-then-fill steps as openBtnClicked for the help list, without a purchase
    /// check.
    /// </summary>
    private void helpBtnClicked()
    {
        Transform content = helpInstructionsContainer.transform.Find("ScrollRect/Content");
        for(int i=0;i<content.childCount;i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }
        cover.SetActive(true);
        ProductsItemFactory.createProductsItems(ProductsItemFactory.ProductsItemType.HelpInstructionsItem);
    }

    private void addQuitWindow()
    {
        // Every overlay panel is hidden first so the quit dialog is the only thing over the menu;
        // its second button quits.
        settingsContainer.SetActive(false);
        helpInstructionsContainer.SetActive(false);
        moreAppsContainer.SetActive(false);
        productsContainer.SetActive(false);
        lastWindow = new AlertWindow(true);
        lastWindow.setElement("确定退出本软件吗？");
        lastWindow.setLabelBigSize();
        lastWindow.addListener2(quitBtnClicked);
            
    }

    private void quitBtnClicked()
    {
        Application.Quit();
    }

    /// <summary>
    /// 载入主场景的所有元素
    /// </summary>
    private void createMainSceneItems()
    {
        // Anything that reads SettingParas.duration while the root items are created sees 0; the
        // usual 0.5 is restored after the loop.
        SettingParas.duration = 0f;
        TextAsset xmlTextAsset = Resources.Load("Xmls/MainSceneConfig", typeof(TextAsset)) as TextAsset;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(new StringReader(xmlTextAsset.text));
        // The XmlDocument is local, but currentNode keeps it reachable; later moves use ParentNode
        // and ChildNodes within this same tree.
        currentNode = xmlDoc.SelectSingleNode("GameScene/MainItems");
        XmlNodeList nodeList = currentNode.ChildNodes;
        int count = nodeList.Count;
        items = new MainSceneItem[count];
        for (int i = 0; i < count; i++)
        {
            XmlNode node = nodeList[i];
            items[i] = createItem(node, i * SettingParas.delayInterval);
        }
        SettingParas.duration = 0.5f;
    }

    /// <summary>
    /// Destroys only the GameObjects; the callers replace the items array right after.
    /// </summary>
    private void destroyAllItems()
    {
        int count = itemsCount;
        for (int i=0;i< count;i++)
        {
            Destroy(items[i].obj);
        }
    }

    /// <summary>
    /// Type "A", "B" or "C" selects the wrapper class; any other value puts null in that slot.
    /// </summary>
    public MainSceneItem createItem(XmlNode node,float delayTime)
    {
        switch (node.Attributes["Type"].Value )
        {
            case "A":
                return new MainSceneItemA(node,delayTime);
            case "B":
                return new MainSceneItemB(node, delayTime);
            case "C":
                return new MainSceneItemC(node, delayTime);
            default:
                return null;
        }
    }

    public GameObject addNewItem()
    {
        // SetParent with false keeps the prefab's local layout under itemParent instead of its
        // world position.
        GameObject item = Instantiate(Resources.Load("Prefabs/Others/MainSceneItem")) as GameObject;
        item.transform.SetParent(itemParent, false);
        return item;
    }

    /// <summary>
    /// Descends into node and rebuilds the screen from its children, the same steps
    /// returnBtnClicked takes after moving up.
    /// </summary>
    public void loadNext(XmlNode node)
    {
        setCurrentNode(node);
        // As in returnBtnClicked, the root keeps its title in attribute 0, other nodes in 2.
        logoLb.text = node.Attributes[node.Name == "MainItems" ? 0 : 2].Value;
        destroyAllItems();
        XmlNodeList nodeList = node.ChildNodes;
        int count = nodeList.Count;
        items = new MainSceneItem[count];
        for (int i = 0; i < count; i++)
        {
            XmlNode childNode = nodeList[i];
            items[i] = createItem(childNode, i * SettingParas.delayInterval);
        }

    }

    /// <summary>
    /// Keeps the return button's visibility in step with currentNode: it is hidden only at the
    /// MainItems root.
    /// </summary>
    private void setCurrentNode(XmlNode node)
    {
        currentNode = node;
        if (currentNode.Name == "MainItems")
        {
            returnBtn.gameObject.SetActive(false);
        }
        else
        {
            returnBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// For a Type B or C node the screen opens at its parent, so the node shows among its siblings.
    /// For other types only currentNode and the return button change, and no items are rebuilt.
    /// </summary>
    public void loadNode(string ID)
    {
        setCurrentNode(getCurrentNode(ID));
        switch (currentNode.Attributes["Type"].Value)
        {
            case "B":
            case "C":
                setCurrentNode(currentNode.ParentNode);
                loadNext(currentNode);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Re-reads the config and searches up to three levels below MainItems, depth first, returning
    /// the first node whose ID matches, or null. The node comes from a fresh XmlDocument, so later
    /// moves continue in that copy of the tree.
    /// </summary>
    private XmlNode getCurrentNode(string ID)
    {
        TextAsset xmlTextAsset = Resources.Load("Xmls/MainSceneConfig", typeof(TextAsset)) as TextAsset;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(new StringReader(xmlTextAsset.text));
        XmlNode rootNode = xmlDoc.SelectSingleNode("GameScene/MainItems");
        XmlNodeList nodeList = rootNode.ChildNodes;
        for (int i = 0; i < nodeList.Count; i++)
        {
            if (nodeList[i].Attributes["ID"].Value == ID)
            {
                return nodeList[i];
            }
            XmlNodeList nodeChildList = nodeList[i].ChildNodes;
            for (int i2 = 0; i2 < nodeChildList.Count; i2++)
            {
                if (nodeChildList[i2].Attributes["ID"].Value == ID)
                {
                    return nodeChildList[i2];
                }
                XmlNodeList nodeChildList2 = nodeChildList[i2].ChildNodes;
                for (int i3 = 0; i3 < nodeChildList2.Count; i3++)
                {
                    if (nodeChildList2[i3].Attributes["ID"].Value == ID)
                    {
                        return nodeChildList2[i3];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Fills the more-apps list once at startup; moreAppsItemClicked only shows it.
    /// </summary>
    private void createMoreAppsContainer()
    {
        ProductsItemFactory.createProductsItems(ProductsItemFactory.ProductsItemType.MoreAppsItem);
    }

    private void moreAppsBtnClicked()
    {
        moreAppsContainer.SetActive(false);
        cover.SetActive(false);
    }

    private void createHelpInstructionsContainer()
    {
        
    }

    private void aboutItemClicked()
    {
        settingsContainer.SetActive(false);
        lastWindow = new AlertWindow(true);
        lastWindow.setElement("<size=56>工程测量大师 v2.4.0</size>\n新浪官方微博: 测量示例官方\n邮箱:support@survey.example\n欢迎联系作者，提出您的意见或疑问","前往官方微博");
        lastWindow.addListener1(aboutWindowBtn1Clicked);
    }

    private void moreAppsItemClicked()
    {
        settingsContainer.SetActive(false);
        cover.SetActive(true);
        moreAppsContainer.SetActive(true);
        // Resets the scroll content to its origin so the list opens at the top every time.
        moreAppsContainer.GetComponentInChildren<ScrollRect>().content.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Senior accounts get a thank-you window whose first button offers another tip; other accounts
    /// go straight to the purchase flow.
    /// </summary>
    private void popItems3Clicked()
    {
        settingsContainer.SetActive(false);
        if (SettingParas.isSeniorAccount)
        {
            lastWindow = new AlertWindow(true);
            lastWindow.setElement("<size=56>谢谢您的支持</size>\n我们将继续以专业和诚意为您服务！\n也可以再次打赏，请我喝一杯12元的咖啡哦~","再次打赏");
            lastWindow.addListener1(()=>
            {
                GameObject.Find("GameManager").GetComponent<PurchaseManager>().OnRewardBtnClicked();
            });
        }
        else
        {
            GameObject.Find("GameManager").GetComponent<PurchaseManager>().OnPurchaseClicked();
        }
    }

    /// <summary>
    /// Senior accounts are told the purchase is already restored. Others must confirm with the
    /// window's second button before PurchaseManager.OnRestoreClicked runs.
    /// </summary>
    private void popItems4Clicked()
    {
        settingsContainer.SetActive(false);
        if (SettingParas.isSeniorAccount)
        {
            lastWindow = new AlertWindow(true);
            lastWindow.setElement("<size=56>您已恢复购买了</size>\n我们将继续以专业和诚意为您服务！\n也可以再次打赏，请我喝一杯12元的咖啡哦~","再次打赏");
            lastWindow.addListener1(()=>
            {
                GameObject.Find("GameManager").GetComponent<PurchaseManager>().OnRewardBtnClicked();
            });
            return;
        }

        lastWindow = new AlertWindow(true);
        lastWindow.setElement("请再次确认该账号是否曾经购买过高级功能\n点击“确定”后将向苹果发生恢复购买请求");
        lastWindow.setLabelBigSize();
        lastWindow.addListener2(()=>
        {
            GameObject.Find("GameManager").GetComponent<PurchaseManager>().OnRestoreClicked();
        });
    }

    /// <summary>
    /// Saves the choice through SettingParas.isXYInChina, which also updates
    /// Coordinate.isXVerticalAxis, then shows a notice naming the new axis roles.
    /// </summary>
    private void axisChoiceChanged(int value)
    {
        Umeng.Analytics.Event("Invert");
        if (value == 0)
        {
            SettingParas.isXYInChina = true;
            new AlertContainer("X/Y轴已倒置\nX轴为纵轴，Y轴为横轴", false);
        }
        else
        {
            SettingParas.isXYInChina = false;
            new AlertContainer("X/Y轴已倒置\nX轴为横轴，Y轴为纵轴", false);
        }
    }

    /// <summary>
    /// The value is saved before the account check. For non-senior accounts isAutoSave reads false
    /// anyway, and the toggle is set back to off before a purchase prompt appears.
    /// </summary>
    private void popItems5Changed(bool value)
    {
        Umeng.Analytics.Event("AutoSave");
        SettingParas.isAutoSave = value;
        if (SettingParas.isSeniorAccount==false)
        {
            settingsContainer.SetActive(false);
            popItems[3].setElement(false);
            lastWindow = new AlertWindow(true);
            lastWindow.setElement("自动保存为高级功能\n请花点小钱支持一下我们吧~\n一次购买即可永久解锁所有功能","购买");
            lastWindow.setLabelBigSize();
            lastWindow.addListener1(()=>
            {
                GameObject.Find("GameManager").GetComponent<PurchaseManager>().OnPurchaseClicked();
            });
            return;
        }

        if (value)
        {
            new AlertContainer("自动保存功能已打开\n水准、控制测量将储存临时数据", false);
        }
        else
        {
            new AlertContainer("自动保存功能已取消", false);
        }
    }

    /// <summary>
    /// Logs the click to analytics, then opens SettingParas.officialUrl.
    /// </summary>
    private void aboutWindowBtn1Clicked()
    {
        Umeng.Analytics.Event("Weibo");
        Application.OpenURL(SettingParas.officialUrl);
    }
}

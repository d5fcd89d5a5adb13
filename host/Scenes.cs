using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scenes, each with only what the scripts cannot make for themselves: the objects that carry a
    /// component the scripts look up by place, or that must exist before the scripts start.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            Player.RegisterScene("MainScene", BuildMainScene);
            Player.RegisterScene("GameScene", BuildGameScene);
            Player.RegisterScene("GameScene_Surveying", BuildSurveyingScene);
            // A point row shows its delete button only once the screen shows it for the selected point.
            Player.RegisterPrefab("Prefabs/Others/DotToggleItem", row => row.transform.Find("DeleteBtn").gameObject.SetActive(false));
        }

        static void BuildMainScene()
        {
            // The title the menu shows at its top, and the panels that start hidden until MainManager shows them.
            Transform canvas = GameObject.Find("Canvas").transform;
            canvas.Find("LogoContainer/Label").GetComponent<Text>().text = "测量计算";
            foreach (string hidden in new[] { "Cover", "LogoContainer/ReturnBtn", "SettingsContainer", "HelpInstructionsContainer", "ProductsContainer", "MoreAppsContainer" })
            {
                canvas.Find(hidden).gameObject.SetActive(false);
            }
            GameObject manager = new GameObject("GameManager");
            manager.AddComponent<MainManager>();
            manager.AddComponent<PurchaseManager>();
        }

        static void BuildGameScene()
        {
            // The help panel starts hidden; HelpImageCtrl sets up its link button each time it is shown.
            GameObject help = GameObject.Find("Canvas").transform.Find("HelpContainer").gameObject;
            help.SetActive(false);
            help.AddComponent<HelpImageCtrl>();
            GameObject manager = new GameObject("GameManager");
            manager.AddComponent<GameManagerHelper>();
            manager.AddComponent<PurchaseManager>();
        }

        /// <summary>
        /// The list screens keep child 0 of two panels and find it by name: the point-name row of the input panel
        /// (its InputField on a child) and the title row of the small result table. The result panels start hidden.
        /// </summary>
        static void BuildSurveyingScene()
        {
            BuildGameScene();
            Transform scroll = GameObject.Find("Canvas").transform.Find("MainContainer/ScrollRect");
            Transform dotInput = scroll.Find("Content/DotInput");
            dotInput.Find("Input").gameObject.AddComponent<InputField>();
            Transform smallTitle = scroll.Find("Content2/SmallTitle");
            for (int i = 1; i <= 3; i++)
            {
                smallTitle.Find("Label" + i).gameObject.AddComponent<Text>();
            }
            scroll.Find("Content2").gameObject.SetActive(false);
            scroll.Find("Content3").gameObject.SetActive(false);
        }
    }
}

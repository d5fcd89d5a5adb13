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
        }

        static void BuildMainScene()
        {
            // The title the menu shows at its top, and the panels that start hidden until MainManager shows them.
            Transform canvas = GameObject.Find("Canvas").transform;
            canvas.Find("LogoContainer/Label").GetComponent<Text>().text = "工程测量大师";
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
        }

        /// <summary>
        /// The list screens keep child 0 of two panels and find it by name: the point-name row of the input panel
        /// (its InputField on a child) and the title row of the small result table.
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
        }
    }
}

/*
 * Exercises the main menu scene through the host Shell. Start restores the app's statics, can
 * reopen the menu at a node id and builds a Shell on a folder. The helpers read captions, the
 * alert window's texts and the title straight from the canvas. The tests walk the category tree
 * and the back key up to the quit prompt, and check that each listed leaf opens its scene and
 * script. They also cover the alert widgets, help and more-apps links, opening saved files,
 * purchases and the settings pop-up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Host;
using InterfaceClass;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The main menu as a user meets it through the host: menu tree, alerts, settings, lists and purchases.
    /// </summary>
    public class MainMenuTests
    {
        static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "mainmenu-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>A new user, with a menu node to reopen if given.</summary>
        static Shell Start(string folder, string nodeID = "")
        {
            App.Reset();
            // The node id is set after the reset so that the reset cannot clear it; the menu then
            // opens holding that node, and an empty id opens the top menu.
            MainManager.nodeID = nodeID;
            return new Shell(folder);
        }

        static Transform Canvas
        {
            get { return GameObject.Find("Canvas").transform; }
        }

        static string[] Labels(string parent, string name = null)
        {
            // A null parent reads the canvas's own children. The name filter keeps children by
            // object name, and each kept child must have a Label with a Text.
            Transform p = parent == null ? Canvas : Canvas.Find(parent);
            return Enumerable.Range(0, p.childCount).Select(i => p.GetChild(i))
                .Where(t => name == null || t.gameObject.name == name).Select(t => t.Find("Label").GetComponent<Text>().text).ToArray();
        }

        static string[] WindowTexts()
        {
            Transform w = Canvas.Find("AlertWindow(Clone)");
            // The order is fixed: message, first button, second button.
            return new[] { "Label", "Btn1/Label", "Btn2/Label" }.Select(p => w.Find(p).GetComponent<Text>().text).ToArray();
        }

        static string Title
        {
            get { return Canvas.Find("LogoContainer/Label").GetComponent<Text>().text; }
        }

        [Fact]
        public void CategoriesOpenListsReturnAndBackGoUpAndBackAtTheTopQuits()
        {
            Shell shell = Start(NewFolder());
            Assert.Equal(new[] { "坐标计算", "导线测量", "水准测量", "交会测量", "换算工具" }, Labels("ItemParent"));
            shell.Tap("导线测量");
            shell.Tap("闭合导线");
            Assert.Equal(new[] { "闭合导线1", "闭合导线2" }, Labels("ItemParent"));
            shell.Tap("ReturnBtn");
            Assert.Equal("导线测量", Title);
            Assert.Equal(new[] { "支导线", "闭合导线", "附合导线", "方位角推算" }, Labels("ItemParent"));
            // Back from a category goes to the top menu, which shows five categories and hides its
            // return button; back at the top asks whether to quit.
            shell.Run("back");
            Assert.Equal("测量计算", Title);
            Assert.Equal(5, Labels("ItemParent").Length);
            Assert.False(Canvas.Find("LogoContainer/ReturnBtn").gameObject.activeInHierarchy);
            shell.Run("back");
            Assert.Contains("确定退出本软件吗？", shell.Tree());
            // Cancel closes the prompt without quitting; only the third back followed by the
            // confirm caption reports that the program quit.
            shell.Tap("取消");
            Assert.DoesNotContain("AlertWindow", shell.Tree());
            Assert.False(shell.quit);
            shell.Run("back");
            Assert.Contains("the program quit", shell.Run("tap 确定"));
        }

        [Theory]
        [InlineData("11", "111")]
        [InlineData("12", "121")]
        [InlineData("13", "131")]
        [InlineData("14", "141")]
        [InlineData("21", "211")]
        [InlineData("2211", "2211")]
        [InlineData("2221", "2221")]
        [InlineData("231", "2311")]
        [InlineData("232", "2321")]
        [InlineData("233", "2331")]
        [InlineData("24", "241")]
        [InlineData("311", "3111")]
        [InlineData("312", "3121")]
        [InlineData("32", "321")]
        [InlineData("33", "331")]
        [InlineData("41", "411")]
        [InlineData("42", "421")]
        [InlineData("43", "431")]
        [InlineData("44", "441")]
        [InlineData("51", "511")]
        [InlineData("52", "521")]
        [InlineData("53", "531")]
        [InlineData("54", "541")]
        [InlineData("55", "551")]
        [InlineData("56", "561")]
        public void EachScreenReturnsToTheMenuThatOpensIt(string nodeID, string screen)
        {
            // Screens in this set load GameScene_Surveying and the rest load GameScene, as
            // asserted below.
            bool isList = new[] { "211", "2211", "2221", "2311", "2321", "2331", "3111", "3121", "321", "331" }.Contains(screen);
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Xmls", "MainSceneConfig.xml"));
            // The node with this ID supplies the caption shown in the menu, its third attribute,
            // and its parent's caption is expected as the title.
            XmlNode leaf = config.SelectSingleNode("//*[@ID='" + nodeID + "']");
            Shell shell = Start(NewFolder(), nodeID);
            Assert.Equal(leaf.ParentNode.Attributes[2].Value, Title);
            Assert.Contains(leaf.Attributes[2].Value, Labels("ItemParent"));
            // This is set to a stale name so the test can see that opening a screen from the menu
            // clears it.
            SettingParas.fileName = "/old.xml";
            try
            {
                shell.Tap(leaf.Attributes[2].Value);
            }
            catch (Exception)
            {
                // The screen scripts are not in the build yet: the new scene fails inside GameManagerHelper.
            }
            // The scene, script name, file name and help address are checked whether or not the
            // tap above threw.
            Assert.Equal(isList ? "GameScene_Surveying" : "GameScene", Player.sceneName);
            Assert.Equal("GameManager" + screen, GameManagerHelper.ScriptName);
            Assert.Equal(string.Empty, SettingParas.fileName);
            // A node without a Url attribute must give an empty help address.
            Assert.Equal(leaf.Attributes["Url"] == null ? string.Empty : leaf.Attributes["Url"].Value, GameManagerHelper.HelpUrl);
        }

        [Fact]
        public void AlertWindowButtonsRunTheirListenerThenClose()
        {
            Shell shell = Start(NewFolder());
            List<string> heard = new List<string>();
            AlertWindow window = new AlertWindow(true);
            window.setElement("删除吗？");
            window.addListener2(() => heard.Add("2"));
            Assert.Equal(new[] { "删除吗？", "取消", "确定" }, WindowTexts());
            // The confirm caption sits on the second button by default. Its listener runs once,
            // and the window destroys itself, which Unity's overloaded == shows as null.
            shell.Tap("确定");
            Assert.Equal(new[] { "2" }, heard);
            Assert.True(window.gameObject == null);
            // Calling destroy on a window that has already closed must not throw.
            window.destroy();
            window = new AlertWindow(true);
            window.setElement("内角？", "否", "是");
            window.addListener1(() => heard.Add("1"));
            Assert.Equal(new[] { "内角？", "否", "是" }, WindowTexts());
            // Custom captions replace the defaults in place; the first button runs listener 1, and
            // heard keeps the earlier '2'.
            shell.Tap("否");
            Assert.Equal(new[] { "2", "1" }, heard);
            window = new AlertWindow(true);
            // Given only one caption, it goes on the first button and the second keeps the cancel
            // caption.
            window.setElement("购买吗？", "购买");
            Assert.Equal(new[] { "购买吗？", "购买", "取消" }, WindowTexts());
            window.destroy();
            window = new AlertWindow(true);
            window.setElementAndAddInputs("方位角");
            // Frames run before the tree is read; the three-input form shows an empty Input3.
            Player.RunUntilIdle();
            string tree = shell.Tree();
            Assert.Contains("AlertWindowInputs(Clone)", tree);
            Assert.Contains("Input3 [input: ]", tree);
            window.destroy();
            window = new AlertWindow(true);
            window.setElementAndAddInput("方位角", "DecimalNumber", "°");
            // The single-input form sets the field's content type from the given name and puts the
            // unit text in Label2.
            InputField input = window.gameObject.transform.GetComponentInChildren<InputField>();
            Assert.Equal(InputField.ContentType.DecimalNumber, input.contentType);
            Assert.Equal("°", input.transform.Find("Label2").GetComponent<Text>().text);
        }

        [Fact]
        public void AlertContainerShowsItsMessageThenGoesAway()
        {
            Start(NewFolder());
            // The message flagged true is passed through SettingParas.alertStr, as the assertion
            // compares; the plain one is shown as given.
            new AlertContainer("小数位限制在0~10", true);
            new AlertContainer("参数设置成功");
            Player.Frame();
            Assert.Equal(new[] { SettingParas.alertStr("小数位限制在0~10"), "参数设置成功" }, Labels(null, "AlertContainer(Clone)"));
            // One frame shows both alerts; running until idle removes both.
            Player.RunUntilIdle();
            Assert.Empty(Labels(null, "AlertContainer(Clone)"));
        }

        [Fact]
        public void HelpAndMoreAppsListTheirEntriesAndOpenTheirUrls()
        {
            Shell shell = Start(NewFolder());
            shell.Tap("HelpBtn");
            shell.Tap("HelpInstructionsContainer/Btn");
            shell.Tap("HelpBtn");
            // Closing and reopening help leaves its container active with four entries, and
            // tapping one reports the URL it opened.
            Assert.True(Canvas.Find("HelpInstructionsContainer").gameObject.activeInHierarchy);
            Assert.Equal(new[] { "坐标计算说明", "导线测量说明", "水准测量说明", "交会测量说明" }, Labels("HelpInstructionsContainer/ScrollRect/Content"));
            Assert.Contains("opened URL https://example.com/survey/help/levelling", shell.Run("tap 水准测量说明"));
            shell.Tap("HelpInstructionsContainer/Btn");
            // More-apps stays hidden until it is chosen from the MoreBtn menu.
            Assert.False(Canvas.Find("MoreAppsContainer").gameObject.activeInHierarchy);
            shell.Tap("MoreBtn");
            shell.Tap("更多应用");
            Assert.True(Canvas.Find("MoreAppsContainer").gameObject.activeInHierarchy);
            Assert.Equal(new[] { "示例应用一", "示例应用二" }, Labels("MoreAppsContainer/ScrollRect/Content"));
            Assert.Contains("opened URL https://example.com/apps/two", shell.Run("tap 示例应用二"));
        }

        [Fact]
        public void OpenListsTheSavedFilesNewestFirstAndOpensOne()
        {
            string folder = NewFolder();
            // The file under Auto must not be listed; only the two top-level files are, with the
            // later Date first.
            Directory.CreateDirectory(Path.Combine(folder, "Auto"));
            File.WriteAllText(Path.Combine(folder, "111.100.xml"), "<SaveFile FileName='起点A' Type='111' TypeStr='坐标正算' SpriteStr='CoordinateImage' Date='133000000000000000'/>");
            File.WriteAllText(Path.Combine(folder, "211.200.xml"), "<SaveFile FileName='导线B' Type='211' TypeStr='支导线' SpriteStr='' Date='133000000000000001' Scene='GameScene_Surveying'/>");
            File.WriteAllText(Path.Combine(folder, "Auto", "211.xml"), "<SaveFile FileName='自动' Type='211' TypeStr='支导线' SpriteStr='' Date='1'/>");
            // Each name is opened from a fresh Start on the same folder, because opening a file
            // leaves the menu scene.
            foreach (string name in new[] { "导线B", "起点A" })
            {
                Shell shell = Start(folder);
                Billing.Store.SetPaidForTest(true);
                // A purchase through PurchaseManager while the store answers paid unlocks the open
                // list, which is refused for unpaid users.
                GameObject.Find("GameManager").GetComponent<PurchaseManager>().OnPurchaseClicked();
                shell.Tap("OpenBtn");
                Assert.Equal(new[] { "导线B", "起点A" }, Labels("ProductsContainer/ScrollRect/Content"));
                Assert.Contains("坐标正算", shell.Tree());
                try
                {
                    shell.Tap(name);
                }
                catch (Exception)
                {
                    // The screen scripts are not in the build yet.
                }
                bool isList = name == "导线B";
                // The opened file's name is kept with a leading '/', and its Type chooses the
                // script and the help address; the test expects the file carrying
                // Scene='GameScene_Surveying' to load that scene.
                Assert.Equal(isList ? "/211.200.xml" : "/111.100.xml", SettingParas.fileName);
                Assert.Equal(isList ? "GameManager211" : "GameManager111", GameManagerHelper.ScriptName);
                Assert.Equal(isList ? "GameScene_Surveying" : "GameScene", Player.sceneName);
                Assert.Equal("https://example.com/survey/help/" + (isList ? "211" : "111"), GameManagerHelper.HelpUrl);
            }
        }

        [Fact]
        public void OnlyAPaidAnswerUnlocksAndTheUserIsToldOtherwise()
        {
            Shell shell = Start(NewFolder());
            shell.Tap("MoreBtn");
            shell.Tap("高级功能");
            Assert.False(SettingParas.isSeniorAccount);
            PurchaseManager purchase = GameObject.Find("GameManager").GetComponent<PurchaseManager>();
            // Each purchase path raises one red alert while the store answers unpaid, three in
            // all, and leaves the account unpaid.
            purchase.OnPurchaseClicked();
            purchase.OnRestoreClicked();
            purchase.OnRewardBtnClicked();
            Assert.False(SettingParas.isSeniorAccount);
            string[] told = Labels(null, "AlertContainer(Clone)");
            Assert.Equal(3, told.Length);
            Assert.All(told, t => Assert.StartsWith("<color=#ff0000ff>", t));
            Billing.Store.SetPaidForTest(true);
            // Restore unlocks only once the store answers paid.
            purchase.OnRestoreClicked();
            Assert.True(SettingParas.isSeniorAccount);
        }

        [Fact]
        public void SettingsAboutAutoSaveRefusedOpenRefusedAndAxisKeptAfterRestart()
        {
            string folder = NewFolder();
            Shell shell = Start(folder);
            shell.Tap("MoreBtn");
            // Both taps' reports are joined, so the official URL may have been opened by either
            // tap.
            Assert.Contains("opened URL " + SettingParas.officialUrl, shell.Run("tap 关于") + shell.Run("tap 前往官方微博"));
            shell.Tap("MoreBtn");
            shell.Tap("自动保存");
            Assert.Contains("自动保存为高级功能", shell.Tree());
            Assert.False(SettingParas.isAutoSave);
            // The choice is kept for when the user pays; resetting the toggle does not call its listener again.
            Assert.Equal("True", PlayerPrefs.GetString("isAutoSave"));
            Assert.False(Canvas.Find("SettingsContainer/PopItem3").GetComponent<Toggle>().isOn);
            shell.Tap("取消");
            shell.Tap("OpenBtn");
            // Open is refused for the unpaid user as well, and the products list stays hidden.
            Assert.Contains("打开保存为高级功能", shell.Tree());
            Assert.False(Canvas.Find("ProductsContainer").gameObject.activeInHierarchy);
            shell.Tap("取消");
            shell.Tap("MoreBtn");
            // Setting isOn fires the toggle's value-changed listener, which reports the inverted
            // axes and clears isXYInChina.
            Canvas.Find("SettingsContainer/PopItem4/Toggle2").GetComponent<Toggle>().isOn = true;
            Assert.Equal(new[] { "X/Y轴已倒置\nX轴为横轴，Y轴为纵轴" }, Labels(null, "AlertContainer(Clone)"));
            Assert.False(SettingParas.isXYInChina);
            // After a restart on the same folder, both axis toggles must still show the inverted
            // choice, whatever this static holds.
            Algorithm.Coordinate.isXVerticalAxis = true;
            App.Start(folder);
            Assert.False(SettingParas.isXYInChina);
            Assert.True(Canvas.Find("SettingsContainer/PopItem4/Toggle2").GetComponent<Toggle>().isOn);
            Assert.False(Canvas.Find("SettingsContainer/PopItem4/Toggle1").GetComponent<Toggle>().isOn);
        }
    }
}

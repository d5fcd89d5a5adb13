/*
 * Drives the levelling screens through the host Shell. A route's points are filled in by finding
 * input rows by their caption, the result is calculated, and the result tables are read cell by
 * cell from the scene. Settings change either through the Shell or through setting, which fires
 * the end-edit event directly so the alert it raises can be read before frames run. The tests
 * trace misclosure shared by distance or by station count, adding and deleting points, the
 * sights-count range, return paths and the auto-save of an attached route.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Host;
using InterfaceClass;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The levelling list screens 3111, 3121, 321 and 331 driven as the host builds them.
    /// </summary>
    public class LevelScreenTests
    {
        /// <summary>
        /// The container is looked up on each access, so it belongs to whichever screen is showing
        /// now.
        /// </summary>
        private static Transform main
        {
            get { return GameObject.Find("Canvas/MainContainer").transform; }
        }

        private static string result
        {
            get { return main.Find("BottomContainer/ResultLb").GetComponent<Text>().text; }
        }

        private static Shell open(params string[] taps)
        {
            // Every path starts from the levelling category of a fresh app, and each further
            // caption is tapped in order.
            Shell shell = App.Start();
            shell.Tap("水准测量");
            foreach (string tap in taps)
            {
                shell.Tap(tap);
            }
            return shell;
        }

        /// <summary>Types each value into the shown input row whose caption is the label before it.</summary>
        private static void enter(Shell shell, params string[] labelsAndValues)
        {
            Transform content = main.Find("ScrollRect/Content");
            for (int i = 0; i < labelsAndValues.Length; i += 2)
            {
                // Single throws unless exactly one shown row has this caption, so a caption that
                // is missing or shared by two visible rows fails the test.
                Transform row = Enumerable.Range(0, content.childCount).Select(k => content.GetChild(k))
                    .Single(t => t.Find("Label1") != null && t.Find("Label1").GetComponent<Text>().text == labelsAndValues[i]);
                shell.Type(Shell.PathOf(row.gameObject) + "/Input", labelsAndValues[i + 1]);
            }
        }

        /// <summary>The cells of row i of the shown table (Content2 small, Content3 big; row 0 is the title).</summary>
        private static string[] row(string table, int i)
        {
            Transform item = main.Find("ScrollRect/" + table).GetChild(i);
            // Labels are read from Label1 upward and stop at the first one missing, so a row
            // holding Label1 to Label7 gives seven cells.
            return Enumerable.Range(1, item.childCount).Select(k => item.Find("Label" + k)).TakeWhile(t => t != null)
                .Select(t => t.GetComponent<Text>().text).ToArray();
        }

        private static string[] alerts()
        {
            Transform canvas = GameObject.Find("Canvas").transform;
            // Every alert still on the canvas is collected in child order; the tests take Last()
            // as the newest.
            return Enumerable.Range(0, canvas.childCount).Select(i => canvas.GetChild(i)).Where(t => t.gameObject.name == "AlertContainer(Clone)")
                .Select(t => t.Find("Label").GetComponent<Text>().text).ToArray();
        }

        /// <summary>Ends an edit in a settings field without running frames, so the alert it raises can be read.</summary>
        private static void setting(int index, string value)
        {
            InputField input = GameObject.Find("Canvas").transform.Find("SettingsContainer/PopItem" + index + "/Input").GetComponent<InputField>();
            input.text = value;
            // The field's listener runs at once and no frame runs, so the alert it raised is still
            // on the canvas.
            input.onEndEdit.Invoke(value);
        }

        // The hand check: fh = -10.5 mm; by distance v = +4.2, +6.3 mm, otherwise +5.25 mm each.
        [Theory]
        [InlineData(true, "各测段总长度：250", "100.305m", "+0.30470m", "-0.30470m", "100.30470m")]
        [InlineData(false, "总测站数：2个", "100.306m", "+0.30575m", "-0.30575m", "100.30575m")]
        public void ClosedLoopHandCheckAndRedMisclosure(bool distances, string length, string tp1, string dh1, string dh2, string tp1Fine)
        {
            // Means: the back sight is 1501 mm and the fore sight at TP1 is 1200.5, giving +0.3005
            // m; the back at TP1 is 1299.5 and the fore at BM.A is 1610.5, giving −0.311 m; the
            // sum is −10.5 mm. TP1 is 100 + 0.3005 + 0.0042 = 100.3047 by distance, or 100 +
            // 0.3005 + 0.00525 = 100.30575 by stations, shown at 3 places as 100.305 and 100.306.
            Shell shell = open("闭合水准路线");
            if (distances)
            {
                shell.Tap("SetBtn");
                shell.Tap("输入距离");
                shell.Tap("SetBtn");
            }
            enter(shell, "已知高程", "100", "后视读数1", "1500", "后视读数2", "1502");
            if (distances)
            {
                enter(shell, "距下一点距离", "100");
            }
            shell.Tap("TP1");
            enter(shell, "前视读数1", "1200", "前视读数2", "1201", "后视读数1", "1300", "后视读数2", "1299");
            if (distances)
            {
                enter(shell, "距下一点距离", "150");
            }
            shell.Tap("BM.A 已知");
            enter(shell, "前视读数1", "1610", "前视读数2", "1611");
            shell.Tap("CalculateBtn");
            Assert.Equal("线路名：闭合水准路线\n已知高程：BM.A 100.000m\n闭合差：-10.5 < 40mm\n" + length, result);
            Assert.Equal(tp1, row("Content2", 2)[2]);
            Assert.Equal("100.000m", row("Content2", 3)[2]);
            // On the result screen an edit to PopItem4 only raises this alert; the limit is
            // changed later from the input screen.
            setting(4, "5");
            Assert.Equal(SettingParas.alertStr("请在输入数据时修改此参数"), alerts().Last());
            // Decimal places are set to 5 and reach the table once frames run, so it shows the
            // unrounded 100.30470 or 100.30575.
            setting(2, "5");
            Player.RunUntilIdle();
            Assert.Equal(new[] { "TP1", dh1, tp1Fine }, row("Content2", 2));
            // The full table's row 2 holds TP1's fore readings, the raw difference 1501 − 1200.5 =
            // +0.30050 m, the corrected difference and the height. Row 4 closes back on BM.A at
            // 100.00000 m.
            shell.Tap("BottomContainer/Button");
            Assert.Equal(new[] { "1", "TP1", "", "1200mm\n1201mm", "+0.30050m", dh1, tp1Fine }, row("Content3", 2));
            Assert.Equal(new[] { "2", "BM.A", "", "1610mm\n1611mm", "-0.31100m", dh2, "100.00000m" }, row("Content3", 4));
            shell.Tap("ReturnBtn");
            shell.Tap("SetBtn");
            shell.Type("PopItem4/Input", "10");
            shell.Tap("CalculateBtn");
            // Lowering the limit to 10 mm lets |−10.5| exceed it, and the misclosure line is
            // wrapped in red.
            Assert.Contains("\n<color=#ff0000ff>闭合差：-10.5 > 10mm</color>", result);
        }

        [Fact]
        public void OpenSpurGivesHeightsWithoutCheckAddsDeletesAndReturns()
        {
            Shell shell = open("支水准路线", "无往返支水准路线");
            enter(shell, "已知高程", "100", "后视读数1", "1500", "后视读数2", "1502");
            // On this input screen the bottom button adds a point; two adds and one confirmed
            // delete leave three points.
            shell.Tap("BottomContainer/Button");
            shell.Tap("BottomContainer/Button");
            shell.Tap("DotToggleItem(Clone)/DeleteBtn");
            shell.Tap("确定");
            Transform dots = main.Find("BottomContainer/ScrollRect/Content");
            Assert.Equal(3, dots.childCount);
            shell.Tap("TP1");
            // TP1: back mean 1501 − fore 1200 = +0.301 m. TP2: back 1301 − fore 1611 = −0.310 m,
            // so its height is 100.301 − 0.310 = 99.991 m. A one-way spur has no check, so the
            // result lists no misclosure.
            enter(shell, "前视读数1", "1200", "前视读数2", "1200", "后视读数1", "1300", "后视读数2", "1302");
            shell.Tap("TP2");
            enter(shell, "前视读数1", "1610", "前视读数2", "1612");
            shell.Tap("CalculateBtn");
            Assert.Equal("线路名：无往返支水准路线\n已知高程：BM.A 100m\n总测站数：2个", result);
            Assert.Equal(new[] { "TP1", "+0.301m", "100.301m" }, row("Content2", 2));
            Assert.Equal(new[] { "TP2", "-0.310m", "99.991m" }, row("Content2", 3));
            // The first return goes from the result back to the inputs, where calculate shows
            // again; the second reaches the spur menu.
            shell.Tap("ReturnBtn");
            Assert.True(main.Find("CalculateBtn").gameObject.activeInHierarchy);
            shell.Tap("ReturnBtn");
            Assert.Equal("支水准路线", GameObject.Find("Canvas/LogoContainer/Label").GetComponent<Text>().text);
        }

        // Deleting the end point of two leaves the start point known, with no delete button.
        [Fact]
        public void DeletingTheEndOfTwoKeepsTheStartKnown()
        {
            Shell shell = open("支水准路线", "无往返支水准路线");
            // In a new two-point route TP1 is the end point; confirming the delete leaves only the
            // known start.
            shell.Tap("TP1");
            shell.Tap("DeleteBtn");
            shell.Tap("确定");
            Assert.Contains("已知高程", shell.Tree());
            Assert.DoesNotContain("DeleteBtn", shell.Tree());
        }

        // One sight per point after the settings refuse 0 and 4; fh = -6 mm, +3 mm a station.
        [Fact]
        public void ThereAndBackTakesTheSightsCountAndReturns()
        {
            Shell shell = open("支水准路线", "往返支水准路线");
            shell.Tap("SetBtn");
            // Each refused value raises the range alert and leaves the count at its first value,
            // 2.
            foreach (string bad in new[] { "0", "4" })
            {
                setting(3, bad);
                Assert.Equal(SettingParas.alertStr("观测次数限制在1~3"), alerts().Last());
                Assert.Equal(2, SettingParas.sightsCount);
            }
            setting(3, "1");
            // Frames run before the settings are tapped again; after that no second back-reading
            // row is shown.
            Player.RunUntilIdle();
            shell.Tap("SetBtn");
            Assert.DoesNotContain("后视读数2", shell.Tree());
            enter(shell, "已知高程", "100", "后视读数1", "1500");
            shell.Tap("TP1");
            enter(shell, "前视读数1", "1200", "后视读数1", "1300");
            shell.Tap("BM.A 已知");
            enter(shell, "前视读数1", "1606");
            // Out: 1500 − 1200 = +0.300 m. Back: 1300 − 1606 = −0.306 m. fh = −6 mm, so TP1 = 100
            // + 0.300 + 0.003 = 100.303 m.
            shell.Tap("CalculateBtn");
            Assert.StartsWith("线路名：往返支水准路线\n", result);
            Assert.Contains("\n闭合差：-6 < 40mm\n总测站数：2个", result);
            Assert.Equal(new[] { "TP1", "+0.303m", "100.303m" }, row("Content2", 2));
            // The system back command goes from the result to the inputs and then to the spur
            // menu, as two ReturnBtn taps do.
            shell.Run("back");
            shell.Run("back");
            Assert.Equal("支水准路线", GameObject.Find("Canvas/LogoContainer/Label").GetComponent<Text>().text);
        }

        // A raised sights count reaches both reading arrays of every point: the end point, made a middle point by
        // an added point, shows its third back reading.
        [Fact]
        public void RaisedSightsCountReachesEveryPoint()
        {
            Shell shell = open("支水准路线", "无往返支水准路线");
            // The count is raised before the point is added, so both the new point and the old end
            // point take three sights.
            setting(3, "3");
            shell.Tap("BottomContainer/Button");
            shell.Tap("TP1");
            Assert.Contains("后视读数3", shell.Tree());
        }

        // fh = 0 - 10 mm; distances 200 and 300 m give +4 and +6 mm; B keeps its known height. A paid user's
        // auto-save keeps the distances, and B, which has no distance row, keeps none.
        [Fact]
        public void AttachedRouteGivesItsMisclosure()
        {
            Shell shell = App.Start();
            // Auto-save needs the paid features, so it is bought and turned on before the route
            // screen opens.
            App.BuyAndTurnOnAutoSave(shell);
            shell.Tap("水准测量");
            shell.Tap("附合水准路线");
            shell.Tap("SetBtn");
            shell.Tap("输入距离");
            shell.Tap("SetBtn");
            enter(shell, "已知高程", "100", "后视读数1", "1500", "后视读数2", "1500", "距下一点距离", "200");
            shell.Tap("TP1");
            enter(shell, "前视读数1", "1200", "前视读数2", "1200", "后视读数1", "1300", "后视读数2", "1300", "距下一点距离", "300");
            shell.Tap("BM.B 已知");
            enter(shell, "已知高程", "100.010", "前视读数1", "1600", "前视读数2", "1600");
            shell.Tap("CalculateBtn");
            Assert.Equal("线路名：附合水准路线\n已知高程：BM.A 100.000m ; BM.B 100.010m\n闭合差：-10 < 40mm\n各测段总长度：500m", result);
            Assert.Equal(new[] { "TP1", "+0.304m", "100.304m" }, row("Content2", 2));
            // B: −0.300 + 0.006 = −0.294 m, which lands on its known height of 100.010 m.
            Assert.Equal(new[] { "BM.B", "-0.294m", "100.010m" }, row("Content2", 3));
            shell.Tap("ReturnBtn");
            shell.Tap("ReturnBtn");
            // The file is read after both returns have left the screen; it sits under Auto in the
            // app's data path and is named by the screen id.
            XDocument saved = XDocument.Load(Path.Combine(Application.persistentDataPath, "Auto", "331.xml"));
            Assert.Equal(new[] { "200", "300", "0" }, saved.Root.Elements("Item").Select(e => (string)e.Attribute("Distance")));
        }
    }
}

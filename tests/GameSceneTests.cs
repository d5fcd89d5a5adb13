/*
 * Exercises the coordinate forward and inverse screens through the host Shell. Each test starts a
 * fresh app on its own folder, opens a leaf from the coordinate menu, types into named inputs and
 * taps the shared buttons. It then reads the result label or the input fields straight from the
 * scene. Between them the tests cover axis orientation, decimal places, angle format, copying a
 * result across screens, tolerant parsing, return to the menu, and a save that is refused while
 * unpaid and reopens once paid.
 */
using System;
using System.IO;
using Host;
using InterfaceClass;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Screens 111 and 121 driven as the host builds them: menu, leaf, typing, shared buttons.
    /// </summary>
    public class GameSceneTests
    {
        /// <summary>
        /// This folder is per instance, so SaveIsRefusedForTheUnpaidUser only sees files written by
        /// its own run.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), "uigame-" + Guid.NewGuid().ToString("N"));

        private Shell open(string leaf)
        {
            Shell shell = App.Start(data);
            shell.Tap("坐标计算");
            shell.Tap(leaf);
            return shell;
        }

        private static string text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        private static string input(string item)
        {
            return GameObject.Find("Canvas/MainContainer/ScrollRect/Content/" + item).GetComponent<InputField>().text;
        }

        private static string result
        {
            get { return text("Canvas/MainContainer/BottomContainer/Label1"); }
        }

        private static void type(Shell shell, params string[] pathsAndValues)
        {
            // Arguments come as path then value; an odd count would index past the end on the last
            // pair.
            for (int i = 0; i < pathsAndValues.Length; i += 2)
            {
                shell.Type(pathsAndValues[i], pathsAndValues[i + 1]);
            }
        }

        /// <summary>
        /// An azimuth of 30° and a distance of 100 from (1000, 2000) give ΔX = 100·cos30 = 86.603
        /// and ΔY = 100·sin30 = 50. With X vertical the point is (1086.603, 2050); otherwise the
        /// offsets swap, giving (1050, 2086.603). With 2 places the label rounds to 1086.60. The
        /// test expects the pasted value without trailing zeros: 1050.000 becomes 1050 and 1086.60
        /// becomes 1086.6.
        /// </summary>
        [Theory]
        [InlineData(true, true, 3, "X=1086.603m\nY=2050.000m", "1086.603")]
        [InlineData(false, true, 3, "X=1050.000m\nY=2086.603m", "1050")]
        [InlineData(true, false, 2, "X=1086.60\nY=2050.00", "1086.6")]
        public void ForwardGivesThePoint(bool xVertical, bool sexagesimal, int places, string expected, string pastedX)
        {
            Shell shell = open("坐标正算");
            // This is set after App.Start, which restores all statics, so the orientation lasts
            // only for this run.
            SettingParas.isXYInChina = xVertical;
            shell.Tap("SetBtn");
            // PopItem2 in the settings pop-up takes the number of decimal places used in the
            // result label.
            shell.Type("PopItem2/Input", places + string.Empty);
            type(shell, "Item1/Input", "1000", "Item2/Input", "2000", "Item7/Input", "100");
            if (sexagesimal)
            {
                type(shell, "Item5/Input1", "30", "Item5/Input2", "0", "Item5/Input3", "0");
            }
            else
            {
                // In the decimal-angle case the toggle under this caption switches the screen away
                // from degrees-minutes-seconds, and the azimuth is then typed into the single
                // field Item4/Input.
                shell.Tap("显示单位");
                shell.Tap("角度格式(度分秒)");
                shell.Type("Item4/Input", "30");
            }
            shell.Tap("CalculateBtn");
            Assert.Equal(expected, result);
            // The result is copied as the user sees it, and pasted into the start point.
            shell.Tap("ClearBtn");
            shell.Tap("Item0/Btn2");
            Assert.Equal(pastedX, input("Item1/Input"));
        }

        [Fact]
        public void InverseGivesAzimuthAndDistanceAndPastesFromTheOtherScreen()
        {
            Shell shell = open("坐标正算");
            type(shell, "Item1/Input", "1086.603", "Item2/Input", "2050");
            // The point typed on the forward screen is copied here. After returning and opening
            // the inverse screen, Item4/Btn2 pastes it, and the test expects it in Item5 and
            // Item6.
            shell.Tap("Item0/Btn1");
            shell.Tap("ReturnBtn");
            shell.Tap("坐标反算");
            type(shell, "Item1/Input", "1000", "Item2/Input", "2000");
            shell.Tap("Item4/Btn2");
            shell.Tap("SetBtn");
            Assert.Equal("1086.603", input("Item5/Input"));
            Assert.Equal("2050", input("Item6/Input"));
            shell.Tap("CalculateBtn");
            // From (1000, 2000) to (1086.603, 2050): ΔX = 86.603 and ΔY = 50, so the azimuth is
            // atan(50/86.603) = 30° and the distance is √(86.603² + 50²) = 100.
            Assert.Equal("坐标方位角=30°0′0″\n两点距离=100.000m", result);
            // The format caption is tapped with the inputs unchanged, so the recalculation differs
            // only in showing decimal degrees.
            shell.Tap("角度格式(度分秒)");
            shell.Tap("CalculateBtn");
            Assert.Equal("坐标方位角=30.000°\n两点距离=100.000m", result);
        }

        [Fact]
        public void UnparsableFieldAlertsAndCountsAsZero()
        {
            Shell shell = open("坐标正算");
            type(shell, "Item1/Input", "abc", "Item2/Input", "2000", "Item5/Input1", "30", "Item7/Input", "100");
            Assert.Contains("message: 有参数格式错误， 自动处理为0", shell.Run("tap CalculateBtn"));
            // 'abc' for the start X counts as 0, so X = 0 + 86.603 while Y = 2000 + 50.
            Assert.Equal("X=86.603m\nY=2050.000m", result);
        }

        [Theory]
        [InlineData("12-30-15", 12, 30, 15)]
        [InlineData("1.5-x-3.25", 1.5, 0, 3.25)]
        [InlineData("7", 7, 0, 0)]
        [InlineData("--", 0, 0, 0)]
        public void SexagesimalValuesAreTolerant(string dms, double d, double m, double s)
        {
            // The parts are split on '-'. An unparsable or empty part and any missing part become
            // 0, so '--' gives three zeros and '7' gives 7, 0, 0.
            Assert.Equal(new[] { d, m, s }, GameSceneFactory.getSexagesimalValues(dms));
        }

        [Theory]
        [InlineData("坐标正算", "ReturnBtn")]
        [InlineData("坐标反算", "back")]
        public void ReturnLandsOnTheMenuHoldingTheScreen(string leaf, string how)
        {
            Shell shell = open(leaf);
            // Covers both the on-screen return button and the system back command. Either one must
            // load MainScene with the coordinate menu open and the leaf listed again.
            if (how == "back")
            {
                shell.Run("back");
            }
            else
            {
                shell.Tap(how);
            }
            Assert.Equal("MainScene", StandIn.Player.sceneName);
            Assert.Equal("坐标计算", text("Canvas/LogoContainer/Label"));
            Assert.Contains(leaf, shell.Tree());
        }

        [Fact]
        public void SaveIsRefusedForTheUnpaidUser()
        {
            Shell shell = open("坐标正算");
            shell.Tap("SaveBtn");
            Assert.Contains("打开保存为高级功能", shell.Tree());
            // Tapping the buy caption while the store answers unpaid must leave the account unpaid
            // and write no saved file.
            shell.Tap("购买");
            Assert.False(SettingParas.isSeniorAccount);
            Assert.Empty(Directory.GetFiles(data, "*.xml"));
        }

        [Fact]
        public void SavedFileOpensFromTheMenuWithItsValues()
        {
            Shell shell = open("坐标正算");
            type(shell, "Item1/Input", "1000", "Item2/Input", "2000", "Item5/Input1", "30", "Item5/Input2", "15", "Item7/Input", "100");
            // The store answers paid before the save, so the purchase offered by the first SaveBtn
            // goes through, and the second SaveBtn asks for a file name.
            Billing.Store.SetPaidForTest(true);
            shell.Tap("SaveBtn");
            shell.Tap("购买");
            shell.Tap("SaveBtn");
            shell.Type("AlertWindowInput(Clone)/Input", "first");
            shell.Tap("确定");
            shell.Tap("ReturnBtn");
            shell.Tap("OpenBtn");
            // 'first' is the name typed at save time and is listed on the open screen. Opening it
            // must restore the forward screen and every typed value, including the minutes field.
            shell.Tap("first");
            Assert.Equal("坐标正算", text("Canvas/LogoContainer/Label"));
            Assert.Equal(new[] { "1000", "2000", "30", "15", "100" },
                new[] { input("Item1/Input"), input("Item2/Input"), input("Item5/Input1"), input("Item5/Input2"), input("Item7/Input") });
        }
    }
}

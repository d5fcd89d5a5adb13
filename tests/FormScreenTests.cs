/*
 * Drives the single-result calculator screens through the host Shell. open starts a fresh app on
 * this instance's folder, sets the angle mode and taps down the menu path. calculate types the
 * inputs, taps calculate and returns the bottom label together with whatever the host reported.
 * Each case is checked against a hand-worked value, and an empty report string means the host
 * raised no message.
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
    /// Screens 131-561 as the host builds them: menu path, typing into ItemN/Input(N), calculate, Label1.
    /// </summary>
    public class FormScreenTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test case, so each case gets its own data folder.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), "forms-" + Guid.NewGuid().ToString("N"));

        private Shell open(string menuPath, bool sexagesimal)
        {
            Shell shell = App.Start(data);
            // This is set after App.Start, which restores every static to its first value, and
            // before the menu taps so that the screen is built in this angle mode. The cases show
            // the same screen taking its angle in a different field in each mode: Item2/Input1 in
            // one and Item1/Input in the other.
            SettingParas.isSexagesimalForAngle = sexagesimal;
            foreach (string caption in menuPath.Split('>'))
            {
                shell.Tap(caption);
            }
            return shell;
        }

        /// <summary>
        /// Types inputs ("ItemN/InputName=value" pairs separated by ';'), taps calculate and gives
        /// {Label1's text, the messages the host reports}.
        /// </summary>
        private static string[] calculate(Shell shell, string inputs)
        {
            // Pairs are split on ';' and then on '=', so a typed value may not contain either
            // character.
            foreach (string pair in inputs.Split(';'))
            {
                string[] parts = pair.Split('=');
                shell.Type(parts[0], parts[1]);
            }
            string reports = shell.Run("tap CalculateBtn");
            return new[] { GameObject.Find("Canvas/MainContainer/BottomContainer/Label1").GetComponent<Text>().text, reports };
        }

        /// <summary>
        /// Worked first case: with a 30° rotation and origin (1000, 2000), Xp = 1000 + 100·cos30 −
        /// 50·sin30 = 1061.603 and Yp = 2000 + 100·sin30 + 50·cos30 = 2093.301; the second case
        /// turns the point back. The azimuth cases give 30 + 180 − 100 = 110°. 30°15′36″ = 30 +
        /// 0.25 + 0.01 = 30.260°, and 1 rad = 57.2958° ≈ 57°17′45″.
        /// </summary>
        [Theory]
        [InlineData("坐标计算>建筑坐标转城市坐标", true, "Item1/Input=100;Item2/Input=50;Item5/Input1=30;Item8/Input=1000;Item9/Input=2000",
            "Xp=1061.603m\nYp=2093.301m")]
        [InlineData("坐标计算>城市坐标转建筑坐标", false, "Item1/Input=1061.603;Item2/Input=2093.301;Item4/Input=30;Item8/Input=1000;Item9/Input=2000",
            "Xp'=100.000m\nYp'=50.000m")]
        [InlineData("导线测量>方位角推算", true, "Item2/Input1=30;Item5/Input1=100",
            "α<size=30>前</size>=α<size=30>后</size>+180°-β<size=30>右</size>\n=110°0′0″")]
        [InlineData("导线测量>方位角推算", false, "Item1/Input=30;Item4/Input=100",
            "α<size=30>前</size>=α<size=30>后</size>+180°-β<size=30>右</size>\n=110.000°")]
        [InlineData("换算工具>度分秒转角度", true, "Item1/Input=30;Item2/Input=15;Item3/Input=36", "30.260°")]
        [InlineData("换算工具>角度转度分秒", true, "Item1/Input=30.26", "30°15′36″")]
        [InlineData("换算工具>角度转弧度", true, "Item2/Input1=180", "3.142 rad")]
        [InlineData("换算工具>角度转弧度", false, "Item1/Input=90", "1.571 rad")]
        [InlineData("换算工具>弧度转角度", true, "Item1/Input=1", "57°17′45″")]
        [InlineData("换算工具>弧度转角度", false, "Item1/Input=1", "57.296°")]
        [InlineData("换算工具>点到直线的距离", true, "Item1/Input=0;Item2/Input=0;Item5/Input=0;Item6/Input=10;Item9/Input=10;Item10/Input=0",
            "7.071m")]
        [InlineData("换算工具>两直线交点", true,
            "Item1/Input=0;Item2/Input=0;Item5/Input=10;Item6/Input=10;Item9/Input=0;Item10/Input=10;Item13/Input=10;Item14/Input=0",
            "X=5.000m\nY=5.000m\n两直线夹角为90.000°")]
        [InlineData("换算工具>两直线交点", true,
            "Item1/Input=0;Item2/Input=0;Item5/Input=10;Item6/Input=10;Item9/Input=0;Item10/Input=1;Item13/Input=10;Item14/Input=11",
            "无法求出交点坐标\n两直线夹角为0.000°")]
        public void ScreenShowsItsResult(string menuPath, bool sexagesimal, string inputs, string expected)
        {
            // The point (0, 0) lies 10/√2 = 7.071 from the line through (0, 10) and (10, 0). The
            // lines (0,0)-(10,10) and (0,10)-(10,0) cross at (5, 5) at 90°, while (0,1)-(10,11) is
            // parallel to the first line, so no crossing point is found.
            Shell shell = open(menuPath, sexagesimal);
            Assert.Equal(new[] { expected, string.Empty }, calculate(shell, inputs));
        }

        [Fact]
        public void UnparsableFieldAlertsAndCountsAsZero()
        {
            Shell shell = open("换算工具>度分秒转角度", true);
            // 'abc' counts as 0 degrees, so the result is 0 + 15/60 + 36/3600 = 0.260°, and the
            // host reports the alert as a single message line.
            Assert.Equal(new[] { "0.260°", "message: 有参数格式错误， 自动处理为0\n" },
                calculate(shell, "Item1/Input=abc;Item2/Input=15;Item3/Input=36"));
        }
    }
}

/*
 * Runs the intersection screens through the host Shell with one theory. Each case starts a fresh
 * app on a new temporary folder and opens a leaf under the intersection menu. It then replays a
 * step list in which the key 'tap' taps a caption and any other key types into that input path.
 * Finally it compares the result label after calculate.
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
    /// Screens 411-441 through the host: menu, typing, calculate, result label. Cases are built
    /// from A (0, 0), B (0, 100), P (50, 50), P to the left of A→B.
    /// </summary>
    public class IntersectionScreenTests
    {
        /// <summary>
        /// steps: "path=text" types into an input, "tap=text" taps, separated by ';'.
        /// </summary>
        [Theory]
        [InlineData("测角交会", "Item1/Input=0;Item2/Input=0;Item8/Input=0;Item9/Input=100;Item5/Input1=45;Item12/Input1=45",
            "X=50.000m\nY=50.000m")]
        [InlineData("测角交会", "tap=SetBtn;tap=角度格式(度分秒);Item1/Input=0;Item2/Input=0;Item8/Input=0;Item9/Input=100;Item4/Input=45;Item11/Input=45",
            "X=50.000m\nY=50.000m")]
        [InlineData("距离交会", "Item1/Input=0;Item2/Input=0;Item4/Input=70.711;Item7/Input=0;Item8/Input=100;Item10/Input=70.711",
            "X=50.000m\nY=50.000m\n检验：a=70.711m  b=70.711m")]
        [InlineData("距离交会", "Item1/Input=0;Item2/Input=0;Item4/Input=40;Item7/Input=0;Item8/Input=100;Item10/Input=40",
            "X=NaNm\nY=NaNm\n检验：a=NaNm  b=NaNm")]
        [InlineData("边角交会", "Item1/Input=0;Item2/Input=0;Item4/Input=70.711;Item7/Input=0;Item8/Input=100;Item10/Input=70.711;Item13/Input1=90",
            "X=50.000m\nY=50.000m\n角度闭合差：f=0°0′2″")]
        [InlineData("方向后方交会", "Item1/Input=0;Item2/Input=0;Item5/Input=0;Item6/Input=100;Item9/Input=100;Item10/Input=50;Item13/Input1=225;Item16/Input1=135;Item19/Input1=0",
            "X=50.000m\nY=50.000m")]
        public void ScreenGivesTheIntersection(string leaf, string steps, string expected)
        {
            // 70.711 ≈ √(50² + 50²) puts P at (50, 50). With both distances at 40, the circles
            // round A and B, which are 100 apart, never meet because 40 + 40 < 100, and every
            // output shows NaN. In the side-angle case the rounded 70.711 makes the computed angle
            // at P about 1.9″ short of 90°, which shows as 0°0′2″.
            Shell shell = App.Start();
            shell.Tap("交会测量");
            shell.Tap(leaf);
            foreach (string step in steps.Split(';'))
            {
                // Steps split on '=', so neither paths nor values may contain it, and an input can
                // never be named 'tap'.
                string[] kv = step.Split('=');
                if (kv[0] == "tap")
                {
                    shell.Tap(kv[1]);
                }
                else
                {
                    shell.Type(kv[0], kv[1]);
                }
            }
            shell.Tap("CalculateBtn");
            Assert.Equal(expected, GameObject.Find("Canvas/MainContainer/BottomContainer/Label1").GetComponent<Text>().text);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Algorithm;
using Host;
using InterfaceClass;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The traverse list screens as the host builds them: menu, point strip, settings, calculation,
    /// result views. Known points are typed, unknown ones come out of the screen's small table.
    /// </summary>
    public class TraverseScreenTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own temp folder,
        /// and the auto-save file checked later lands under it.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), "trav-" + Guid.NewGuid().ToString("N"));
        private Shell shell;

        /// <summary>
        /// Keys are screen codes; values are the menu leaves tapped after the traverse entry. The
        /// last leaf is the screen's title, which later tests look for in the menu tree and tap
        /// again.
        /// </summary>
        private static readonly Dictionary<string, string[]> menu = new Dictionary<string, string[]>
        {
            { "211", new[] { "支导线" } }, { "2211", new[] { "闭合导线", "闭合导线1" } }, { "2221", new[] { "闭合导线", "闭合导线2" } },
            { "2311", new[] { "附合导线", "双定向附合导线" } }, { "2321", new[] { "附合导线", "单定向附合导线" } }, { "2331", new[] { "附合导线", "无定向附合导线" } }
        };

        /// <summary>
        /// Fixed plane coordinates in metres. A and B start the traverse, P1 and P2 are
        /// intermediate, and C and D close it. L1 to L3 form a loop back to B, and L1 equals the
        /// point-2 coordinates that the hand-check test expects.
        /// </summary>
        private static readonly double[] A = { 800, 1700 }, B = { 1000, 2000 }, P1 = { 1120, 2080 }, P2 = { 1180, 2230 },
            C = { 1330, 2260 }, D = { 1400, 2450 }, L1 = { 1103.939, 2103.933 }, L2 = { 1222.604, 2066.396 }, L3 = { 1235.187, 1934.674 };

        private void open(string screen, bool isLeft, bool sexagesimal, bool paid = false)
        {
            shell = App.Start(data);
            // The angle format flag is set before navigating, so the screen reads it when it is
            // built.
            SettingParas.isSexagesimalForAngle = sexagesimal;
            if (paid)
            {
                // Buying turns on auto-save, so the screen opened next can load and write its
                // auto-save file.
                App.BuyAndTurnOnAutoSave(shell);
                Assert.True(SettingParas.isAutoSave);
            }
            shell.Tap("导线测量");
            foreach (string leaf in menu[screen])
            {
                shell.Tap(leaf);
            }
            // SetBtn is tapped once to reach the left/right angle choice and again after choosing
            // it.
            shell.Tap("SetBtn");
            shell.Tap(isLeft ? "左角" : "右角");
            shell.Tap("SetBtn");
        }

        private static List<TraverseHItem> points
        {
            // The live list of the point strip's items is read anew each time, because adding or
            // deleting points changes it.
            get { return TraverseVItems.hItems; }
        }

        private static string text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        private static string result
        {
            get { return text("Canvas/MainContainer/BottomContainer/ResultLb"); }
        }

        /// <summary>Selects point i and types its panel's rows; "d m s" goes to the next d-m-s row.</summary>
        private void fill(int i, params string[] values)
        {
            points[i].toggle.isOn = true;
            // Selecting a point builds its input panel only after the player runs, so typing
            // before this would find no inputs.
            Player.RunUntilIdle();
            // c is TraverseHItem.Count, which is part of every input name; a counts only the d-m-s
            // rows.
            int c = TraverseHItem.Count, a = 0;
            for (int k = 0; k < values.Length; k++)
            {
                // A value with exactly three space-separated parts is a d-m-s angle. Anything
                // else, including a decimal angle, is typed as one plain row.
                string[] dms = values[k].Split(' ');
                if (dms.Length == 3)
                {
                    a++;
                    for (int j = 0; j < 3; j++)
                    {
                        shell.Type("InputItem2" + c + "-" + a + "/Input" + (j + 1), dms[j]);
                    }
                }
                else
                {
                    // Plain rows are numbered by the value's position among all values. For
                    // fill(0, "1000", "2000", "147.02", "103 2 48", "45 0 0"), the plain rows
                    // become -1 to -3, and the two angles become d-m-s rows -1 and -2.
                    shell.Type("InputItem1" + c + "-" + (k + 1) + "/Input", values[k]);
                }
            }
        }

        private static string[][] smallRows()
        {
            Transform content = GameObject.Find("Canvas/MainContainer/ScrollRect/Content2").transform;
            // Child 0 is skipped, so a table of n children yields n−1 rows. Each row holds Label1
            // to Label3: name, x with "m" and y with "m".
            return Enumerable.Range(1, content.childCount - 1).Select(i => new[] { 1, 2, 3 }
                .Select(j => content.GetChild(i).Find("Label" + j).GetComponent<Text>().text).ToArray()).ToArray();
        }

        private static double az(double[] p, double[] q)
        {
            // The azimuth runs from the x axis toward the y axis. Atan2 gives (−π, π], and adding
            // 2π before the modulo maps it to [0, 2π); for example, az(B, A) = atan2(−300, −200) +
            // 2π ≈ 4.124 rad.
            return (Math.Atan2(q[1] - p[1], q[0] - p[0]) + 2 * Math.PI) % (2 * Math.PI);
        }

        private static double dist(double[] p, double[] q)
        {
            return Math.Sqrt(Math.Pow(q[0] - p[0], 2) + Math.Pow(q[1] - p[1], 2));
        }

        private static string n(double v)
        {
            // The "R" format round-trips, so the screen parses back exactly the double that the
            // expected coordinates were built from.
            return v.ToString("R");
        }

        /// <summary>The turning angle at q in decimal degrees, on the chosen side of the direction of travel.</summary>
        private static string angle(double[] p, double[] q, double[] r, bool isLeft)
        {
            // The result is az(q,r) − az(q,p) taken clockwise in map terms, where az(q,p) =
            // az(p,q) + π. The extra 2π keeps the operand positive, because the difference lies in
            // (−2π, 2π). A straight line gives 180 on either side, and the right angle is 360
            // minus the left one.
            double b = (az(q, r) - az(p, q) + 3 * Math.PI) % (2 * Math.PI);
            return n((isLeft ? b : 2 * Math.PI - b) * 180 / Math.PI);
        }

        private static double[] shift(double[] p, double[] o, double share)
        {
            // With share equal to the distance run so far divided by the total length, this
            // spreads the closing offset along the legs in proportion to length.
            return new[] { p[0] + o[0] * share, p[1] + o[1] * share };
        }

        /// <summary>
        /// Opens screen, adds the points it needs (and deletes one more), types a traverse built from
        /// known coordinates and calculates. The last known point(s) of 2311/2321 are moved by
        /// offset·(3, −4) cm, so f = offset·0.05 m. Returns the coordinates the table must show.
        /// </summary>
        private double[][] calculate(string screen, bool isLeft, bool interior, double offset)
        {
            // Angles are typed as decimal degrees, so each is one token, and fill puts it in a
            // plain row.
            open(screen, isLeft, false);
            // The vector length is offset·0.05 m: offset 1 gives f = 0.05 m, and offset 100 gives
            // 5 m.
            double[] o = { 0.03 * offset, -0.04 * offset };
            double sum = dist(B, P1) + dist(P1, P2) + dist(P2, C);
            Func<double[], string[]> xy = p => new[] { n(p[0]), n(p[1]) };
            string[][] rows;
            double[][] expected;
            switch (screen)
            {
                case "211":
                    rows = new[] { xy(A), xy(B).Concat(new[] { n(dist(B, P1)), angle(A, B, P1, isLeft) }).ToArray(),
                        new[] { n(dist(P1, P2)), angle(B, P1, P2, isLeft) }, new[] { n(dist(P2, C)), angle(P1, P2, C, isLeft) }, new string[0] };
                    expected = new[] { A, B, P1, P2, C };
                    break;
                case "2221":
                    // The first row carries the connecting angle at B from A toward L1, and the B
                    // row carries the loop angle L3-B-L1. The final empty row is B reached again,
                    // and the table must compute it.
                    rows = new[] { xy(A).Concat(new[] { angle(A, B, L1, isLeft) }).ToArray(),
                        xy(B).Concat(new[] { n(dist(B, L1)), angle(L3, B, L1, isLeft) }).ToArray(), new[] { n(dist(L1, L2)), angle(B, L1, L2, isLeft) },
                        new[] { n(dist(L2, L3)), angle(L1, L2, L3, isLeft) }, new[] { n(dist(L3, B)), angle(L2, L3, B, isLeft) }, new string[0] };
                    expected = new[] { A, B, L1, L2, L3, B };
                    break;
                case "2331":
                    // Every length is scaled by 1.0002, so the measured closing side L' comes out
                    // 1.0002 times the true B–C length. The screen must rescale this, because the
                    // expected coordinates are the true ones.
                    rows = new[] { xy(B).Concat(new[] { n(dist(B, P1) * 1.0002) }).ToArray(), new[] { n(dist(P1, P2) * 1.0002), angle(B, P1, P2, isLeft) },
                        new[] { n(dist(P2, C) * 1.0002), angle(P1, P2, C, isLeft) }, xy(C) };
                    expected = new[] { B, P1, P2, C };
                    break;
                default:
                    rows = new[] { xy(A), xy(B).Concat(new[] { n(dist(B, P1)), angle(A, B, P1, isLeft) }).ToArray(),
                        new[] { n(dist(P1, P2)), angle(B, P1, P2, isLeft) }, new[] { n(dist(P2, C)), angle(P1, P2, C, isLeft) },
                        xy(shift(C, o, 1)).Concat(screen == "2311" ? new[] { angle(P2, C, D, isLeft) } : new string[0]).ToArray(), xy(shift(D, o, 1)) };
                    // The typed end point is off by o, so the adjusted intermediate points are
                    // expected to move by o times their share of the length. For example, P1 moves
                    // by o·144.222/458.748.
                    expected = new[] { A, B, shift(P1, o, dist(B, P1) / sum), shift(P2, o, (dist(B, P1) + dist(P1, P2)) / sum), shift(C, o, 1), shift(D, o, 1) };
                    if (screen == "2321")
                    {
                        rows = rows.Take(5).ToArray();
                        expected = expected.Take(5).ToArray();
                    }
                    break;
            }
            // The loop adds points until there is one more than needed, so the following delete
            // and confirm bring the count back to rows.Length and exercise deletion.
            while (points.Count <= rows.Length)
            {
                shell.Tap("BottomContainer/Button");
            }
            shell.Tap("DeleteBtn");
            shell.Tap("确定");
            Assert.Equal(rows.Length, points.Count);
            for (int i = 0; i < rows.Length; i++)
            {
                // Empty rows are points the calculation has to fill in, so nothing is typed for
                // them.
                if (rows[i].Length > 0)
                {
                    fill(i, rows[i]);
                }
            }
            shell.Tap("CalculateBtn");
            if (screen == "2221")
            {
                // A closed traverse asks whether the angles are interior. Here the left angles are
                // the interior ones.
                shell.Tap(interior ? "是，为内角" : "否，为外角");
            }
            if (screen == "2331")
            {
                // The assumed starting azimuth is typed in decimal degrees, 10° off the true one,
                // so the reported assumed closing azimuth is az(B, C) + π/18.
                shell.Type("AlertWindowInput(Clone)/Input", n(az(B, P1) * 180 / Math.PI + 10));
                shell.Tap("确定");
            }
            return expected;
        }

        [Theory]
        [InlineData("211", false, true)]
        [InlineData("2221", true, true)]
        [InlineData("2221", false, false)]
        [InlineData("2311", false, true)]
        [InlineData("2321", true, true)]
        [InlineData("2331", false, true)]
        public void ScreenComputesAKnownTraverse(string screen, bool isLeft, bool interior)
        {
            double[][] expected = calculate(screen, isLeft, interior, 1);
            if (screen == "2221" || screen == "2311")
            {
                // The angle-misclosure tolerance input in the settings shows 40 for these screens,
                // matching the 40″ in the result text.
                Assert.Equal("40", GameObject.Find("Canvas").transform.Find("SettingsContainer/PopItem4/Input").GetComponent<InputField>().text);
            }
            string[][] rows = smallRows();
            Assert.Equal(expected.Length, rows.Length);
            for (int i = 0; i < rows.Length; i++)
            {
                // Index 0 holds the point name, so the x and y labels are compared as rounded
                // values with a metre suffix.
                Assert.Equal(MathTools.RoundStr(expected[i][0]) + "m", rows[i][1]);
                Assert.Equal(MathTools.RoundStr(expected[i][1]) + "m", rows[i][2]);
            }
            double sum = dist(B, P1) + dist(P1, P2) + dist(P2, C), l = dist(B, C);
            string r = result;
            // Red rich-text tags mark an out-of-tolerance line, so their absence means every check
            // passed.
            Assert.DoesNotContain("<color", r);
            switch (screen)
            {
                case "211":
                    Assert.Contains("导线全长[D]：" + MathTools.Round(sum) + "m", r);
                    break;
                case "2221":
                    Assert.Contains("角度闭合差fβ：0.000° < 40″", r);
                    Assert.Contains("f=0m", r);
                    break;
                case "2331":
                    Assert.Contains("假定闭合边方位角α：" + MathTools.Rad2DegStr(az(B, C) + Math.PI / 18, true), r);
                    Assert.Contains("闭合边长L：" + l.SimplifyRoundStr() + "m\n假定闭合边长L'：" + (l * 1.0002).SimplifyRoundStr() + "m", r);
                    break;
                default:
                    // With offset 1, T = 0.05 / 458.748 ≈ 1/9175, which is within 1/2000.
                    Assert.Contains("f=0.05m\n导线全长相对闭合差T：" + (0.05 / sum).FractionStr() + " < 1/2000", r);
                    break;
            }

            // After a calculation, the add button toggles between the big table (Content3) and the
            // small one. The big table has one child more than the number of points.
            shell.Tap("BottomContainer/Button");
            Transform big = GameObject.Find("Canvas/MainContainer/ScrollRect/Content3").transform;
            Assert.Equal(expected.Length + 1, big.childCount);
            shell.Tap("BottomContainer/Button");
            Assert.Equal(expected.Length, smallRows().Length);
            // The first return leaves the result view for the input view, where CalculateBtn
            // exists again. The second goes back to the main scene.
            shell.Tap("ReturnBtn");
            Assert.NotNull(GameObject.Find("Canvas/MainContainer/CalculateBtn"));
            shell.Tap("ReturnBtn");
            Assert.Equal("MainScene", Player.sceneName);
            Assert.Contains(menu[screen].Last(), shell.Tree());
        }

        // Deleting the end point of three and adding one leaves B a known point.
        [Fact]
        public void OpenTraverseKeepsBKnownWhenItsEndIsReplaced()
        {
            open("211", false, true);
            shell.Tap("T1");
            shell.Tap("DeleteBtn");
            shell.Tap("确定");
            shell.Tap("BottomContainer/Button");
            // After deleting T1 and adding a point, the type indices must read 1, 2, 4.
            Assert.Equal(new[] { 1, 2, 4 }, points.Select(p => p.typeIndex));
        }

        // Each list screen: past five points an add shifts the strip by one dot; after the big table is shrunk, a
        // setting redraws the small one.
        [Theory]
        [InlineData("导线测量/支导线", null)]
        [InlineData("导线测量/闭合导线/闭合导线1", "是，为内角")]
        [InlineData("导线测量/闭合导线/闭合导线2", "是，为内角")]
        [InlineData("导线测量/附合导线/双定向附合导线", null)]
        [InlineData("导线测量/附合导线/单定向附合导线", null)]
        [InlineData("导线测量/附合导线/无定向附合导线", "确定")]
        [InlineData("水准测量/支水准路线/无往返支水准路线", null)]
        [InlineData("水准测量/支水准路线/往返支水准路线", null)]
        [InlineData("水准测量/闭合水准路线", null)]
        [InlineData("水准测量/附合水准路线", null)]
        public void StripScrollsADotAPointAndShrinkKeepsTheSmallTable(string menuPath, string answer)
        {
            shell = App.Start(data);
            foreach (string leaf in menuPath.Split('/'))
            {
                shell.Tap(leaf);
            }
            Transform strip = GameObject.Find("Canvas/MainContainer/BottomContainer/ScrollRect/Content").transform;
            float x = strip.position.x;
            while (strip.childCount < 7)
            {
                shell.Tap("BottomContainer/Button");
            }
            // The seventh point moves the strip left by one dot step of 320.
            Assert.Equal(x - 320, strip.position.x);
            shell.Tap("CalculateBtn");
            if (answer != null)
            {
                // Some screens ask a question before calculating, and answer picks the reply.
                shell.Tap(answer);
            }
            // The first tap enlarges to the big table and the second shrinks back, before a
            // settings change forces a redraw.
            shell.Tap("BottomContainer/Button");
            shell.Tap("BottomContainer/Button");
            shell.Tap("SetBtn");
            shell.Tap("显示单位");
            Transform view = GameObject.Find("Canvas/MainContainer/ScrollRect").transform;
            Assert.False(view.Find("Content3").gameObject.activeInHierarchy);
            Assert.True(view.Find("Content2").gameObject.activeInHierarchy);
        }

        [Theory]
        [InlineData("2221", false, true, 1, "角度闭合差fβ")] // right angles are exterior here, answered as interior
        [InlineData("2321", true, true, 100, "导线全长相对闭合差T")] // C is 5 m off
        public void OutOfToleranceIsRed(string screen, bool isLeft, bool interior, double offset, string line)
        {
            calculate(screen, isLeft, interior, offset);
            // The colour tag and a newline come just before the failing line's label.
            Assert.Contains("<color=#ff0000ff>\n" + line, result);
        }

        // The input view opens with no result panel and no delete button; only a selected unknown point shows one. Help opens its URL.
        [Fact]
        public void InputViewStartsBareAndHelpOpensItsUrl()
        {
            open("211", true, true);
            Transform canvas = GameObject.Find("Canvas").transform;
            Assert.False(canvas.Find("MainContainer/ScrollRect/Content2").gameObject.activeInHierarchy);
            Assert.False(canvas.Find("MainContainer/ScrollRect/Content3").gameObject.activeInHierarchy);
            Assert.All(points, p => Assert.False(p.deleteBtn.gameObject.activeInHierarchy));
            points[2].toggle.isOn = true;
            Player.RunUntilIdle();
            // Index 2 is the end point that the open traverse computes, so selecting it shows its
            // delete button. Selecting the known point 1 hides it again.
            Assert.True(points[2].deleteBtn.gameObject.activeInHierarchy);
            points[1].toggle.isOn = true;
            Player.RunUntilIdle();
            Assert.All(points, p => Assert.False(p.deleteBtn.gameObject.activeInHierarchy));

            shell.Run("tap HelpBtn");
            Assert.True(canvas.Find("HelpContainer").gameObject.activeInHierarchy);
            // Run returns the shell's printed output, so the expected text ends with a newline.
            Assert.Equal("opened URL https://example.com/survey/help/211" + Environment.NewLine, shell.Run("tap UrlBtn"));
            shell.Tap("CloseBtn");
            Assert.False(canvas.Find("HelpContainer").gameObject.activeInHierarchy);
        }

        [Fact]
        public void ClosedTraverseHandCheck()
        {
            open("2211", true, true);
            // Two added points give the start point plus four legs.
            shell.Tap("BottomContainer/Button");
            shell.Tap("BottomContainer/Button");
            // The start row holds x, y, first distance, first angle and the start azimuth in
            // d-m-s.
            fill(0, "1000", "2000", "147.02", "103 2 48", "45 0 0");
            string[][] legs = { new[] { "124.47", "117 27 24" }, new[] { "132.30", "113 0 18" }, new[] { "165.68", "110 58 42" }, new[] { "164.02", "95 30 12" } };
            for (int i = 1; i <= 4; i++)
            {
                fill(i, legs[i - 1]);
                // The name typed for each leg point is its number, 2 to 5.
                shell.Type("DotInput/Input", (i + 1) + string.Empty);
            }
            shell.Tap("CalculateBtn");
            shell.Tap("是，为内角");
            // The whole label is compared, so any change to line order, rounding or wording breaks
            // this.
            Assert.Equal("线路名：闭合导线控制测量\n角度闭合差fβ：-0°0′36″ < 40″\n导线全长[D]：733.49m\nfx=0.101m fy=0.13m f=0.165m\n"
                + "导线全长相对闭合差T：1/4452 < 1/2000", result);
            // Row 1 is point 2, whose adjusted coordinates equal L1.
            Assert.Equal(new[] { "2", "1103.939m", "2103.933m" }, smallRows()[1]);
        }

        // Switched to decimal degrees, the start point's azimuth row is shown with the value typed as d-m-s.
        [Fact]
        public void StartAzimuthFollowsTheAngleFormat()
        {
            open("2211", true, true);
            fill(0, "1000", "2000", "147.02", "103 2 48", "45 30 0");
            shell.Tap("SetBtn");
            shell.Tap("角度格式(度分秒)");
            // The azimuth was the fifth value typed, so its plain row has suffix -5.
            GameObject azimuth = GameObject.Find("Canvas/MainContainer/ScrollRect/Content/InputItem1" + TraverseHItem.Count + "-5");
            Assert.NotNull(azimuth);
            // Typed as 45 30 0, it reads 45.5 in decimal degrees.
            Assert.Equal("45.5", azimuth.transform.Find("Input").GetComponent<InputField>().text);
        }

        [Fact]
        public void PaidAutoSaveIsLoadedAfterStartWithItsSide()
        {
            open("2321", true, true, paid: true);
            // The screen opens with four points, and one is added before typing.
            Assert.Equal(4, points.Count);
            shell.Tap("BottomContainer/Button");
            fill(0, "123", "456");
            shell.Tap("ReturnBtn");
            // Returning with auto-save on writes the screen's file under the Auto folder, named by
            // its screen code.
            Assert.True(File.Exists(Path.Combine(data, "Auto", "2321.xml")));

            // The flag is cleared before reopening, so a true value afterwards can only come from
            // the saved file, which stored the left side chosen in open.
            SettingParas.isTraverseLeft = false;
            shell.Tap("单定向附合导线");
            Assert.Equal(5, points.Count);
            // The point count and the typed x come back from the file as well.
            Assert.Equal(123, points[0].point.actualCor.x);
            Assert.True(SettingParas.isTraverseLeft);
            Transform side = GameObject.Find("Canvas").transform.Find("SettingsContainer/PopItem2");
            Assert.True(side.Find("Toggle1").GetComponent<Toggle>().isOn);
            Assert.False(side.Find("Toggle2").GetComponent<Toggle>().isOn);
        }
    }
}

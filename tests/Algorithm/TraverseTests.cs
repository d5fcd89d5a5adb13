/*
 * Tests TraverseCalculation for each TraverseRouteType. Points are built from known true
 * coordinates, lengths and turning angles are derived from them, the unknown points are zeroed,
 * and calculate() must put them back. calculate() writes results into the TraversePoint objects
 * and returns an array of misclosure figures whose length and layout depend on the route type. As
 * the asserts show, a leg's azimuth is stored on its start point and its coordinate increment on
 * its end point. Azimuths run from +x toward +y, as in Az. The tolerance test calls isFbInRange
 * and isTInRange on hand-made arrays.
 */
using System;
using System.Linq;
using Algorithm;
using Xunit;

namespace Tests
{
    public class TraverseTests
    {
        /// <summary>
        /// One arc-second in radians.
        /// </summary>
        const double Sec = Math.PI / 180 / 3600;

        static double Rad(double d, double m, double s) { return (d + m / 60 + s / 3600) * Math.PI / 180; }

        /// <summary>
        /// Uses atan2 from +x toward +y, shifted into [0, 2π).
        /// </summary>
        static double Az(double[] p, double[] q) { return (Math.Atan2(q[1] - p[1], q[0] - p[0]) + 2 * Math.PI) % (2 * Math.PI); }

        static TraversePoint P(double x, double y, double d = 0, double b = 0)
        {
            // distance is the leg to the next point and traverseAngle the angle at this point in
            // radians. actualCor holds the known coordinate or receives the computed one.
            var p = new TraversePoint(new Coordinate(), "P") { distance = d, traverseAngle = b };
            p.actualCor.x = x;
            p.actualCor.y = y;
            return p;
        }

        // Points from true coordinates: each gets the length to the next and the angle between its
        // neighbours (wrapping round for a loop). Unknown points get zero coordinates.
        static TraversePoint[] Build(double[][] c, bool isLeft, bool loop, params int[] unknown)
        {
            int n = c.Length;
            return c.Select((q, i) =>
            {
                bool hasNext = loop || i < n - 1, hasPrev = loop || i > 0;
                double[] next = c[(i + 1) % n], prev = c[(i - 1 + n) % n];
                double d = hasNext ? Math.Sqrt(Math.Pow(next[0] - q[0], 2) + Math.Pow(next[1] - q[1], 2)) : 0;
                double b = 0;
                if (hasNext && hasPrev)
                {
                    // Adding 3π and reducing modulo 2π gives b = Az(q, next) - Az(prev, q) + π, so
                    // next azimuth = incoming azimuth + b - π, which is the relation for a left
                    // angle. A right angle is 2π minus that value. Open ends get 0.
                    b = ((Az(q, next) - Az(prev, q) + 3 * Math.PI) % (2 * Math.PI));
                    if (!isLeft) b = 2 * Math.PI - b;
                }
                bool u = unknown.Contains(i);
                // Unknown points keep their length and angle but lose their coordinates, so the
                // solver must compute them.
                return P(u ? 0 : q[0], u ? 0 : q[1], d, b);
            }).ToArray();
        }

        static void AssertAt(double[][] c, TraversePoint[] pts, double tol = 1e-6)
        {
            for (int i = 0; i < c.Length; i++)
            {
                Assert.Equal(c[i][0], pts[i].actualCor.x, tol);
                Assert.Equal(c[i][1], pts[i].actualCor.y, tol);
            }
        }

        /// <summary>
        /// True coordinates of the five-point loop, shared by the closed-route tests.
        /// </summary>
        static readonly double[][] Loop =
        {
            new[] { 1000.0, 2000.0 }, new[] { 1103.939, 2103.933 }, new[] { 1222.604, 2066.396 },
            new[] { 1235.187, 1934.674 }, new[] { 1086.822, 1860.859 }
        };

        [Fact]
        public void ClosedWorkedExample()
        {
            // The angles sum to 539°59′24″ against (5-2)·180° = 540° for interior angles, which
            // gives the -36″ checked below. The distances sum to 733.49.
            double[] b = { Rad(103, 2, 48), Rad(117, 27, 24), Rad(113, 0, 18), Rad(110, 58, 42), Rad(95, 30, 12) };
            double[] d = { 147.02, 124.47, 132.30, 165.68, 164.02 };
            // Only point 0 is known, and its azimuth toward point 1 orients the loop.
            var pts = Enumerable.Range(0, 5).Select(i => P(i == 0 ? 1000 : 0, i == 0 ? 2000 : 0, d[i], b[i])).ToArray();
            pts[0].azimuth = Rad(45, 0, 0);
            var o = new TraverseCalculation(TraverseRouteType.Closed, pts, true).calculate();
            Assert.Equal(-36, o[0] / Sec, 6);
            Assert.Equal(733.49, o[1], 6);
            // o[2] and o[3] are the coordinate misclosures, o[4] their resultant and o[5] the
            // relative misclosure, whose reciprocal rounds to 4452.
            Assert.Equal(0.1009, o[2], 4);
            Assert.Equal(0.1302, o[3], 4);
            Assert.Equal(0.1647, o[4], 4);
            Assert.Equal(4452, Math.Round(1 / o[5]));
            // Leg 1→2 runs from (1103.939, 2103.933) to (1222.604, 2066.396), down and to the
            // right, hence an azimuth near 342°.
            Assert.Equal(Rad(342, 27, 31.2), pts[1].azimuth, 9);
            AssertAt(Loop, pts, 0.001); // published values are rounded to the mm
            // points[0] carries the closing leg 5 -> A, and its corrected increment closes exactly.
            Assert.Equal(1000 - pts[4].actualCor.x, pts[0].modifiedDeltaCor.x, 9);
            Assert.Equal(2000 - pts[4].actualCor.y, pts[0].modifiedDeltaCor.y, 9);
        }

        // Reversing the loop swaps which side is inside: left angles of the given order are interior.
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, false)]
        [InlineData(true, true)]
        [InlineData(false, true)]
        public void ClosedSidesAndMisclosureSign(bool isLeft, bool reversed)
        {
            var c = reversed ? Loop.Reverse().ToArray() : Loop;
            var pts = Build(c, isLeft, true, 1, 2, 3, 4);
            pts[0].azimuth = Az(c[0], c[1]);
            // isInteriorAngle must state which side the measured angles lie on, and a correct
            // setting leaves no misclosure.
            var cal = new TraverseCalculation(TraverseRouteType.Closed, pts, isLeft) { isInteriorAngle = isLeft != reversed };
            var o = cal.calculate();
            Assert.Equal(0, o[0], 9);
            Assert.Equal(0, o[4], 6);
            AssertAt(c, pts);

            pts = Build(c, isLeft, true, 1, 2, 3, 4);
            pts[0].azimuth = Az(c[0], c[1]);
            // A 10″ error in one angle appears as a +10″ misclosure, and after distribution the
            // coordinates still land within 5 mm.
            pts[2].traverseAngle += 10 * Sec;
            cal = new TraverseCalculation(TraverseRouteType.Closed, pts, isLeft) { isInteriorAngle = isLeft != reversed };
            Assert.Equal(10, cal.calculate()[0] / Sec, 6);
            AssertAt(c, pts, 0.005);
            cal.isInteriorAngle = !cal.isInteriorAngle;
            // With the wrong side claimed, the expected sum switches between (n-2)·180° = 540° and
            // (n+2)·180° = 1260°. The misclosure is therefore ±720° plus the 10″, positive when
            // exterior angles were measured but interior ones were claimed.
            Assert.Equal(reversed == isLeft ? 720 * 3600 + 10 : -720 * 3600 + 10, cal.calculate()[0] / Sec, 6);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ClosedTraverseOnB(bool isLeft)
        {
            // A known point (900, 1900) is placed before the loop, giving a known leg into it.
            // Only the four loop points after A are unknown.
            var c = new[] { new[] { 900.0, 1900.0 } }.Concat(Loop).ToArray();
            var pts = Build(c, isLeft, false, 2, 3, 4, 5);
            var loop = Build(Loop, isLeft, true);
            // pts[0] takes the connection angle at A, between the outside point and the first loop
            // point, before pts[1..5] are overwritten with the loop's own closed angles. pts[5]
            // takes the closing leg back to A, which the open Build set to 0.
            pts[0].traverseAngle = pts[1].traverseAngle;
            for (int i = 1; i < c.Length; i++)
                pts[i].traverseAngle = loop[i - 1].traverseAngle;
            pts[5].distance = loop[4].distance;
            var o = new TraverseCalculation(TraverseRouteType.closedTraverse, pts, isLeft) { isInteriorAngle = isLeft }.calculate();
            Assert.Equal(0, o[0], 9);
            Assert.Equal(0, o[4], 6);
            AssertAt(c, pts);
            // pts[1].azimuth is the azimuth of leg A→next, while pts[1].deltaCor is the increment
            // of the closing leg from the last loop point into A.
            Assert.Equal(Az(c[1], c[2]), pts[1].azimuth, 9);
            Assert.Equal(c[1][0] - c[5][0], pts[1].deltaCor.x, 6);
        }

        static readonly double[][] Chain =
        {
            new[] { 800.0, 1700.0 }, new[] { 1000.0, 2000.0 }, new[] { 1120.0, 2080.0 },
            new[] { 1180.0, 2230.0 }, new[] { 1330.0, 2260.0 }, new[] { 1400.0, 2450.0 }
        };

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void JoinBothEndsOriented(bool isLeft)
        {
            // Points 0–1 and 4–5 are known pairs that fix the start and end azimuths, and only 2
            // and 3 are solved.
            var pts = Build(Chain, isLeft, false, 2, 3);
            var o = new TraverseCalculation(TraverseRouteType.join, pts, isLeft).calculate();
            Assert.Equal(6, o.Length);
            Assert.Equal(0, o[0], 9);
            Assert.Equal(0, o[4], 6);
            AssertAt(Chain, pts);
            Assert.Equal(Az(Chain[4], Chain[5]), pts[4].azimuth, 9);

            pts = Build(Chain, isLeft, false, 2, 3);
            pts[3].traverseAngle += 10 * Sec;
            // The 10″ error goes into o[0] and is corrected away, so the end azimuth still matches
            // the known 4→5 direction.
            o = new TraverseCalculation(TraverseRouteType.join, pts, isLeft).calculate();
            Assert.Equal(10, o[0] / Sec, 6);
            Assert.Equal(Az(Chain[4], Chain[5]), pts[4].azimuth, 9);
            AssertAt(Chain, pts, 0.005);
        }

        [Fact]
        public void JoinStartOrientedSpreadsClosureByLength()
        {
            // Points 0–1 fix the start and point 4 is the known end. Shifting it by (+0.03, -0.04)
            // leaves the traverse short by that amount, so the misclosure reads (-0.03, +0.04)
            // with a resultant of 0.05.
            var c = Chain.Take(5).ToArray();
            var pts = Build(c, false, false, 2, 3);
            pts[4].actualCor.x += 0.03;
            pts[4].actualCor.y -= 0.04;
            var o = new TraverseCalculation(TraverseRouteType.joinStartOriented, pts, false).calculate();
            Assert.Equal(5, o.Length);
            // Only legs 1→2, 2→3 and 3→4 count, and the orienting leg 0→1 is left out.
            double sum = pts[1].distance + pts[2].distance + pts[3].distance;
            Assert.Equal(sum, o[0], 9);
            Assert.Equal(-0.03, o[1], 9);
            Assert.Equal(0.04, o[2], 9);
            Assert.Equal(0.05, o[3], 9);
            Assert.Equal(0.05 / sum, o[4], 12);
            // Each point moves by the closure times its cumulative length over the total. Point 2
            // gets the share d(1→2)/sum, and the end point gets the full (0.03, -0.04).
            double w = pts[1].distance / sum;
            Assert.Equal(c[2][0] + 0.03 * w, pts[2].actualCor.x, 9);
            Assert.Equal(c[2][1] - 0.04 * w, pts[2].actualCor.y, 9);
            Assert.Equal(c[4][0] + 0.03, pts[4].actualCor.x, 9);
        }

        [Fact]
        public void OpenIgnoresEndPointInputs()
        {
            var c = Chain.Take(5).ToArray();
            // Point 4 is unknown, so nothing checks the route. Its arbitrary distance and angle
            // must not change any result, and the single output is the length of legs 1→4.
            var pts = Build(c, true, false, 2, 3, 4);
            pts[4].distance = 999;
            pts[4].traverseAngle = 1;
            var o = new TraverseCalculation(TraverseRouteType.open, pts, true).calculate();
            Assert.Equal(pts[1].distance + pts[2].distance + pts[3].distance, Assert.Single(o), 9);
            AssertAt(c, pts);
            Assert.Equal(Az(c[0], c[1]), pts[0].azimuth, 9);
            Assert.Equal(c[4][1] - c[3][1], pts[4].deltaCor.y, 9);
        }

        [Fact]
        public void NoAspectRotatesAndScales()
        {
            // Only the first and last points are known. The distances are scaled by 1.001 and the
            // starting azimuth is off by 0.3 rad.
            var c = Chain.Skip(1).ToArray();
            var pts = Build(c, true, false, 1, 2, 3);
            foreach (var p in pts)
                p.distance *= 1.001;
            double trueAz = Az(c[0], c[1]);
            pts[0].azimuth = trueAz + 0.3;
            var o = new TraverseCalculation(TraverseRouteType.noAspect, pts, true).calculate();
            double l = Math.Sqrt(Math.Pow(c[4][0] - c[0][0], 2) + Math.Pow(c[4][1] - c[0][1], 2));
            // o[0] and o[2] are the known end-to-end azimuth and length, and o[1] and o[3] are
            // those of the traverse as measured. o[5] is the length difference -0.001·l, and o[6]
            // is that difference relative to o[4].
            Assert.Equal(Az(c[0], c[4]), o[0], 9);
            Assert.Equal(Az(c[0], c[4]) + 0.3, o[1], 9);
            Assert.Equal(l, o[2], 9);
            Assert.Equal(l * 1.001, o[3], 9);
            Assert.Equal(-0.001 * l, o[5], 9);
            Assert.Equal(0.001 * l / o[4], o[6], 12);
            // After rotation and scaling the points fall on their true positions. azimuth and
            // distance keep the inputs, and the corrected values go to modifiedAzimuth and
            // modifiedDistance.
            AssertAt(c, pts);
            Assert.Equal(trueAz, pts[0].modifiedAzimuth, 9);
            Assert.Equal(trueAz + 0.3, pts[0].azimuth, 9);
            Assert.Equal(pts[1].distance / 1.001, pts[1].modifiedDistance, 9);
        }

        [Theory]
        [InlineData(TraverseRouteType.open, 2)]
        [InlineData(TraverseRouteType.join, 4)]
        [InlineData(TraverseRouteType.joinStartOriented, 3)]
        [InlineData(TraverseRouteType.noAspect, 2)]
        public void NoUnknownPointsDoesNotThrow(TraverseRouteType type, int n)
        {
            // Routes made only of known points (two for open and noAspect, four for join, three
            // for joinStartOriented) solve no legs but must still return no NaN.
            var pts = Chain.Take(n).Select(q => P(q[0], q[1], 100, 2)).ToArray();
            Assert.All(new TraverseCalculation(type, pts, true).calculate(), v => Assert.False(double.IsNaN(v)));
        }

        [Theory]
        [InlineData(TraverseRouteType.Closed, 40, 1 / 2000.0, true, true)]
        [InlineData(TraverseRouteType.join, -40, 1 / 2000.0, true, true)]
        [InlineData(TraverseRouteType.closedTraverse, 40.01, 1 / 1999.0, false, false)]
        [InlineData(TraverseRouteType.joinStartOriented, 40.01, 1 / 1999.0, true, false)]
        [InlineData(TraverseRouteType.noAspect, 0, 1 / 1999.0, true, false)]
        public void ToleranceBoundaries(TraverseRouteType type, double fbSec, double t, bool fbOk, bool tOk)
        {
            var cal = new TraverseCalculation(type, new TraversePoint[0], true);
            double[] o = new double[7];
            o[0] = fbSec * Sec;
            // o[0] is the angular misclosure in radians. The relative misclosure sits at index 4
            // for joinStartOriented, 6 for noAspect and 5 otherwise, matching each route's result
            // layout. ±40″ and 1/2000 pass, while 40.01″ and 1/1999 fail, except that
            // joinStartOriented passes the angle check even at 40.01″.
            o[type == TraverseRouteType.joinStartOriented ? 4 : type == TraverseRouteType.noAspect ? 6 : 5] = t;
            Assert.Equal(fbOk, cal.isFbInRange(o));
            Assert.Equal(tOk, cal.isTInRange(o));
        }

        [Theory]
        [InlineData(30, 100, false, 110)]
        [InlineData(30, 100, true, 310)]
        [InlineData(350, 200, true, 10)]
        public void GetAzimuthDegreesInRadiansOut(double back, double beta, bool isLeft, double expectedDeg)
        {
            // Takes degrees and returns radians in [0, 2π). For a right angle: 30 - 100 + 180 =
            // 110. For a left angle: 30 + 100 - 180 = -50, which becomes 310, and 350 + 200 - 180
            // = 370, which becomes 10.
            Assert.Equal(expectedDeg * Math.PI / 180, TraverseCalculation.getAzimuth(back, beta, isLeft), 12);
        }

        [Fact]
        public void CloneIsDeep()
        {
            var p = P(1, 2);
            var q = p.Clone();
            // Changing the clone's actualCor and deltaCor leaves the source untouched, so neither
            // nested coordinate is shared.
            q.actualCor.x = 5;
            q.deltaCor.y = 5;
            Assert.Equal(1, p.actualCor.x);
            Assert.Equal(0, p.deltaCor.y);
        }
    }
}

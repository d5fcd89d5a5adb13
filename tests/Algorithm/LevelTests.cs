/*
 * Runs LevelCalculation on small levelling routes built from LevelPoint records: back and fore
 * readings in millimetres (a 300 reading difference becomes 0.3 in height), known heights and leg
 * distances. A route of n points forms n-1 stations, each pairing one point's back sights with the
 * next point's fore sights, and a point's distance is the leg to the next point. After calculate()
 * the tests check the misclosure fh, the distance sum, the averaged and corrected station
 * differences, and heights written back into the same LevelPoint objects. fh_allow is static, so
 * the one test that changes it restores it afterwards.
 */
using Algorithm;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        /// <summary>
        /// The constructor receives the back-sight count and the id, and the arrays are then
        /// replaced, so back and fore lengths can differ. Unknown heights are given as 0 and
        /// overwritten by calculate().
        /// </summary>
        private static LevelPoint P(string id, double h, double d, double[] back, double[] fore)
        {
            LevelPoint p = new LevelPoint(back.Length, id);
            p.height = h;
            p.distance = d;
            p.backSights = back;
            p.foreSights = fore;
            return p;
        }

        // 321 worked example; the closing point carries a stray distance (a fore reading) that must be ignored.
        private static LevelPoint[] Loop()
        {
            return new[]
            {
                P("A", 100, 100, new double[] { 1500, 1502 }, new double[2]),
                P("TP1", 0, 150, new double[] { 1300, 1299 }, new double[] { 1200, 1201 }),
                P("A", 100, 1611, new double[2], new double[] { 1610, 1611 }),
            };
        }

        /// <summary>
        /// Station 0 averages 1500-1200 and 1502-1201 to 300.5 mm, and station 1 averages 1300-1610
        /// and 1299-1611 to -311 mm, so fh = -10.5 mm. The distance sum 100 + 150 = 250 leaves out
        /// the closing point. Spreading +10.5 mm by distance gives 4.2 and 6.3, and by station
        /// count 5.25 each; the there-and-back spur is corrected just like the loop.
        /// </summary>
        [Theory]
        [InlineData(LevelRouteType.closed, true, 4.2, 6.3)]
        [InlineData(LevelRouteType.spurThereAndBack, true, 4.2, 6.3)]
        [InlineData(LevelRouteType.closed, false, 5.25, 5.25)]
        public void LoopIsAdjusted(LevelRouteType type, bool byDistance, double v0, double v1)
        {
            LevelPoint[] pts = Loop();
            LevelCalculation cal = new LevelCalculation(type, pts, byDistance);
            cal.calculate();
            Assert.Equal(2, cal.stations.Length);
            Assert.Equal(-10.5, cal.fh * 1000, 9);
            Assert.Equal(250, cal.distance_sum, 9);
            Assert.Equal(0.3005, cal.stations[0].averageDeltaH, 9);
            Assert.Equal(-0.3110, cal.stations[1].averageDeltaH, 9);
            Assert.Equal(0.3005 + v0 / 1000, cal.stations[0].modifiedDeltaH, 9);
            Assert.Equal(-0.3110 + v1 / 1000, cal.stations[1].modifiedDeltaH, 9);
            Assert.Equal(100.3005 + v0 / 1000, pts[1].height, 9);
            // The closing point keeps its known 100, so the corrected differences sum to zero.
            Assert.Equal(100, pts[2].height, 9);
        }

        [Theory]
        [InlineData(true, 2.5, 7.5)]
        [InlineData(false, 5, 5)]
        public void AttachedRouteKeepsKnownEnds(bool byDistance, double v0, double v1)
        {
            // The stations give +300 and -300 mm, a sum of 0 against a known rise of 10 mm, so fh
            // = -10 mm. Legs of 100 and 300 take 2.5 and 7.5 mm, or 5 and 5 per station.
            LevelPoint[] pts =
            {
                P("A", 100, 100, new double[] { 1500 }, new double[1]),
                P("TP1", 0, 300, new double[] { 1300 }, new double[] { 1200 }),
                P("B", 100.010, 0, new double[1], new double[] { 1600 }),
            };
            LevelCalculation cal = new LevelCalculation(LevelRouteType.attached, pts, byDistance);
            cal.calculate();
            Assert.Equal(-10, cal.fh * 1000, 9);
            Assert.Equal(0.3 + v0 / 1000, cal.stations[0].modifiedDeltaH, 9);
            Assert.Equal(-0.3 + v1 / 1000, cal.stations[1].modifiedDeltaH, 9);
            Assert.Equal(100.3 + v0 / 1000, pts[1].height, 9);
            Assert.Equal(100, pts[0].height, 9);
            Assert.Equal(100.010, pts[2].height, 9);
        }

        [Fact]
        public void OpenSpurAccumulatesWithoutCorrection()
        {
            // Station 1 averages 1300-1000 and 1302-1000 to 301 mm. With no second known height,
            // fh is exactly 0 and nothing is corrected. The distance sum 100 + 120 = 220 again
            // leaves out the last point's 999.
            LevelPoint[] pts =
            {
                P("A", 100, 100, new double[] { 1500, 1500 }, new double[2]),
                P("TP1", 0, 120, new double[] { 1300, 1302 }, new double[] { 1200, 1200 }),
                P("B", 0, 999, new double[2], new double[] { 1000, 1000 }),
            };
            LevelCalculation cal = new LevelCalculation(LevelRouteType.spur, pts, true);
            cal.calculate();
            Assert.Equal(0, cal.fh);
            Assert.Equal(220, cal.distance_sum, 9);
            Assert.Equal(cal.stations[1].averageDeltaH, cal.stations[1].modifiedDeltaH);
            Assert.Equal(100.3, pts[1].height, 9);
            Assert.Equal(100.601, pts[2].height, 9);
        }

        [Theory]
        [InlineData(10.5, true)]
        [InlineData(10.4, false)]
        public void FhRangeUsesAbsoluteMm(double allow, bool expected)
        {
            // |fh| is 10.5 mm, so an allowance of exactly 10.5 passes and 10.4 fails. The check is
            // inclusive and uses the absolute value of the negative misclosure.
            LevelCalculation cal = new LevelCalculation(LevelRouteType.closed, Loop(), false);
            cal.calculate();
            LevelCalculation.fh_allow = allow;
            Assert.Equal(expected, cal.isfhInRange());
            LevelCalculation.fh_allow = 40;
        }

        // Readings are paired up to the shorter array: 1 reading, 3 readings, 3 back against 2 fore.
        [Theory]
        [InlineData(new double[] { 1500 }, new double[] { 1200 }, 0.3)]
        [InlineData(new double[] { 1500, 1501, 1505 }, new double[] { 1200, 1200, 1200 }, 0.302)]
        [InlineData(new double[] { 1500, 1502, 9999 }, new double[] { 1200, 1200 }, 0.301)]
        public void StationAveragesPairedReadings(double[] back, double[] fore, double expected)
        {
            // A two-point spur has one station. In the third row the back readings 1500 and 1502
            // pair with 1200 and 1200 to average 301, and 9999 has no partner.
            LevelPoint[] pts = { P("A", 50, 0, back, new double[0]), P("B", 0, 0, new double[0], fore) };
            LevelCalculation cal = new LevelCalculation(LevelRouteType.spur, pts, false);
            cal.calculate();
            Assert.Equal(expected, cal.stations[0].averageDeltaH, 9);
            Assert.Equal(50 + expected, pts[1].height, 9);
        }
    }
}

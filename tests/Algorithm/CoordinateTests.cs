/*
 * Checks the survey geometry helpers against cases that can be worked by hand: axis swapping in
 * Coordinate, azimuth and distance inversion with the forward calculation, building-grid rotation,
 * line distance and intersection, and the forward, distance, distance-and-angle and backward
 * intersection solvers. Most tests start from a known point, derive observations from it (often
 * through Reading), then require the solver to return that point. Impossible geometry is expected
 * to give NaN coordinates, not an exception. Coordinate.isXVerticalAxis is static and shared by
 * every test, so the test that changes it sets it back to true.
 */
using System;
using Algorithm;
using Xunit;

namespace Tests
{
    public class CoordinateTests
    {
        /// <summary>
        /// Compares both components to the given number of decimal places; the default of 6 absorbs
        /// floating-point noise from trigonometric round trips.
        /// </summary>
        private static void Near(double x, double y, Coordinate c, int digits = 6)
        {
            Assert.Equal(x, c.x, digits);
            Assert.Equal(y, c.y, digits);
        }

        [Fact]
        public void InputSwapsOnlyWhenXIsNotVertical()
        {
            Coordinate.isXVerticalAxis = false;
            Coordinate swapped = new Coordinate(10, 20, true);
            Coordinate raw = new Coordinate(10, 20, false);
            Coordinate.isXVerticalAxis = true;
            Near(20, 10, swapped);
            Near(10, 20, raw);
            Near(10, 20, new Coordinate(10, 20, true));
        }

        /// <summary>
        /// One row per quadrant, with azimuth measured from +x toward +y. The last row's dy is
        /// negative but far below rounding, so the azimuth must stay inside [0, 2π) and read as 0°,
        /// not just under 360°.
        /// </summary>
        [Theory]
        [InlineData(10, 10, 45)]
        [InlineData(-10, 10, 135)]
        [InlineData(-10, -10, 225)]
        [InlineData(10, -10, 315)]
        [InlineData(10, -1e-15, 0)]
        public void BackwardCalculateQuadrants(double dx, double dy, double azDeg)
        {
            double[] r = CoorConversion.BackwardCalculate(new Coordinate(0, 0), new Coordinate(dx, dy));
            // r[0] is the azimuth in radians and r[1] the distance. Feeding them to
            // ForwardCalculate from another origin (the azimuth converted to degrees) must
            // reproduce the same offset, so the two calls invert each other.
            Assert.True(r[0] >= 0 && r[0] < 2 * Math.PI);
            Assert.Equal(azDeg % 360, MathTools.Rad2Deg(r[0]) % 360, 6);
            Assert.Equal(Math.Sqrt(dx * dx + dy * dy), r[1], 9);
            Near(100 + dx, 200 + dy, CoorConversion.ForwardCalculate(new Coordinate(100, 200), MathTools.Rad2Deg(r[0]), r[1]));
        }

        [Fact]
        public void BuildingGridRotatesClockwiseAndRoundTrips()
        {
            Coordinate origin = new Coordinate(1000, 2000);
            // The A axis at azimuth 90° points east, so the B axis points south.
            Near(1000 - 5, 2000 + 10, CoorConversion.Building2Earth(new Coordinate(10, 5), origin, 90));
            Coordinate p = new Coordinate(123.456, -78.9);
            // An arbitrary angle and a point with negative B show that Earth2Building undoes
            // Building2Earth to 9 places.
            Near(p.x, p.y, CoorConversion.Earth2Building(CoorConversion.Building2Earth(p, origin, 33.3), origin, 33.3), 9);
        }

        [Fact]
        public void Lines()
        {
            // The line through (0,0) and (10,0) is the x axis. The expected distance is +3 even
            // though (5, -3) lies below it.
            LineEquation l = CalculationTools.getLineWithTwoPts(new Coordinate(0, 0), new Coordinate(10, 0));
            Assert.Equal(3, CalculationTools.getDistanceFromPtToLine(new Coordinate(5, -3), l), 12);
            // angle is passed by ref and receives the angle between the lines in radians. The
            // diagonals y = x and x + y = 4 cross at (2, 2) at a right angle.
            double angle = -1;
            Coordinate p = CalculationTools.getIntersectionForFourPts(new Coordinate(0, 0), new Coordinate(2, 2), new Coordinate(0, 4), new Coordinate(4, 0), ref angle);
            Near(2, 2, p);
            Assert.Equal(Math.PI / 2, angle, 12);
            // The x axis against the line through (5,5) and (4,4) gives π/4. Only the angle is
            // checked, and the returned point is discarded.
            CalculationTools.getIntersectionForFourPts(new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(5, 5), new Coordinate(4, 4), ref angle);
            Assert.Equal(Math.PI / 4, angle, 12);
            // Both segments have slope 1, so they never meet. The result is null, and the ref
            // angle changes from the -1 set here to 0.
            angle = -1;
            Assert.Null(CalculationTools.getIntersectionForFourPts(new Coordinate(0.1, 0.2), new Coordinate(0.4, 0.5), new Coordinate(0.3, 0.1), new Coordinate(0.6, 0.4), ref angle));
            Assert.Equal(0, angle);
        }

        [Fact]
        public void ForwardAndDistanceIntersectPutPLeftOfAB()
        {
            // The base runs from A to B along +y, and P is solved on the +x side. A symmetric
            // 45°/45° pair gives (50, 50), and the side 70.711 is 50√2 rounded, so only 2 decimals
            // hold.
            Coordinate a = new Coordinate(0, 0), b = new Coordinate(0, 100);
            Near(50, 50, IntersectLocation.ForwardIntersect(a, b, 45, 45));
            Near(50, 50, IntersectLocation.DistanceIntersect(a, b, 70.711, 70.711), 2);
            // P (50, 25): angle 63.43° at A and 33.69° at B tells α from β apart.
            double alpha = 90 - MathTools.Rad2Deg(Math.Atan2(25, 50)), beta = MathTools.Rad2Deg(Math.Atan2(50, 75));
            Near(50, 25, IntersectLocation.ForwardIntersect(a, b, alpha, beta));
            // √3125 and √8125 are |AP| and |BP| for P(50, 25): 50² + 25² and 50² + 75².
            Near(50, 25, IntersectLocation.DistanceIntersect(a, b, Math.Sqrt(3125), Math.Sqrt(8125)));
            // Reversing the base puts P on the other side.
            Near(-50, 25, IntersectLocation.DistanceIntersect(b, a, Math.Sqrt(8125), Math.Sqrt(3125)));
            // Distances recomputed from the known P come back in A-then-B order and equal the
            // sides used above.
            double[] review = IntersectLocation.DistanceIntersectReview(a, b, new Coordinate(50, 25));
            Assert.Equal(Math.Sqrt(3125), review[0], 9);
            Assert.Equal(Math.Sqrt(8125), review[1], 9);
        }

        [Fact]
        public void ImpossibleIntersectionsGiveNaN()
        {
            Coordinate a = new Coordinate(0, 0), b = new Coordinate(0, 100);
            // 40 + 50 < 100, so circles of these radii about A and B never meet, and both
            // coordinates are NaN.
            Coordinate p = IntersectLocation.DistanceIntersect(a, b, 40, 50);
            Assert.True(double.IsNaN(p.x) && double.IsNaN(p.y));
            // Angles of 100° and 80° at A and B sum to 180°, so the two rays are parallel.
            Assert.True(double.IsNaN(IntersectLocation.ForwardIntersect(a, b, 100, 80).x));
            double f = 0;
            // The same impossible sides give NaN, and the ref misclosure is overwritten with NaN
            // instead of keeping the 0 passed in.
            Assert.True(double.IsNaN(IntersectLocation.DistanceAndAngleIntersect(a, b, 40, 50, 90, ref f).y));
            Assert.True(double.IsNaN(f));
        }

        [Fact]
        public void DistanceAndAngleMisclosureIsObservedMinusComputedAngleAtC()
        {
            double f = 0;
            // C is placed from the two sides alone, the P(50, 25) sides used before. 100 is the
            // observed angle at C, and f returns observed minus computed.
            Coordinate c = IntersectLocation.DistanceAndAngleIntersect(new Coordinate(0, 0), new Coordinate(0, 100), Math.Sqrt(3125), Math.Sqrt(8125), 100, ref f);
            Near(50, 25, c);
            // ∠A1 C A2 between (-50, -25) and (-50, 75) is 82.875°.
            double computed = MathTools.Rad2Deg(Math.Acos((2500 - 1875) / Math.Sqrt(3125 * 8125.0)));
            Assert.Equal(100 - computed, f, 9);
        }

        [Theory]
        [InlineData(30, 40, 0)]
        [InlineData(30, 40, 123.4)]
        [InlineData(-80, 150, 0)]
        [InlineData(150, -60, 271)]
        [InlineData(500, 500, 10)]
        public void BackwardIntersectFromDirectionReadings(double px, double py, double zero)
        {
            // Readings from P to each known point are offset by an arbitrary zero. Rows with
            // different zeros, and with P far outside the triangle or on the negative side, show
            // the result does not depend on the zero.
            Coordinate a = new Coordinate(0, 0), b = new Coordinate(100, 20), c = new Coordinate(10, 120);
            Coordinate p = new Coordinate(px, py);
            double la = Reading(p, a, zero), lb = Reading(p, b, zero), lc = Reading(p, c, zero);
            Near(px, py, IntersectLocation.BackwardIntersect(a, b, c, la, lb, lc));
            // The order of the known points (clockwise or counter-clockwise) does not matter.
            Near(px, py, IntersectLocation.BackwardIntersect(a, c, b, la, lc, lb));
        }

        [Fact]
        public void BackwardIntersectOnDangerCircleGivesNaN()
        {
            // All four points lie on the circle of radius 100 about the origin, where three-point
            // resection has no unique solution.
            Coordinate a = new Coordinate(100, 0), b = new Coordinate(0, 100), c = new Coordinate(-100, 0), p = new Coordinate(0, -100);
            Assert.True(double.IsNaN(IntersectLocation.BackwardIntersect(a, b, c, Reading(p, a, 0), Reading(p, b, 0), Reading(p, c, 0)).x));
        }

        private static double Reading(Coordinate from, Coordinate to, double zero)
        {
            // The reading is the azimuth in degrees minus the zero, not normalized, so the solver
            // receives values below 0 or above 360.
            return MathTools.Rad2Deg(CoorConversion.BackwardCalculate(from, to)[0]) - zero;
        }
    }
}

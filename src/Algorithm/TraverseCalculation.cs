using System;

namespace Algorithm
{
    /// <summary>
    /// One member per traverse screen.
    /// </summary>
    public enum TraverseRouteType
    {
        open,             // open traverse [A, B, P.., End]
        Closed,           // closed loop from A with a given azimuth [A, P1..Pn]
        closedTraverse,   // closed loop on B, oriented by A-B [A, B, P1..Pn]
        join,             // connecting traverse, both ends oriented [A, B, P.., C, D]
        joinStartOriented, // connecting traverse, start oriented only [A, B, P.., C]
        noAspect          // connecting traverse without orientation [A, P.., E]
    }

    /// <summary>
    /// Traverse adjustment. x is north, y is east, azimuths clockwise from +x, angles in radians,
    /// lengths in metres. calculate() writes its results into the given points in place.
    /// </summary>
    public class TraverseCalculation
    {
        /// <summary>Allowed angular misclosure, in arc seconds.</summary>
        public static double fb_allow = 40;
        /// <summary>Denominator of the allowed relative closure 1/T_allow.</summary>
        public static double T_allow = 2000;

        /// <summary>Closed types only: true when the measured angles are interior angles.</summary>
        public bool isInteriorAngle = true;

        private const double TwoPi = 2 * Math.PI;
        private readonly TraverseRouteType type;
        private readonly TraversePoint[] points;
        private readonly bool isLeft;

        public TraverseCalculation(TraverseRouteType type, TraversePoint[] points, bool isLeft)
        {
            this.type = type;
            this.points = points;
            this.isLeft = isLeft;
        }

        /// <summary>
        /// Outputs by type: open { ΣD }; Closed, closedTraverse, join { fβ, ΣD, fx, fy, f, T };
        /// joinStartOriented { ΣD, fx, fy, f, T }; noAspect { α, α′, L, L′, ΣD, L − L′, T }.
        /// fβ = Σβ measured − Σβ theoretical (rad); T = f / ΣD.
        /// </summary>
        public double[] calculate()
        {
            switch (type)
            {
                case TraverseRouteType.Closed:
                    return Loop(0, points[0].azimuth);
                case TraverseRouteType.closedTraverse:
                    {
                        double ab = Bearing(points[0].actualCor, points[1].actualCor);
                        points[0].azimuth = ab;
                        return Loop(1, Next(ab, points[0].traverseAngle));
                    }
                case TraverseRouteType.join:
                    return Join();
                case TraverseRouteType.joinStartOriented:
                    return OneEnd();
                case TraverseRouteType.noAspect:
                    return NoAspect();
                default:
                    return Open();
            }
        }

        /// <summary>
        /// |fβ| in arc seconds ≤ fb_allow. Types without an angle check are always in range.
        /// </summary>
        public bool isFbInRange(double[] outputs)
        {
            if (type != TraverseRouteType.Closed && type != TraverseRouteType.closedTraverse && type != TraverseRouteType.join)
                return true;
            // The small margin keeps a value equal to the limit from failing on rounding.
            return MathTools.Rad2Deg(Math.Abs(outputs[0])) * 3600 <= fb_allow + 1e-6;
        }

        /// <summary>
        /// T ≤ 1 / T_allow. The open traverse has no closure and is always in range.
        /// </summary>
        public bool isTInRange(double[] outputs)
        {
            int index;
            switch (type)
            {
                case TraverseRouteType.joinStartOriented: index = 4; break;
                case TraverseRouteType.noAspect: index = 6; break;
                case TraverseRouteType.open: return true;
                default: index = 5; break;
            }
            return outputs[index] <= 1 / T_allow;
        }

        /// <summary>
        /// Forward azimuth from the back azimuth and the turning angle, both in degrees; the
        /// result is in radians in [0, 2π). Left: α + β − 180°, right: α − β + 180°.
        /// </summary>
        public static double getAzimuth(double alpha_b, double beta, bool isLeft)
        {
            return Propagate(MathTools.Deg2Rad(alpha_b), MathTools.Deg2Rad(beta), isLeft);
        }

        private static double Propagate(double back, double beta, bool isLeft)
        {
            return Normalize(isLeft ? back + beta - Math.PI : back - beta + Math.PI);
        }

        private double Next(double back, double beta)
        {
            return Propagate(back, beta, isLeft);
        }

        private static double Normalize(double a)
        {
            a %= TwoPi;
            return a < 0 ? a + TwoPi : a;
        }

        private static double Bearing(Coordinate from, Coordinate to)
        {
            return CoorConversion.Azimuth(to.x - from.x, to.y - from.y);
        }

        private static void Set(Coordinate c, double x, double y)
        {
            c.x = x;
            c.y = y;
        }

        /// <summary>
        /// Open traverse: no closure, raw angles, coordinates from B onwards.
        /// </summary>
        private double[] Open()
        {
            double sumD = 0;
            if (points.Length < 2)
                return new double[] { sumD };
            double a = Bearing(points[0].actualCor, points[1].actualCor);
            points[0].azimuth = a;
            for (int i = 1; i < points.Length - 1; i++)
            {
                a = Next(a, points[i].traverseAngle);
                TraversePoint p = points[i], q = points[i + 1];
                p.azimuth = a;
                double dx = p.distance * Math.Cos(a), dy = p.distance * Math.Sin(a);
                Set(q.deltaCor, dx, dy);
                Set(q.modifiedDeltaCor, dx, dy);
                Set(q.actualCor, p.actualCor.x + dx, p.actualCor.y + dy);
                sumD += p.distance;
            }
            return new double[] { sumD };
        }

        /// <summary>
        /// Closed loop over points[start..]. startAzimuth is the azimuth of the first leg.
        /// Angles get −fβ/N each, increments are corrected in proportion to the leg length.
        /// points[start] keeps its coordinates and receives the closing leg as its increments.
        /// </summary>
        private double[] Loop(int start, double startAzimuth)
        {
            int n = points.Length - start;
            double sumB = 0;
            for (int k = 0; k < n; k++)
                sumB += points[start + k].traverseAngle;
            double fb = sumB - (isInteriorAngle ? n - 2 : n + 2) * Math.PI;
            double v = -fb / n;

            double[] az = new double[n];
            az[0] = Normalize(startAzimuth);
            for (int k = 1; k < n; k++)
                az[k] = Next(az[k - 1], points[start + k].traverseAngle + v);
            double[] c = Legs(start, az, n, out double sumD, out double fx, out double fy);
            for (int k = 0; k < n; k++)
            {
                TraversePoint p = points[start + k], q = points[start + (k + 1) % n];
                p.azimuth = az[k];
                double dx = p.distance * Math.Cos(az[k]), dy = p.distance * Math.Sin(az[k]);
                Set(q.deltaCor, dx, dy);
                Set(q.modifiedDeltaCor, dx - fx * c[k], dy - fy * c[k]);
                if (k < n - 1)
                    Set(q.actualCor, p.actualCor.x + q.modifiedDeltaCor.x, p.actualCor.y + q.modifiedDeltaCor.y);
            }
            return Result(fb, sumD, fx, fy);
        }

        /// <summary>
        /// Connecting traverse with both end azimuths known (A-B and C-D).
        /// </summary>
        private double[] Join()
        {
            int last = points.Length - 2; // index of C
            int n = last;                 // angles at B..C
            double ab = Bearing(points[0].actualCor, points[1].actualCor);
            double cd = Bearing(points[last].actualCor, points[last + 1].actualCor);
            double sumB = 0;
            for (int i = 1; i <= last; i++)
                sumB += points[i].traverseAngle;
            double theory = isLeft ? cd - ab + n * Math.PI : ab - cd + n * Math.PI;
            double fb = Normalize(sumB - theory);
            if (fb > Math.PI)
                fb -= TwoPi;
            return Connect(ab, last, -fb / n, fb, true);
        }

        /// <summary>
        /// Connecting traverse with only the start azimuth known: raw angles, coordinate closure on C.
        /// </summary>
        private double[] OneEnd()
        {
            int last = points.Length - 1; // index of C
            double ab = Bearing(points[0].actualCor, points[1].actualCor);
            return Connect(ab, last, 0, 0, false);
        }

        /// <summary>
        /// Shared part of join and joinStartOriented: azimuths at 1..angleEnd with the correction v,
        /// legs B → C (C at index c), closure on C's known coordinates.
        /// </summary>
        private double[] Connect(double ab, int c, double v, double fb, bool withFb)
        {
            points[0].azimuth = ab;
            int angleEnd = withFb ? c : c - 1;
            double[] az = new double[c];
            double a = ab;
            for (int i = 1; i <= angleEnd; i++)
            {
                a = Next(a, points[i].traverseAngle + v);
                points[i].azimuth = a;
                if (i < c)
                    az[i - 1] = a;
            }
            double[] w = Legs(1, az, c - 1, out double sumD, out double fx, out double fy);
            fx -= points[c].actualCor.x - points[1].actualCor.x;
            fy -= points[c].actualCor.y - points[1].actualCor.y;
            for (int k = 0; k < c - 1; k++)
            {
                TraversePoint p = points[1 + k], q = points[2 + k];
                double dx = p.distance * Math.Cos(az[k]), dy = p.distance * Math.Sin(az[k]);
                Set(q.deltaCor, dx, dy);
                Set(q.modifiedDeltaCor, dx - fx * w[k], dy - fy * w[k]);
                if (2 + k < c)
                    Set(q.actualCor, p.actualCor.x + q.modifiedDeltaCor.x, p.actualCor.y + q.modifiedDeltaCor.y);
            }
            double[] r = Result(fb, sumD, fx, fy);
            if (withFb)
                return r;
            return new double[] { r[1], r[2], r[3], r[4], r[5] };
        }

        /// <summary>
        /// Connecting traverse without orientation: an assumed azimuth on points[0], then rotation
        /// and scale taken from the closing line A → E.
        /// </summary>
        private double[] NoAspect()
        {
            int m = points.Length - 1; // number of legs, E at index m
            double[] az = new double[m];
            double a = Normalize(points[0].azimuth);
            for (int i = 0; i < m; i++)
            {
                if (i > 0)
                    a = Next(a, points[i].traverseAngle);
                az[i] = a;
            }
            Legs(0, az, m, out double sumD, out double sx, out double sy);
            Coordinate start = points[0].actualCor, end = points[m].actualCor;
            double lAssumed = Math.Sqrt(sx * sx + sy * sy);
            double aAssumed = CoorConversion.Azimuth(sx, sy);
            double[] known = CoorConversion.BackwardCalculate(start, end);
            double aKnown = known[0];
            double lKnown = known[1];
            double theta = lAssumed > 0 ? aKnown - aAssumed : 0;
            double k = lAssumed > 0 ? lKnown / lAssumed : 1;
            for (int i = 0; i < m; i++)
            {
                TraversePoint p = points[i], q = points[i + 1];
                p.azimuth = az[i];
                p.modifiedAzimuth = Normalize(az[i] + theta);
                p.modifiedDistance = k * p.distance;
                Set(q.deltaCor, p.distance * Math.Cos(az[i]), p.distance * Math.Sin(az[i]));
                Set(q.modifiedDeltaCor, p.modifiedDistance * Math.Cos(p.modifiedAzimuth), p.modifiedDistance * Math.Sin(p.modifiedAzimuth));
                if (i < m - 1)
                    Set(q.actualCor, p.actualCor.x + q.modifiedDeltaCor.x, p.actualCor.y + q.modifiedDeltaCor.y);
            }
            double t = sumD > 0 ? Math.Abs(lKnown - lAssumed) / sumD : 0;
            return new double[] { aKnown, aAssumed, lKnown, lAssumed, sumD, lKnown - lAssumed, t };
        }

        /// <summary>
        /// Sums the count legs from points[start + k] with azimuths az[k]; returns each leg's
        /// share D_k / ΣD of the coordinate correction.
        /// </summary>
        private double[] Legs(int start, double[] az, int count, out double sumD, out double sx, out double sy)
        {
            sumD = sx = sy = 0;
            for (int k = 0; k < count; k++)
            {
                double d = points[start + k].distance;
                sumD += d;
                sx += d * Math.Cos(az[k]);
                sy += d * Math.Sin(az[k]);
            }
            double[] w = new double[count];
            for (int k = 0; k < count; k++)
                w[k] = sumD > 0 ? points[start + k].distance / sumD : 0;
            return w;
        }

        private static double[] Result(double fb, double sumD, double fx, double fy)
        {
            double f = Math.Sqrt(fx * fx + fy * fy);
            return new double[] { fb, sumD, fx, fy, f, sumD > 0 ? f / sumD : 0 };
        }
    }
}

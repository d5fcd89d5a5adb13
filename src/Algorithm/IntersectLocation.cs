using System;

namespace Algorithm
{
    /// <summary>
    /// Intersection and resection in the internal frame (x north, y east, azimuth clockwise from
    /// +x). Angles come in decimal degrees. No method returns null: geometry without an answer
    /// gives NaN coordinates.
    /// Side convention for a new point P from a known base A→B (411, 421, 431): P lies to the
    /// LEFT of A→B, i.e. A, B, P run counter-clockwise on the map (north up, east right).
    /// Example: A (0, 0), B (0, 100) gives P (50, 50) for α = β = 45° or dA = dB = 70.711.
    /// </summary>
    public static class IntersectLocation
    {
        /// <summary>
        /// Forward intersection (cotangent formula). alphaDeg is the angle at A between AB and AP,
        /// betaDeg the angle at B between BA and BP; P to the left of A→B.
        /// </summary>
        public static Coordinate ForwardIntersect(Coordinate A, Coordinate B, double alphaDeg, double betaDeg)
        {
            double a = MathTools.Deg2Rad(alphaDeg);
            double b = MathTools.Deg2Rad(betaDeg);
            // cot α + cot β = sin(α + β) / (sin α sin β): no intersection when α + β is 0° or 180°.
            if (Math.Abs(Math.Sin(a + b)) < 1e-12 || Math.Sin(a) == 0 || Math.Sin(b) == 0)
            {
                return NaN();
            }
            double cotA = Math.Cos(a) / Math.Sin(a);
            double cotB = Math.Cos(b) / Math.Sin(b);
            double sum = cotA + cotB;
            return new Coordinate((A.x * cotB + B.x * cotA + (B.y - A.y)) / sum, (A.y * cotB + B.y * cotA - (B.x - A.x)) / sum);
        }

        /// <summary>
        /// Distance intersection: |AP| = dA, |BP| = dB, P to the left of A→B. NaN when the circles
        /// do not meet (dA + dB &lt; AB, or one circle inside the other).
        /// </summary>
        public static Coordinate DistanceIntersect(Coordinate A, Coordinate B, double dA, double dB)
        {
            double dx = B.x - A.x;
            double dy = B.y - A.y;
            double d = Math.Sqrt(dx * dx + dy * dy);
            if (d == 0)
            {
                return NaN();
            }
            double l = (dA * dA + d * d - dB * dB) / (2 * d);
            double h2 = dA * dA - l * l;
            // Rounding can push an exact touch slightly below zero.
            if (h2 < 0 && h2 > -1e-12 * dA * dA)
            {
                h2 = 0;
            }
            if (h2 < 0)
            {
                return NaN();
            }
            double h = Math.Sqrt(h2);
            double cos = dx / d;
            double sin = dy / d;
            // (sin, -cos) is the unit vector to the left of A→B.
            return new Coordinate(A.x + l * cos + h * sin, A.y + l * sin - h * cos);
        }

        /// <summary>
        /// {|AP|, |BP|}, to check a distance intersection.
        /// </summary>
        public static double[] DistanceIntersectReview(Coordinate A, Coordinate B, Coordinate P)
        {
            return new double[] { Distance(A, P), Distance(B, P) };
        }

        /// <summary>
        /// Side-angle intersection with the instrument at the new point C (free station): s1 =
        /// |C A1|, s2 = |C A2|, and angleDeg is the observed angle ∠A1 C A2 at C (the screen names
        /// it angleCA1, and the misclosure angleA2CA, both at C). C is found by distance
        /// intersection, to the left of A1→A2. misclosureDeg = observed angle − ∠A1 C A2 computed
        /// from the three sides (law of cosines), in decimal degrees; NaN when there is no triangle.
        /// </summary>
        public static Coordinate DistanceAndAngleIntersect(Coordinate A1, Coordinate A2, double s1, double s2, double angleDeg, ref double misclosureDeg)
        {
            Coordinate c = DistanceIntersect(A1, A2, s1, s2);
            if (double.IsNaN(c.x) || s1 == 0 || s2 == 0)
            {
                misclosureDeg = double.NaN;
                return c;
            }
            double d = Distance(A1, A2);
            double cos = (s1 * s1 + s2 * s2 - d * d) / (2 * s1 * s2);
            cos = Math.Max(-1, Math.Min(1, cos));
            misclosureDeg = angleDeg - MathTools.Rad2Deg(Math.Acos(cos));
            return c;
        }

        /// <summary>
        /// Resection from direction readings LA, LB, LC (decimal degrees, clockwise) taken at the
        /// unknown point P toward A, B, C; the zero of the circle does not matter. Uses the weighted
        /// (Tienstra) formula with directed angles, so P may lie inside or outside the triangle and
        /// A, B, C may run either way. NaN on the danger circle (P on the circle through A, B, C).
        /// </summary>
        public static Coordinate BackwardIntersect(Coordinate A, Coordinate B, Coordinate C, double LA, double LB, double LC)
        {
            // Angles at P, each subtended by the side opposite the known point.
            double alpha = Norm(LC - LB);
            double beta = Norm(LA - LC);
            double gamma = Norm(LB - LA);
            // Triangle angles, measured in the same clockwise sense.
            double angA = Norm(Az(A, C) - Az(A, B));
            double angB = Norm(Az(B, A) - Az(B, C));
            double angC = Norm(Az(C, B) - Az(C, A));
            double pA = 1 / (Cot(angA) - Cot(alpha));
            double pB = 1 / (Cot(angB) - Cot(beta));
            double pC = 1 / (Cot(angC) - Cot(gamma));
            double sum = pA + pB + pC;
            Coordinate p = new Coordinate((pA * A.x + pB * B.x + pC * C.x) / sum, (pA * A.y + pB * B.y + pC * C.y) / sum);
            if (double.IsInfinity(p.x) || double.IsInfinity(p.y) || double.IsInfinity(sum))
            {
                return NaN();
            }
            return p;
        }

        private static Coordinate NaN()
        {
            return new Coordinate(double.NaN, double.NaN);
        }

        private static double Distance(Coordinate a, Coordinate b)
        {
            return CoorConversion.BackwardCalculate(a, b)[1];
        }

        private static double Az(Coordinate from, Coordinate to)
        {
            return MathTools.Rad2Deg(CoorConversion.Azimuth(to.x - from.x, to.y - from.y));
        }

        private static double Norm(double deg)
        {
            deg %= 360;
            return deg < 0 ? deg + 360 : deg;
        }

        private static double Cot(double deg)
        {
            double r = MathTools.Deg2Rad(deg);
            return Math.Cos(r) / Math.Sin(r);
        }
    }
}

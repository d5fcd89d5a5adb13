using System;

namespace Algorithm
{
    /// <summary>
    /// A straight line A·x + B·y + C = 0.
    /// </summary>
    public class LineEquation
    {
        public double A;
        public double B;
        public double C;

        public LineEquation(double a, double b, double c)
        {
            A = a;
            B = b;
            C = c;
        }
    }

    /// <summary>
    /// Plane line helpers. Distances and the unsigned angle do not depend on the axis order.
    /// </summary>
    public static class CalculationTools
    {
        public static LineEquation getLineWithTwoPts(Coordinate a, Coordinate b)
        {
            return new LineEquation(b.y - a.y, a.x - b.x, b.x * a.y - a.x * b.y);
        }

        /// <summary>
        /// Perpendicular distance (≥ 0); NaN for a degenerate line (both points equal).
        /// </summary>
        public static double getDistanceFromPtToLine(Coordinate p, LineEquation line)
        {
            return Math.Abs(line.A * p.x + line.B * p.y + line.C) / Math.Sqrt(line.A * line.A + line.B * line.B);
        }

        /// <summary>
        /// Intersection of line a1-b1 with line a2-b2. angle receives the angle between the lines
        /// in radians in [0, π/2]. Returns null when the lines are parallel (angle 0) or a line is
        /// degenerate.
        /// </summary>
        public static Coordinate getIntersectionForFourPts(Coordinate a1, Coordinate b1, Coordinate a2, Coordinate b2, ref double angle)
        {
            double ux = b1.x - a1.x;
            double uy = b1.y - a1.y;
            double vx = b2.x - a2.x;
            double vy = b2.y - a2.y;
            double cross = ux * vy - uy * vx;
            double dot = ux * vx + uy * vy;
            // A relative tolerance, so decimal inputs such as 0.1 steps still count as parallel.
            if (Math.Abs(cross) <= 1e-12 * Math.Sqrt((ux * ux + uy * uy) * (vx * vx + vy * vy)))
            {
                angle = 0;
                return null;
            }
            angle = Math.Atan2(Math.Abs(cross), Math.Abs(dot));
            double t = ((a2.x - a1.x) * vy - (a2.y - a1.y) * vx) / cross;
            return new Coordinate(a1.x + t * ux, a1.y + t * uy);
        }
    }
}

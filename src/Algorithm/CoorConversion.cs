using System;

namespace Algorithm
{
    /// <summary>
    /// Forward and inverse coordinate calculation and the building-grid transformation, in the
    /// internal frame (x north, y east, azimuth clockwise from +x).
    /// </summary>
    public static class CoorConversion
    {
        /// <summary>
        /// The point at distance dist from start along azimuthDeg (decimal degrees).
        /// </summary>
        public static Coordinate ForwardCalculate(Coordinate start, double azimuthDeg, double dist)
        {
            double a = MathTools.Deg2Rad(azimuthDeg);
            return new Coordinate(start.x + dist * Math.Cos(a), start.y + dist * Math.Sin(a));
        }

        /// <summary>
        /// {azimuth a→b in radians in [0, 2π), distance}.
        /// </summary>
        public static double[] BackwardCalculate(Coordinate a, Coordinate b)
        {
            double dx = b.x - a.x;
            double dy = b.y - a.y;
            return new double[] { Azimuth(dx, dy), Math.Sqrt(dx * dx + dy * dy) };
        }

        /// <summary>
        /// Building grid (A, B) to city coordinates. origin is the city position of the grid
        /// origin; angleDeg is the azimuth of the building A axis in decimal degrees.
        /// </summary>
        public static Coordinate Building2Earth(Coordinate pBuilding, Coordinate origin, double angleDeg)
        {
            double t = MathTools.Deg2Rad(angleDeg);
            double c = Math.Cos(t);
            double s = Math.Sin(t);
            return new Coordinate(origin.x + pBuilding.x * c - pBuilding.y * s, origin.y + pBuilding.x * s + pBuilding.y * c);
        }

        /// <summary>
        /// City coordinates to the building grid; the inverse of Building2Earth.
        /// </summary>
        public static Coordinate Earth2Building(Coordinate pEarth, Coordinate origin, double angleDeg)
        {
            double t = MathTools.Deg2Rad(angleDeg);
            double c = Math.Cos(t);
            double s = Math.Sin(t);
            double dx = pEarth.x - origin.x;
            double dy = pEarth.y - origin.y;
            return new Coordinate(dx * c + dy * s, -dx * s + dy * c);
        }

        /// <summary>
        /// Azimuth of the vector (dx, dy) in radians, normalised to [0, 2π).
        /// </summary>
        internal static double Azimuth(double dx, double dy)
        {
            double a = Math.Atan2(dy, dx);
            if (a < 0)
            {
                a += 2 * Math.PI;
            }
            if (a >= 2 * Math.PI)
            {
                a -= 2 * Math.PI;
            }
            return a;
        }
    }
}

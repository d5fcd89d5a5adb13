using System;

namespace Algorithm
{
    public enum LevelRouteType
    {
        /// <summary>Open spur with no return: no check, no adjustment.</summary>
        spur,
        /// <summary>Spur measured there and back; computed as a loop closing on its start.</summary>
        spurThereAndBack,
        /// <summary>Closed loop.</summary>
        closed,
        /// <summary>Route from one known height to another (附合).</summary>
        attached
    }

    /// <summary>
    /// Row styles of the levelling result tables; the screens pass these values as bare ints.
    /// </summary>
    public enum LevelType
    {
        stationFirstPoint = 0,
        stationPoint = 1,
        changePoint = 2,
        stationFirstPointNonCalFlag = 3,
        stationPointNonCalFlag = 4
    }

    /// <summary>
    /// Levelling of a point list: station i joins points[i] and points[i + 1]. Heights are
    /// written into the given points; the first point's height (and the last one's on checked
    /// routes) is known and kept.
    /// </summary>
    public class LevelCalculation
    {
        /// <summary>Allowed misclosure in mm.</summary>
        public static double fh_allow = 40;

        public LevelStation[] stations;
        /// <summary>Misclosure in m: Σh − (H_last − H_first); 0 on the open spur.</summary>
        public double fh;
        /// <summary>Sum of points[i].distance over the stations, in m.</summary>
        public double distance_sum;

        private LevelRouteType type;
        private LevelPoint[] points;
        private bool isInputDistance;

        public LevelCalculation(LevelRouteType type, LevelPoint[] points, bool isInputDistance)
        {
            this.type = type;
            this.points = points;
            this.isInputDistance = isInputDistance;
        }

        /// <summary>
        /// Builds the stations, the misclosure and corrections (checked routes) and the heights.
        /// Corrections: −fh·L_i/ΣL with L_i = points[i].distance when distances are entered
        /// (and ΣL is not 0), otherwise −fh/N for N stations.
        /// </summary>
        public void calculate()
        {
            int n = points.Length - 1;
            stations = new LevelStation[n];
            distance_sum = 0;
            double sumH = 0;
            for (int i = 0; i < n; i++)
            {
                stations[i] = new LevelStation(points[i].backSights, points[i + 1].foreSights);
                distance_sum += points[i].distance;
                sumH += stations[i].averageDeltaH;
            }

            fh = 0;
            if (type != LevelRouteType.spur)
            {
                fh = sumH - (points[n].height - points[0].height);
            }
            bool byDistance = isInputDistance && distance_sum != 0;
            for (int i = 0; i < n; i++)
            {
                double v = byDistance ? -fh * points[i].distance / distance_sum : -fh / n;
                stations[i].modifiedDeltaH = stations[i].averageDeltaH + v;
                if (i + 1 < n || type == LevelRouteType.spur)
                {
                    points[i + 1].height = points[i].height + stations[i].modifiedDeltaH;
                }
            }
        }

        /// <summary>
        /// True when |fh| in mm does not exceed fh_allow. The 1e-6 mm slack absorbs floating-point
        /// noise, so a shown fh of -10.5 passes a limit of 10.5.
        /// </summary>
        public bool isfhInRange()
        {
            return Math.Abs(fh) * 1000 <= fh_allow + 1e-6;
        }
    }
}

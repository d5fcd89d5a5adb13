using System;

namespace Algorithm
{
    /// <summary>
    /// One set-up between two neighbouring points: back sights on the first, fore sights on the next.
    /// </summary>
    public class LevelStation
    {
        /// <summary>Back sight readings in mm (those of the first point).</summary>
        public double[] backSights;
        /// <summary>Fore sight readings in mm (those of the next point).</summary>
        public double[] foreSights;
        /// <summary>Mean of back − fore over the paired readings, in m.</summary>
        public double averageDeltaH;
        /// <summary>averageDeltaH plus the misclosure correction, in m.</summary>
        public double modifiedDeltaH;

        /// <summary>
        /// Pairs reading k of both arrays for k below the shorter length and sets averageDeltaH.
        /// </summary>
        public LevelStation(double[] backSights, double[] foreSights)
        {
            this.backSights = backSights;
            this.foreSights = foreSights;
            int n = Math.Min(backSights.Length, foreSights.Length);
            double sum = 0;
            for (int k = 0; k < n; k++)
            {
                sum += backSights[k] - foreSights[k];
            }
            averageDeltaH = sum / n / 1000.0;
            modifiedDeltaH = averageDeltaH;
        }
    }
}

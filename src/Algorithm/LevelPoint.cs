namespace Algorithm
{
    /// <summary>
    /// One levelling point: readings in mm, height and distance to the next point in m.
    /// </summary>
    public class LevelPoint
    {
        public string id;
        /// <summary>Height in m; written by LevelCalculation.calculate for unknown points.</summary>
        public double height;
        /// <summary>Distance to the next point in m.</summary>
        public double distance;
        /// <summary>Back sight readings in mm.</summary>
        public double[] backSights;
        /// <summary>Fore sight readings in mm.</summary>
        public double[] foreSights;

        /// <summary>
        /// Both reading arrays get sightsCount zeros.
        /// </summary>
        public LevelPoint(int sightsCount, string id)
        {
            this.id = id;
            backSights = new double[sightsCount];
            foreSights = new double[sightsCount];
        }

        /// <summary>
        /// Deep copy: the reading arrays are copied too.
        /// </summary>
        public LevelPoint Clone()
        {
            LevelPoint p = (LevelPoint)MemberwiseClone();
            p.backSights = (double[])backSights.Clone();
            p.foreSights = (double[])foreSights.Clone();
            return p;
        }
    }
}

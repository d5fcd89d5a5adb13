namespace Algorithm
{
    /// <summary>
    /// A plane point in the internal survey order: x = north (vertical), y = east, azimuths
    /// clockwise from +x.
    /// </summary>
    public class Coordinate
    {
        /// <summary>
        /// true: the user's X is the vertical (north) axis, as in China. false: the user's X is
        /// east, so Coordinate(x, y, true) swaps the values into internal order.
        /// </summary>
        public static bool isXVerticalAxis = true;

        public double x;
        public double y;

        public Coordinate()
        {
        }

        public Coordinate(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// With isInput true the values are the user's X/Y as typed; they are swapped when
        /// isXVerticalAxis is false. With isInput false they are stored as given.
        /// </summary>
        public Coordinate(double x, double y, bool isInput)
        {
            if (isInput && !isXVerticalAxis)
            {
                this.x = y;
                this.y = x;
            }
            else
            {
                this.x = x;
                this.y = y;
            }
        }
    }
}

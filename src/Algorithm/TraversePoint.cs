namespace Algorithm
{
    /// <summary>
    /// One traverse station. distance and azimuth describe the outgoing leg (this point → next);
    /// deltaCor and modifiedDeltaCor describe the arriving leg (previous → this point).
    /// Angles are in radians, lengths in metres.
    /// </summary>
    public class TraversePoint
    {
        public string id;
        public Coordinate actualCor;
        /// <summary>Length of the leg from this point to the next one.</summary>
        public double distance;
        /// <summary>Turning angle measured at this point.</summary>
        public double traverseAngle;
        /// <summary>Azimuth of the outgoing leg.</summary>
        public double azimuth;
        /// <summary>Raw coordinate increment of the arriving leg.</summary>
        public Coordinate deltaCor;
        /// <summary>Corrected coordinate increment of the arriving leg.</summary>
        public Coordinate modifiedDeltaCor;
        /// <summary>Rotated azimuth of the outgoing leg (traverse without orientation only).</summary>
        public double modifiedAzimuth;
        /// <summary>Scaled length of the outgoing leg (traverse without orientation only).</summary>
        public double modifiedDistance;

        public TraversePoint(Coordinate cor, string id)
        {
            this.id = id;
            actualCor = cor;
            deltaCor = new Coordinate();
            modifiedDeltaCor = new Coordinate();
        }

        public TraversePoint(string id) : this(new Coordinate(), id)
        {
        }

        /// <summary>
        /// Deep copy: the clone gets its own Coordinate objects.
        /// </summary>
        public TraversePoint Clone()
        {
            TraversePoint p = new TraversePoint(Copy(actualCor), id);
            p.distance = distance;
            p.traverseAngle = traverseAngle;
            p.azimuth = azimuth;
            p.deltaCor = Copy(deltaCor);
            p.modifiedDeltaCor = Copy(modifiedDeltaCor);
            p.modifiedAzimuth = modifiedAzimuth;
            p.modifiedDistance = modifiedDistance;
            return p;
        }

        private static Coordinate Copy(Coordinate c)
        {
            return new Coordinate(c.x, c.y);
        }
    }
}

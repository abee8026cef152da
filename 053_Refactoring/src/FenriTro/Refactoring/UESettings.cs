namespace FenriTro.Refactoring
{
    /// <summary>
    /// Settings of the terrain tools; the connectors take from it the plan rectangle that limits the
    /// terrain lines they collect.
    /// </summary>
    public class UESettings
    {
        /// <summary>
        /// A plan rectangle: X and Y from min to max, in internal units.
        /// </summary>
        public class ExtremumCoords
        {
            public double MaxX { get; set; }

            public double MaxY { get; set; }

            public double MinX { get; set; }

            public double MinY { get; set; }
        }
    }
}

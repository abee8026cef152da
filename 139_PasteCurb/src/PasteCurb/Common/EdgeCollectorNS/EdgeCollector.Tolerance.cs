namespace PasteCurb.Common.EdgeCollectorNS
{
    public partial class EdgeCollector
    {
        /// <summary>
        /// How near a point must be to a curve of the host's loops to count as on it.
        /// </summary>
        private const double IndexTolerance = 0.01;
    }
}

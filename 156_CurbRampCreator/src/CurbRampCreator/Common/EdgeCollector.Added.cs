using Autodesk.Revit.DB;

namespace CurbRampCreator.Common
{
    // The other half of EdgeCollector: the nearness tests and the edge filter its lookups call.
    public partial class EdgeCollector
    {
        /// <summary>
        /// A point within the relaxed short-curve tolerance of the curve lies on it.
        /// </summary>
        private bool Near(Curve curve, XYZ point)
        {
            return curve.Distance(point) < m_relaxation;
        }

        /// <summary>
        /// Two curves are the same edge when both ends of one lie on the other.
        /// </summary>
        private bool Near(Curve curve, Curve other)
        {
            return Near(other, curve.GetEndPoint(0)) && Near(other, curve.GetEndPoint(1));
        }

        /// <summary>
        /// A sliver edge, no longer than the tolerance, is no curb edge.
        /// </summary>
        private bool IsChannelEdge(Edge edge)
        {
            return edge.ApproximateLength <= m_relaxation;
        }
    }
}

using Autodesk.Revit.DB;

namespace ArrangeWalls.Common.CurvesUtils
{
    /// <summary>
    /// Plain holder pairing a line with its projection. Both fields start null.
    /// </summary>
    public class ProjectionLine
    {
        public Line Source;
        public Line Projection;

        /// <summary>
        /// Where the projected line starts: the point that the path samples.
        /// </summary>
        public XYZ XYZPoint => Projection?.GetEndPoint(0);
    }
}

using Autodesk.Revit.DB;

namespace PasteCurb.Services
{
    /// <summary>
    /// Where a point lies against a line.
    /// </summary>
    public static class PointExtensions
    {
        /// <summary>
        /// True when the point lies on the bounded line, within 1e-5.
        /// </summary>
        public static bool IsOnLine(this XYZ point, Line line)
        {
            return line.Distance(point) < 1e-5;
        }
    }
}

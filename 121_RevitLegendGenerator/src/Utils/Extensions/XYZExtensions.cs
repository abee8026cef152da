using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Utils.Extensions
{
    public static class XYZExtensions
    {
        /// <summary>
        /// True when the two directions lie on one line, pointing the same way or opposite ways.
        /// </summary>
        public static bool IsCollinearTo(this XYZ direction, XYZ other)
        {
            return direction.Normalize().CrossProduct(other.Normalize()).IsZeroLength();
        }
    }
}

using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Utils.Extensions
{
    public static class XYZExtensions
    {
        /// <summary>
        /// The square of the vector's length (no root taken, for comparisons).
        /// </summary>
        public static double LengthSquared(this XYZ vector)
        {
            return vector.DotProduct(vector);
        }
    }
}

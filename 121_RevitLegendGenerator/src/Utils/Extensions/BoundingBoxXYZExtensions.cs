using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Utils.Extensions
{
    public static class BoundingBoxXYZExtensions
    {
        /// <summary>
        /// The box's extent along Y, the up direction of a legend view.
        /// </summary>
        public static double GetHeight(this BoundingBoxXYZ boundingBox)
        {
            return boundingBox.Max.Y - boundingBox.Min.Y;
        }
    }
}

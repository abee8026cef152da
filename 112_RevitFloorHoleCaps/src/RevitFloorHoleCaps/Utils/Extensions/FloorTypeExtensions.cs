using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Utils.Extensions
{
    public static class FloorTypeExtensions
    {
        /// <summary>
        /// A type of the plain floor family, not a foundation slab.
        /// </summary>
        public static bool IsBasicFloor(this FloorType type) => !type.IsFoundationSlab;
    }
}

using Autodesk.Revit.DB;

namespace PluginLib.Extensions
{
    public static partial class CurveExtension
    {
        /// <summary>
        /// True when the other curve continues this one: it starts where this one ends.
        /// </summary>
        public static bool AlmostEx(this Curve curve, Curve next) => curve.GetEndPoint(1).IsAlmostEqualTo(next.GetEndPoint(0));
    }
}

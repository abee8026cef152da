using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Utils.Extensions.GeometricElementExtensions
{
    public static class CurveArrayCreation
    {
        /// <summary>
        /// The curves, in order, as a host curve array.
        /// </summary>
        public static CurveArray CreateArray(this IEnumerable<Curve> curves)
        {
            var array = new CurveArray();
            foreach (var curve in curves)
            {
                array.Append(curve);
            }
            return array;
        }
    }
}

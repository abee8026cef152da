/*
 * Converts a CurveArray into a CurveLoop, keeping the array's curve order; CurveLoop.Create
 * rejects curves that are not contiguous.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Utils.Extensions
{
    public static class CurveArrayExtensions
    {
        public static CurveLoop AsCurveLoop(this CurveArray curveArray)
        {
            return CurveLoop.Create(curveArray.Cast<Curve>().ToList());
        }

    }
}

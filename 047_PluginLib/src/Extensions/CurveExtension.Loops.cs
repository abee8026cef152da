using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PluginLib.Extensions
{
    public static partial class CurveExtension
    {
        /// <summary>
        /// The curves, in their order, as one loop.
        /// </summary>
        public static CurveLoop CreateLoop(this List<Curve> curves) => CurveLoop.Create(curves);

        /// <summary>
        /// Both ends of every curve, start then end.
        /// </summary>
        public static IEnumerable<XYZ> EndPoints(this List<Curve> curves) => curves.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) });

        /// <summary>
        /// The curve moved by the offsets along X, Y and Z.
        /// </summary>
        public static Curve MoveAx(this Curve curve, double x = 0, double y = 0, double z = 0) => curve.CreateTransformed(Transform.CreateTranslation(new XYZ(x, y, z)));
    }
}

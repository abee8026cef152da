using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Utils.Extensions
{
    public static class CurveLoopExtensions
    {
        /// <summary>
        /// A copy of the loop running the other way; the loop itself is left as it is.
        /// </summary>
        public static CurveLoop CreateReversed(this CurveLoop loop)
        {
            var reversed = CurveLoop.CreateViaCopy(loop);
            reversed.Flip();
            return reversed;
        }

        /// <summary>
        /// A transformed copy of the loop.
        /// </summary>
        public static CurveLoop CreateTransformed(this CurveLoop loop, Transform transform) => CurveLoop.CreateViaTransform(loop, transform);
    }
}

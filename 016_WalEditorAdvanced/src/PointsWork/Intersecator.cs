/*
 * Intersects two segments in plan with Fn.IntersectionWithMathMetod. The result is lifted by ZUpp
 * to the Z of the top start or top end, chosen by se.
 */
using Autodesk.Revit.DB;

using WalEditorAdvanced.Enums;

using static GeometryHelpers;

namespace WalEditorAdvanced.PointsWork
{
    internal static class Intersecator
    {
        public static XYZ GetIntersectLines(XYZ startTop, XYZ endTop, XYZ startBot, XYZ endBot, StartEnd se)
        {
            double curZ = se == StartEnd.Start ? startTop.Z : endTop.Z;

            iCurve iTop = new iCurve(Z00(startTop), Z00(endTop));
            iCurve iBot = new iCurve(Z00(startBot), Z00(endBot));

            return ZUpp(Fn.IntersectionWithMathMetod(iTop, iBot), curZ);
        }
    }
}

/*
 * Assigns the given graphics style as the line style of a detail curve on construction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace DtLn_Color_Set
{
    public class DtLn_Color_Set
    {
        public DtLn_Color_Set(DetailCurve DtCr, GraphicsStyle GrSt)
        {
            DtCr.LineStyle = GrSt;
            DtCr.GetLineStyleIds();
        }
    }
}

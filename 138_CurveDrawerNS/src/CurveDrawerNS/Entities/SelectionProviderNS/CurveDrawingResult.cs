/*
 * Carries how a drawing session ended and the curves it produced; only code in the same assembly
 * can create one.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;

namespace CurveDrawerNS.Entities.SelectionProviderNS
{
    public class CurveDrawingResult
    {
        internal CurveDrawingResult(ExitType exitType, IList<Curve> curves) 
        {
            ExitType = exitType;
            Curves = curves;
        }

        public ExitType ExitType { get; }

        public IList<Autodesk.Revit.DB.Curve> Curves { get; }
    }
}

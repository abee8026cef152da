/*
 * Read-only result of a drawing session: how it ended plus the resulting curves. The curve list is
 * kept by reference, so the creator and readers share the same list.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
using System.Collections.Generic;

namespace CurveDrawerNS.Entities.SelectionProviderNS
{
    public class CurveDrawingResult
    {
        private readonly ExitType _exitType;
        private readonly IList<Curve> _curves;

        // Конструктор остаётся internal — видно только из этой сборки
        internal CurveDrawingResult(ExitType exitType, IList<Curve> curves)
        {
            _exitType = exitType;
            _curves = curves;
        }

        public ExitType ExitType => _exitType;
        public IList<Curve> Curves => _curves;
    }
}

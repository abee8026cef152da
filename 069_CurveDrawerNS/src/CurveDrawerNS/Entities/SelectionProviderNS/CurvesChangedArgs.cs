/*
 * Event data for a curve change: the affected element, its curve before the change (passed as
 * iniCurve, exposed as OldCurve) and its new curve. All three are fixed at construction.
 */
using CurveDrawerNS.Entities.CurveElementManagerNS;
using Autodesk.Revit.DB;

namespace CurveDrawerNS.Entities.SelectionProviderNS
{
    public class CurvesChangedArgs
    {
        private readonly EnvCurveElement _envCurveElement;
        private readonly Curve _iniCurve;
        private readonly Curve _newCurve;

        public CurvesChangedArgs(
            EnvCurveElement envCurveElement,
            Curve iniCurve,
            Curve newCurve)
        {
            _envCurveElement = envCurveElement;
            _iniCurve = iniCurve;
            _newCurve = newCurve;
        }

        public EnvCurveElement EnvCurveElement => _envCurveElement;
        public Curve OldCurve => _iniCurve;
        public Curve NewCurve => _newCurve;
    }
}

using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;

namespace CurveDrawerNS.Entities.SelectionProviderNS
{
    /// <summary>
    /// Passed when a drawn curve is edited, so a handler sees both the old geometry and the new
    /// one.
    /// </summary>
    public class CurvesChangedArgs
    {
        public CurvesChangedArgs(EnvCurveElement envCurveElement, Curve iniCurve, Curve newCurve) 
        {
            EnvCurveElement = envCurveElement;
            OldCurve = iniCurve;
            NewCurve = newCurve;
        }


        /// <summary>
        /// Линия, к которой применено изменение (EnvCurveElement)
        /// </summary>
        public EnvCurveElement EnvCurveElement { get; }

        /// <summary>
        /// Кривая до изменения
        /// </summary>
        public Curve OldCurve { get; }

        /// <summary>
        /// Результирующая кривая (после изменения)
        /// </summary>
        public Curve NewCurve { get; }
    }
}

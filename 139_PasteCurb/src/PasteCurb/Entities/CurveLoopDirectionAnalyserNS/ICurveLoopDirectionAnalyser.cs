using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.CurveLoopDirectionAnalyserNS
{
    public interface ICurveLoopDirectionAnalyser
    {
        IList<List<Curve>> OrientByElement(IList<List<Curve>> curveLoops, Element elem);
    }
}

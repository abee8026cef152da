using System.Collections.Generic;
using Autodesk.Revit.DB;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;

namespace PasteCurb.Entities.CurbCreatorNS.CurbCurvesSorterNS
{
    public interface ICurbCurvesSorter
    {
        Dictionary<ElementId, List<CurveLoop>> Sort(IList<CurbCurve> curbCurves, SimplifyType simplifyType, Document doc);
    }
}

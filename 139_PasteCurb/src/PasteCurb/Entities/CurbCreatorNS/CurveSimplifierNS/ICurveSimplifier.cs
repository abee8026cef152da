using System.Collections.Generic;
using Autodesk.Revit.DB;
using PasteCurb.Common.Enumerations;

namespace PasteCurb.Entities.CurbCreatorNS.CurveSimplifierNS
{
    public interface ICurveSimplifier
    {
        IList<Curve> Simplify(IList<XYZ> points, SimplifyType simplifyType, Document doc);
    }
}

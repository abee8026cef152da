// Stand-in for the host (Revit API): an array of model curves (one loop of a roof's footprint).
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class ModelCurveArray : List<ModelCurve>
    {
    }
}

// Stand-in for the host (Revit API): the loops of a roof's footprint, each an array of model curves.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class ModelCurveArrArray : List<ModelCurveArray>
    {
    }
}

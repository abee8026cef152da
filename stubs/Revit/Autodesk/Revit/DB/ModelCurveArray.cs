// Stand-in for the host (Revit API): an array of model curves (one loop of a roof's footprint).
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class ModelCurveArray : List<ModelCurve>
    {
        public void Append(ModelCurve curve) => Add(curve);

        public int Size => Count;
    }
}

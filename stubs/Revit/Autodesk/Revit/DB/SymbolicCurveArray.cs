// Stand-in for the host (Revit API): an array of symbolic curves.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class SymbolicCurveArray : List<SymbolicCurve>
    {
        public void Append(SymbolicCurve curve) => Add(curve);

        public int Size => Count;
    }
}

// Stand-in for the host (Revit API): a list of curves.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class CurveArray : List<Curve>
    {
        public void Append(Curve curve) => Add(curve);
        public int Size => Count;
    }
}

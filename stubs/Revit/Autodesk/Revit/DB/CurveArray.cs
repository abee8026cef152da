// Stand-in for the host (Revit API): an array of curves (an opening's or a sketch's boundary).
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class CurveArray : List<Curve>
    {
        public void Append(Curve curve) => Add(curve);

        public int Size => Count;
    }
}

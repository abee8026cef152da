// Stand-in for the host (Revit API): a list of curves.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CurveArray : List<Curve>
    {
        public void Append(Curve curve) => Add(curve);

        public bool IsEmpty => Count == 0;

        public int Size => Count;

        public Curve get_Item(int index) => this[index];
    }
}

// Stand-in for the host (Revit API): a list of curve lists (the loops of a sketch).
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CurveArrArray : List<CurveArray>
    {
        public void Append(CurveArray curves) => Add(curves);

        public int Size => Count;
    }
}

// Stand-in for the host (Revit API): the loops of a sketch, each an array of curves.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class CurveArrArray : List<CurveArray>
    {
        public void Append(CurveArray curves) => Add(curves);
    }
}

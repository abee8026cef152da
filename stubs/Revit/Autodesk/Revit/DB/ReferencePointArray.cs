// Stand-in for the host (Revit API): a list of reference points (the points of a curve by points).
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ReferencePointArray : List<ReferencePoint>
    {
        public void Append(ReferencePoint point) => Add(point);

        public int Size => Count;
    }
}

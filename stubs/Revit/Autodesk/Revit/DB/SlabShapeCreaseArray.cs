// Stand-in for the host (Revit API): the creases of a slab's shape.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class SlabShapeCreaseArray : List<SlabShapeCrease>
    {
    }
}

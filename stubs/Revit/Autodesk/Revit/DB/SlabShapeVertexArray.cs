// Stand-in for the host (Revit API): the shape-editing points of a slab.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class SlabShapeVertexArray : List<SlabShapeVertex>
    {
    }
}

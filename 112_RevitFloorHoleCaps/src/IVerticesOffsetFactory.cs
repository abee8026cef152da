using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities;
using RevitFloorHoleCaps.Entities.Holes.Vertices;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Measures how far a cap's shape points lie from the target floor's surface.
    /// </summary>
    internal interface IVerticesOffsetFactory
    {
        IReadOnlyCollection<VertexOffset> FindVerticesOffsets(Floor holeCap, IFloor targetFloor, View3D searchView);

        IEnumerable<XYZ> FindInternalVertices(Floor holeCap, IFloor targetFloor, View3D searchView);
    }
}

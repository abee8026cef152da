using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IEntityFactory
{
    /// <summary>
    /// Creates a planar face from a name and an element id.
    /// </summary>
    SurfaceLoop CreateEntity(Document document, string name, ElementId elementId);

    IList<SurfaceLoop> CreateEntities(Document document, string path);

    IList<ElementId> GetElementIds(Document document, string path);
}

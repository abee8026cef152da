using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class NamedElementRef
{
    private readonly string name;
    private readonly ElementId topoElementId;

    /// <summary>
    /// Name and id are captured at construction, so a later rename of the element is not reflected.
    /// </summary>
    public NamedElementRef(Element topo)
    {
        name = topo.Name;
        topoElementId = topo.Id;
    }

    public NamedElementRef(string surfaceName,ElementId topoId)
    {
        name = surfaceName;
        topoElementId = topoId;
    }

    public string Name => name;

    public ElementId GetElementId()
    {
        return topoElementId;
    }

}

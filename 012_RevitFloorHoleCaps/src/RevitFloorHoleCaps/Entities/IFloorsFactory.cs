/*
 * Contract making IFloor wrappers from a host object, optionally with a transform, or from a
 * document element id.
 */
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities
{
    public interface IFloorsFactory
    {
        IFloor Create(HostObject floor);

        IFloor Create(HostObject elem, Transform transform);

        IFloor Create(Document document, ElementId id);
    }
}

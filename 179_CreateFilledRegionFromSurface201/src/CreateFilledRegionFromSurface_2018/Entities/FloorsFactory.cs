/*
 * Turns one Revit floor into IFloor objects. It reads the floor's solids through the injected
 * geometry factory, drops those with zero volume, and pairs each remaining solid with the floor in
 * a RevitFloor, building the list at once.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CreateFilledRegionFromSurface_2018.Entities.Geometry;

namespace CreateFilledRegionFromSurface_2018.Entities
{
    public class FloorsFactory : IFloorsFactory
    {
        private readonly IElementGeometryFactory _factory;

        public FloorsFactory(IElementGeometryFactory geometryFactory)
        {
            _factory = geometryFactory;
        }

        public IEnumerable<IFloor> Create(Floor floor)
        {
            return _factory
                .GetSolidGeometry(floor)
                .Where(s => s.Volume > 0)
                .Select(s => new RevitFloor(floor, s))
                .ToList();
        }
    }
}

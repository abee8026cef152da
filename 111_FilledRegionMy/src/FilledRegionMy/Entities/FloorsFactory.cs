/*
 * Turns a Revit floor into one RevitFloor wrapper for each solid that the geometry factory finds
 * in it.
 */
using Autodesk.Revit.DB;
using FilledRegionMy.Entities.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace FilledRegionMy.Entities
{
    public class FloorsFactory : IFloorsFactory
    {
        private readonly IElementGeometryFactory _geometryFactory;
        public FloorsFactory(IElementGeometryFactory geometryFactory)
        {
            _geometryFactory = geometryFactory;
        }
        public IEnumerable<IFloor> Create(Floor floor)
        {
            // ToList runs the lazy solid enumeration once, so each caller sees the same RevitFloor
            // objects rather than new ones per enumeration.
            var a1 = _geometryFactory
                .GetSolidGeometry(floor) //Solids
                .Where(solid => solid.Volume >= 0)
                .Select(solid => new RevitFloor(floor, solid))
                .ToList();

            return a1;
        }
    }
}

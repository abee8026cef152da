// Stand-in for the host (Revit API): a chain of points.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class PolyLine : GeometryObject
    {
        private readonly List<XYZ> _coordinates;

        private PolyLine(IEnumerable<XYZ> coordinates)
        {
            _coordinates = coordinates.ToList();
        }

        public static PolyLine Create(IList<XYZ> coordinates) => new PolyLine(coordinates);

        public XYZ GetCoordinate(int index) => _coordinates[index];

        public IList<XYZ> GetCoordinates() => _coordinates.ToList();

        public int NumberOfCoordinates => _coordinates.Count;

        public PolyLine GetTransformed(Transform transform) => new PolyLine(_coordinates.Select(transform.OfPoint));

        public PolyLine Clone() => new PolyLine(_coordinates) { GraphicsStyleId = GraphicsStyleId };
    }
}

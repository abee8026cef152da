// Stand-in for the host (Revit API): a grid line, reaching through the levels of the document as the host draws it.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Grid : Element
    {
        private Outline _extents;

        public static Grid Create(Document document, Line line)
        {
            var grid = document.AddElement(new Grid { Curve = line, Location = new LocationCurve(line) });
            grid.Maximize3DExtents();
            return grid;
        }

        public Curve Curve { get; private set; }

        public Outline GetExtents() => new Outline(_extents.MinimumPoint, _extents.MaximumPoint);

        /// <summary>The extents cover the grid's line and, upwards, every level of the document.</summary>
        public void Maximize3DExtents()
        {
            _extents = new Outline(Curve.GetEndPoint(0), Curve.GetEndPoint(0));
            _extents.AddPoint(Curve.GetEndPoint(1));
            foreach (var level in Document.Elements.OfType<Level>())
            {
                _extents.AddPoint(new XYZ(_extents.MinimumPoint.X, _extents.MinimumPoint.Y, level.Elevation));
                _extents.AddPoint(new XYZ(_extents.MaximumPoint.X, _extents.MaximumPoint.Y, level.Elevation));
            }
        }
    }
}

// Stand-in for the host (Revit API): a grid line, reaching through the levels of the document as the host draws it, with its vertical extents and the leaders of its ends in views.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Grid : Element
    {
        private Outline _extents;
        private readonly Dictionary<(DatumEnds, ElementId), Leader> _leaders = new Dictionary<(DatumEnds, ElementId), Leader>();

        /// <summary>A leader from the end of the grid to a third of its length inwards, its elbow at the middle.</summary>
        public void AddLeader(DatumEnds datumEnd, View view)
        {
            XYZ end = Curve.GetEndPoint(datumEnd == DatumEnds.End0 ? 0 : 1), other = Curve.GetEndPoint(datumEnd == DatumEnds.End0 ? 1 : 0);
            XYZ anchor = end + (other - end) / 3;
            _leaders[(datumEnd, view.Id)] = new Leader { Anchor = anchor, Elbow = (anchor + end) / 2, End = end };
        }

        public static Grid Create(Document document, Line line)
        {
            var grid = document.AddElement(new Grid { Curve = line, Location = new LocationCurve(line), TypeId = document.GetDefaultElementTypeId(ElementTypeGroup.GridType) });
            grid.Maximize3DExtents();
            return grid;
        }

        public Curve Curve { get; private set; }

        public Outline GetExtents() => new Outline(_extents.MinimumPoint, _extents.MaximumPoint);

        public Leader GetLeader(DatumEnds datumEnd, View view) => _leaders.TryGetValue((datumEnd, view.Id), out Leader leader) ? leader : null;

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

        public void SetLeader(DatumEnds datumEnd, View view, Leader leader) => _leaders[(datumEnd, view.Id)] = leader;

        public void SetVerticalExtents(double bottom, double top)
        {
            VerticalExtentsBottom = bottom;
            VerticalExtentsTop = top;
        }

        /// <summary>Stand-in only: the vertical extents set last.</summary>
        public double VerticalExtentsBottom { get; private set; }

        /// <summary>Stand-in only: the vertical extents set last.</summary>
        public double VerticalExtentsTop { get; private set; }
    }
}

// Stand-in for the host (Revit API): a dimension in a view, measuring between references.
namespace Autodesk.Revit.DB
{
    public class Dimension : Element
    {
        /// <summary>Stand-in only: a dimension of a kind that measures no line (spot, angular).</summary>
        protected Dimension()
        {
            References = new ReferenceArray();
        }

        /// <summary>Stand-in only: a dimension along the line between the references, as Document.Create.NewDimension makes.</summary>
        public Dimension(View view, Line line, ReferenceArray references)
        {
            View = view;
            Curve = line;
            References = references;
        }

        public Curve Curve { get; }

        public FamilyParameter FamilyLabel { get; set; }

        public bool IsLocked { get; set; }

        /// <summary>The number of segments: none for a dimension between two references (it is one measure), else one fewer than its references.</summary>
        public int NumberOfSegments => References.Size > 2 ? References.Size - 1 : 0;

        public ReferenceArray References { get; }

        /// <summary>The distances along the dimension's line between each reference and the next (a reference's point: its global point, else its element's location or its reference plane's bubble end).</summary>
        public DimensionSegmentArray Segments
        {
            get
            {
                var segments = new DimensionSegmentArray();
                if (NumberOfSegments == 0 || !(Curve is Line line))
                    return segments;
                for (int i = 0; i + 1 < References.Size; i++)
                    segments.Add(new DimensionSegment(System.Math.Abs((PointOf(References[i + 1]) - PointOf(References[i])).DotProduct(line.Direction))));
                return segments;
            }
        }

        private XYZ PointOf(Reference reference)
        {
            if (reference.GlobalPoint != null)
                return reference.GlobalPoint;
            var element = Document?.GetElement(reference.ElementId);
            if (element is ReferencePlane plane)
                return plane.BubbleEnd;
            if (element?.Location is LocationPoint point)
                return point.Point;
            if (element?.Location is LocationCurve curve)
                return curve.Curve.Evaluate(0.5, true);
            return XYZ.Zero;
        }

        public View View { get; }
    }
}

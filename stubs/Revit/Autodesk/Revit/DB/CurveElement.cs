// Stand-in for the host (Revit API): an element drawn as a curve (a model line), on its sketch plane.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        private Curve _geometryCurve;

        /// <summary>The element's curve: its location's curve where it has one, so that moving either moves both.</summary>
        public Curve GeometryCurve
        {
            get => Location is LocationCurve locationCurve ? locationCurve.Curve : _geometryCurve;
            set
            {
                _geometryCurve = value;
                if (Location is LocationCurve locationCurve)
                    locationCurve.Curve = value;
            }
        }

        /// <summary>Gives the element a new curve; the stand-in keeps no joins, so overrideJoins changes nothing.</summary>
        public void SetGeometryCurve(Curve curve, bool overrideJoins) => GeometryCurve = curve;

        /// <summary>The curve elements of the document whose start or end touches the given end (0 or 1) of this one.</summary>
        public ISet<ElementId> GetAdjoinedCurveElements(int end)
        {
            var point = GeometryCurve.GetEndPoint(end);
            return new HashSet<ElementId>(Document.Elements.OfType<CurveElement>()
                .Where(c => c != this && c.GeometryCurve != null && (c.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(point) || c.GeometryCurve.GetEndPoint(1).IsAlmostEqualTo(point)))
                .Select(c => c.Id));
        }

        /// <summary>The line styles the curve may take: the graphics styles the document holds.</summary>
        public ICollection<ElementId> GetLineStyleIds() => Document == null ? new List<ElementId>() : Document.Elements.OfType<GraphicsStyle>().Select(s => s.Id).ToList();

        public Element LineStyle { get; set; }

        /// <summary>Whether the curve is a detail curve (drawn in a view) or a model curve.</summary>
        public CurveElementType CurveElementType => this is DetailCurve ? CurveElementType.DetailCurve : this is ModelCurve ? CurveElementType.ModelCurve : CurveElementType.Invalid;

        private SketchPlane _sketchPlane;

        /// <summary>The plane the curve is drawn on; a new plane takes the curve along its normal onto it.</summary>
        public SketchPlane SketchPlane
        {
            get => _sketchPlane;
            set
            {
                var curve = GeometryCurve;
                if (_sketchPlane != null && value != null && curve != null)
                {
                    var plane = value.GetPlane();
                    var offset = (plane.Origin - curve.GetEndPoint(0)).DotProduct(plane.Normal) * plane.Normal;
                    if (!offset.IsZeroLength())
                        GeometryCurve = curve.CreateTransformed(Transform.CreateTranslation(offset));
                }
                _sketchPlane = value;
            }
        }
    }
}

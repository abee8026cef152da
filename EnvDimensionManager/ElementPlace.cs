// The maker's dimension library: an element that a dimension measures or a tag points at, told by its kind and its place, so that the element that replaces it can be found.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace EnvDimensionManager
{
    public class ElementPlace
    {
        /// <summary>What the element is in a wall layout: a wall region, or a ground line of one of the three line styles.</summary>
        public enum ElementKind
        {
            FilledRegion,
            FrontLine,
            BackLine,
            ExistingLine
        }

        public ElementKind Kind { get; set; }

        /// <summary>The middle of the element's geometry.</summary>
        public XYZ Place { get; set; }

        /// <summary>The element that replaces it, once a pool of new elements was applied (InvalidElementId: none found).</summary>
        public ElementId NewId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// The kind and place of a filled region or of a detail curve whose line style bears one of the three names
        /// (front, back, existing); null for any other element.
        /// </summary>
        public static ElementPlace Of(Element element, (string, string, string) lineStyleNames)
        {
            if (element is FilledRegion region)
            {
                var points = region.GetBoundaries().SelectMany(loop => loop).SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
                return points.Any() ? new ElementPlace { Kind = ElementKind.FilledRegion, Place = Middle(points) } : null;
            }
            if (element is CurveElement curveElement && curveElement.GeometryCurve != null)
            {
                string styleName = curveElement.LineStyle?.Name;
                ElementKind kind;
                if (styleName == lineStyleNames.Item1) kind = ElementKind.FrontLine;
                else if (styleName == lineStyleNames.Item2) kind = ElementKind.BackLine;
                else if (styleName == lineStyleNames.Item3) kind = ElementKind.ExistingLine;
                else return null;
                return new ElementPlace { Kind = kind, Place = curveElement.GeometryCurve.Evaluate(0.5, true) };
            }
            return null;
        }

        /// <summary>The place of a new element of the pools, measured the same way.</summary>
        internal static XYZ PlaceOf(Element element)
        {
            if (element is FilledRegion region)
            {
                var points = region.GetBoundaries().SelectMany(loop => loop).SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
                return points.Any() ? Middle(points) : null;
            }
            if (element is CurveElement curveElement && curveElement.GeometryCurve != null)
                return curveElement.GeometryCurve.Evaluate(0.5, true);
            return null;
        }

        /// <summary>Takes as NewId the element of the pool whose place is nearest to this one.</summary>
        internal void Apply(Document document, IEnumerable<ElementId> pool)
        {
            NewId = pool.Select(id => (id, place: PlaceOf(document.GetElement(id))))
                .Where(p => p.place != null)
                .OrderBy(p => p.place.DistanceTo(Place))
                .Select(p => p.id)
                .DefaultIfEmpty(ElementId.InvalidElementId)
                .First();
        }

        private static XYZ Middle(List<XYZ> points) =>
            new XYZ((points.Min(p => p.X) + points.Max(p => p.X)) / 2,
                (points.Min(p => p.Y) + points.Max(p => p.Y)) / 2,
                (points.Min(p => p.Z) + points.Max(p => p.Z)) / 2);
    }
}

/*
 * Turns a picked reference (a curve, an edge or a polyline, possibly inside a Revit link or an
 * import) into a list of model-space curves, shows them as a DirectShape lifted along Z, and
 * generates topo points along them. The constructor resolves the element and its geometry,
 * converts edges to curves, applies the link and import transforms, and splits polylines into
 * lines. Highlight and PreHighlight create the DirectShape on demand and reuse it while it is
 * still valid; Highlight also tessellates the curves into topo points and drops near-duplicates.
 * Unhighlight deletes the shape and those points, and RecalculatePoints rebuilds the points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurveTesselatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElement
{
    internal class GeometryHighlightElement : IHighlightElement
    {
        /// <summary>
        /// Serves two purposes: polyline segments shorter than this are skipped, and tessellated
        /// points closer than this are merged.
        /// </summary>
        private const double PointTolerance = 0.001;
        /// <summary>
        /// Distance along Z that the DirectShape is moved each time Highlight or PreHighlight runs.
        /// </summary>
        private const double HighlightOffset = 0.1;

        private IList<Curve> _geomObjects;
        private ElementId _dirShapeId;
        private Document _doc;
        private IList<ITopoPoint> _topoPoints;
        private readonly ITopoPointsDeleter _topoPointsDeleter;

        /// <summary>
        /// The steps must run in this order: _doc has to be set before the element and transform
        /// lookups, and the transform is applied only after edges are turned into curves.
        /// _dirShapeId starts invalid, so the first Highlight or PreHighlight creates the shape.
        /// </summary>
        public GeometryHighlightElement(Reference reference)
        {
            Reference = reference;
            _doc = IoCContainer.CurrentState.Document;
            _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
            var element = GetElement();
            var geometryObject = GetGeometryObjectFromElement(element);
            var finGeomObject = GetFinGeomObject(geometryObject);
            var transform = GetTransform();
            var transformedObject = TransformObject(finGeomObject, transform);
            _geomObjects = GetFinalGeomObjects(transformedObject);
            _dirShapeId = ElementId.InvalidElementId;
            _topoPoints = new List<ITopoPoint>();
        }

        public bool IsHighlighted { get; private set; }

        public Reference Reference { get; }

        /// <summary>
        /// Any geometry other than a curve or polyline yields an empty list.
        /// </summary>
        private IList<Curve> GetFinalGeomObjects(GeometryObject geometryObject)
        {
            if (geometryObject is Curve curve)
            {
                return new List<Curve> { curve };
            }

            if (geometryObject is PolyLine polyLine)
            {
                return CreateLinesFromPolyLine(polyLine);
            }

            return new List<Curve>();
        }

        /// <summary>
        /// Each pair of consecutive coordinates becomes one bound line. For example, for
        /// coordinates A, B, B2, C where B2 lies within 0.001 of B, the lines are A–B and B2–C,
        /// because the B–B2 segment is skipped. A polyline with fewer than two coordinates gives an
        /// empty list.
        /// </summary>
        private IList<Curve> CreateLinesFromPolyLine(PolyLine polyLine)
        {
            var coordinates = polyLine.GetCoordinates();
            var lines = new List<Curve>();
            for (int index = 0; index < coordinates.Count - 1; index++)
            {
                var start = coordinates[index];
                var end = coordinates[index + 1];
                if (start.DistanceTo(end) < PointTolerance)
                {
                    continue;
                }

                lines.Add(Line.CreateBound(start, end));
            }

            return lines;
        }

        private GeometryObject GetGeometryObjectFromElement(Element element)
        {
            // A reference into a link is converted to one that is valid in the linked document, so
            // that it matches the element returned by GetElement.
            var reference = Reference.LinkedElementId.Equals(ElementId.InvalidElementId)
                ? Reference
                : Reference.CreateReferenceInLink();
            return element.GetGeometryObjectFromReference(reference);
        }

        private Element GetElement()
        {
            var element = _doc.GetElement(Reference);
            if (element is RevitLinkInstance linkInstance)
            {
                // For a link instance, the picked element lives in the linked document and is
                // looked up there by LinkedElementId.
                return linkInstance.GetLinkDocument().GetElement(Reference.LinkedElementId);
            }

            return element;
        }

        private GeometryObject GetFinGeomObject(GeometryObject geometryObject)
        {
            if (geometryObject is Edge edge)
            {
                return edge.AsCurve();
            }

            return geometryObject;
        }

        private GeometryObject TransformObject(GeometryObject geometryObject, Transform transform)
        {
            if (geometryObject is PolyLine polyLine)
            {
                return polyLine.GetTransformed(transform);
            }

            if (geometryObject is Curve curve)
            {
                return curve.CreateTransformed(transform);
            }

            return geometryObject;
        }

        private Transform GetTransform()
        {
            var linkTransform = GetLinkTransform();
            var element = _doc.GetElement(Reference);
            var importTransform = GetImportTransform(element);
            // The import transform is applied first and the link transform second, so geometry
            // inside an import that sits within a link ends up in host-model coordinates. For a
            // plain host element, both transforms are identity.
            return linkTransform * importTransform;
        }

        private Transform GetImportTransform(Element element)
        {
            if (element is ImportInstance importInstance)
            {
                return importInstance.GetTotalTransform();
            }

            if (element is RevitLinkInstance linkInstance)
            {
                // Recursion looks at the element inside the link, so an import nested in a link
                // still contributes its own transform. A linked element that is not an import
                // yields identity.
                var linkedElement = linkInstance.GetLinkDocument().GetElement(Reference.LinkedElementId);
                return GetImportTransform(linkedElement);
            }

            return Transform.Identity;
        }

        private Transform GetLinkTransform()
        {
            if (_doc.GetElement(Reference) is RevitLinkInstance linkInstance)
            {
                return linkInstance.GetTotalTransform();
            }

            return Transform.Identity;
        }

        /// <summary>
        /// If no shape can be created, this returns without changing anything. Otherwise the shape
        /// is marked and given highlight overrides before it is lifted and before topo points are
        /// generated.
        /// </summary>
        public void Highlight()
        {
            _dirShapeId = GetDirshapeId();
            if (_dirShapeId.Equals(ElementId.InvalidElementId))
            {
                return;
            }

            var document = IoCContainer.CurrentState.Document;
            IoCContainer.MarkStorage.Set(document.GetElement(_dirShapeId));
            IoCContainer.InterfaceManager.SetHighlightingSettings(_dirShapeId);
            ElementTransformUtils.MoveElement(document, _dirShapeId, XYZ.BasisZ * HighlightOffset);
            _topoPoints = CreateTopoPoints();
            HighlightTopoPoints();
            IsHighlighted = true;
        }

        private void HighlightTopoPoints()
        {
            foreach (var topoPoint in _topoPoints)
            {
                topoPoint.Highlight();
            }
        }

        /// <summary>
        /// Every curve is tessellated with the current add-lines settings, and the points are keyed
        /// by their coordinates. The comparer's result is mapped back through dict, so it must
        /// return keys taken from that list. Points that are not in the returned subset, such as a
        /// second point at an endpoint shared by two curves, are passed to the deleter.
        /// </summary>
        private IList<ITopoPoint> CreateTopoPoints()
        {
            var curveTessellator = IoCContainer.CurveTessellator;
            var addLinesTesselationSettings = IoCContainer.ViewModelManager.GetAddLinesTesselationSettings();
            var allPoints = _geomObjects
                .SelectMany(s => curveTessellator.Tessellate(s, addLinesTesselationSettings))
                .ToList();

            var dict = allPoints.ToDictionary(s => s.XYZPoint, s => s);
            var comparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();
            var distinctPoints = comparer
                .InitialiseAndDistinct(dict.Select(s => s.Key).ToList(), PointTolerance, false)
                .Select(s => dict[s])
                .ToList();

            var pointsToDelete = allPoints.Except(distinctPoints).ToList();
            if (pointsToDelete.Any())
            {
                DeleteTopoParticularPoints(pointsToDelete);
            }

            return distinctPoints;
        }

        private void DeleteTopoParticularPoints(List<ITopoPoint> topoPointsToDelete)
        {
            _topoPointsDeleter.Delete(_doc, topoPointsToDelete);
        }

        /// <summary>
        /// Reuses the existing shape while it is still valid; otherwise a new DirectShape is built
        /// from the curves.
        /// </summary>
        private ElementId GetDirshapeId()
        {
            if (!IsDirShapeIdValid())
            {
                return IoCContainer.DirectShapeCreator.Create(_geomObjects.Cast<GeometryObject>().ToList());
            }

            return _dirShapeId;
        }

        /// <summary>
        /// An id can be set yet stale, for example after the shape was deleted, so this also checks
        /// that the element exists and is still a valid object.
        /// </summary>
        private bool IsDirShapeIdValid()
        {
            if (_dirShapeId.Equals(ElementId.InvalidElementId))
            {
                return false;
            }

            var element = IoCContainer.CurrentState.Document.GetElement(_dirShapeId);
            if (element == null)
            {
                return false;
            }

            return element.IsValidObject;
        }

        public TopoHighlightedElementType Type => TopoHighlightedElementType.TopoPoint;

        /// <summary>
        /// Without a valid shape, this does nothing: the topo points stay in place and
        /// IsHighlighted keeps its value.
        /// </summary>
        public void Unhighlight()
        {
            if (!IsDirShapeIdValid())
            {
                return;
            }

            IoCContainer.CurrentState.Document.Delete(_dirShapeId);
            DeleteTopoPoints();
            IsHighlighted = false;
        }

        private void DeleteTopoPoints()
        {
            _topoPointsDeleter.Delete(_doc, _topoPoints);
        }

        /// <summary>
        /// Returns a fixed 1 regardless of the geometry.
        /// </summary>
        public double? GetElevation() => 1;

        public ElementId GetMainElemId()
        {
            return _dirShapeId;
        }

        /// <summary>
        /// Runs the full Unhighlight, so it also deletes any topo points that Highlight created.
        /// </summary>
        public void RemovePreHighlight()
        {
            Unhighlight();
        }
        
        /// <summary>
        /// Uses the same shape creation and lift as Highlight but applies pre-highlight overrides
        /// instead. It creates no topo points and leaves IsHighlighted unchanged.
        /// </summary>
        public void PreHighlight()
        {
            _dirShapeId = GetDirshapeId();
            if (_dirShapeId.Equals(ElementId.InvalidElementId))
            {
                return;
            }

            var document = IoCContainer.CurrentState.Document;
            IoCContainer.InterfaceManager.SetPreHighlightOverrides(_dirShapeId);
            IoCContainer.MarkStorage.Set(document.GetElement(_dirShapeId));
            ElementTransformUtils.MoveElement(document, _dirShapeId, XYZ.BasisZ * HighlightOffset);
        }

        /// <summary>
        /// The current points are deleted before new ones are generated, so a change in
        /// tessellation settings replaces them rather than adding to them.
        /// </summary>
        public void RecalculatePoints()
        {
            DeleteTopoPoints();
            _topoPoints = CreateTopoPoints();
        }

        public IList<ITopoPoint> GetTopoPoints()
        {
            return _topoPoints;
        }
    }
}

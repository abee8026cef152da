/*
 * Turns a picked Revit reference, which may point into a linked or imported file, into world-space
 * curves, then highlights it by creating a direct shape from those curves and raising it by a Z
 * offset. The constructor resolves the element and its geometry, turns edges into curves, applies
 * the link and import transforms, and splits polylines into lines. Highlight and PreHighlight
 * share `_dirShapeId` and reuse the direct shape while it is still valid. Highlight and
 * RecalculatePoints tessellate the curves into de-duplicated topo points. Unhighlight deletes both
 * the shape and those points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurveTesselatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.StorageNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElement
{
  internal class GeometryHighlightElement : IHighlightElement
  {
    /// <summary>
    /// `_doc` must be assigned before GetElement and GetTransform run, because both read it. The
    /// geometry chain resolves the element, takes its geometry object, turns an edge into a curve,
    /// moves it into host coordinates, and flattens it to curves.
    /// </summary>
    public GeometryHighlightElement(Reference reference)
    {
      _topoPoints = new List<ITopoPoint>();
      _dirShapeId = ElementId.InvalidElementId;
      Reference = reference;
      _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
      _doc = IoCContainer.CurrentState.Document;
      var element = GetElement();
      var geometryObject = GetGeometryObjectFromElement(element);
      var finGeomObject = GetFinGeomObject(geometryObject);
      var transform = GetTransform();
      var transformedObject = TransformObject(finGeomObject, transform);
      _geomObjects = GetFinalGeomObjects(transformedObject);
    }

    /// <summary>
    /// Only a Curve or a PolyLine produces output; any other geometry type gives an empty list.
    /// </summary>
    private IList<Curve> GetFinalGeomObjects(GeometryObject geometryObject)
    {
      if (geometryObject is Curve curve)
        return new List<Curve> {curve};
      if (geometryObject is PolyLine polyLine)
        return CreateLinesFromPolyLine(polyLine);
      return new List<Curve>();
    }

    /// <summary>
    /// Segments shorter than 0.01 are skipped. For points (0,0,0), (0.005,0,0) and (1,0,0), the
    /// first pair is dropped and only the line from (0.005,0,0) to (1,0,0) is kept.
    /// </summary>
    private IList<Curve> CreateLinesFromPolyLine(PolyLine polyLine)
    {
      var result = new List<Curve>();
      var points = polyLine.GetCoordinates();
      var smallestDistance = 0.01;
      for (var i = 0; i < points.Count - 1; i += 1)
      {
        var a = points[i];
        var b = points[i + 1];
        if (a.DistanceTo(b) < smallestDistance)
          continue;
        result.Add((Curve) Line.CreateBound(a, b));
      }

      return result;
    }

    /// <summary>
    /// The element for a linked pick comes from the link document, so the reference is converted
    /// into one that is valid inside that link.
    /// </summary>
    private GeometryObject GetGeometryObjectFromElement(Element element)
    {
      var reference = Reference.LinkedElementId.Equals(ElementId.InvalidElementId)
        ? Reference
        : Reference.CreateReferenceInLink();
      return element.GetGeometryObjectFromReference(reference);
    }

    private Element GetElement()
    {
      var element = _doc.GetElement(Reference);
      if (!(element is RevitLinkInstance instance))
        return element;
      return instance.GetLinkDocument().GetElement(Reference.LinkedElementId);
    }

    /// <summary>
    /// Converting an edge here means later steps only have to handle a Curve or a PolyLine.
    /// </summary>
    private GeometryObject GetFinGeomObject(GeometryObject geometryObject)
    {
      if (geometryObject is Edge edge)
        return edge.AsCurve();
      return geometryObject;
    }

    private GeometryObject TransformObject(GeometryObject geometryObject, Transform transform)
    {
      if (geometryObject is PolyLine polyLine)
        return polyLine.GetTransformed(transform);
      if (geometryObject is Curve curve)
        return curve.CreateTransformed(transform);
      return geometryObject;
    }

    /// <summary>
    /// In the product, the import transform is applied to a point first and the link transform
    /// second. For an ordinary host element, both are identity.
    /// </summary>
    private Transform GetTransform()
    {
      var linkTransform = GetLinkTransform();
      var element = _doc.GetElement(Reference);
      var importTransform = GetImportTransform(element);
      return linkTransform * importTransform;
    }

    private Transform GetImportTransform(Element element)
    {
      switch (element)
      {
        case ImportInstance importInstance:
          return importInstance.GetTotalTransform();
        // Inside a link, the picked element may itself be an import instance, so the method
        // recurses to pick up that import's transform.
        case RevitLinkInstance linkInstance:
        {
          var linkElement = linkInstance.GetLinkDocument().GetElement(Reference.LinkedElementId);
          return GetImportTransform(linkElement);
        }
        default:
          return Transform.Identity;
      }
    }

    private Transform GetLinkTransform()
    {
      if (!(_doc.GetElement(Reference) is RevitLinkInstance instance))
        return Transform.Identity;
      return instance.GetTotalTransform();
    }

    /// <summary>
    /// Points already held are highlighted first. The list is then replaced with a newly
    /// tessellated set. If no shape id results, nothing else happens and IsHighlighted stays
    /// unchanged.
    /// </summary>
    public void Highlight()
    {
      _dirShapeId = GetDirshapeId();
      if (_dirShapeId.Equals(ElementId.InvalidElementId))
        return;
      IoCContainer.MarkStorage.Set(IoCContainer.CurrentState.Document.GetElement(_dirShapeId));
      IoCContainer.InterfaceManager.SetHighlightingSettings(_dirShapeId);
      ElementTransformUtils.MoveElement(IoCContainer.CurrentState.Document, _dirShapeId,
        UltimateTopoPointsViewerVisualisationManager.ZOffset * XYZ.BasisZ);

      IsHighlighted = true;
      HighlightTopoPoints();
      _topoPoints = CreateTopoPoints();
    }

    private void HighlightTopoPoints()
    {
      foreach (var topoPoint in _topoPoints)
        topoPoint.Highlight();
    }

    /// <summary>
    /// Tessellates every curve with the current add-lines settings, then keeps one point per 0.01
    /// cluster. For example, two lines that share an endpoint each yield a point there; only one is
    /// returned.
    /// </summary>
    private IList<ITopoPoint> CreateTopoPoints()
    {
      var tessellator = IoCContainer.CurveTessellator;
      var tesselationSettings = IoCContainer.ViewModelManager.GetAddLinesTesselationSettings();
      var createdTopoPoints = _geomObjects
        .SelectMany(s => tessellator.Tessellate(s, tesselationSettings))
        .ToList();
      var dict = createdTopoPoints
        .ToDictionary(s => s.XYZPoint, s => s);

      var comparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();
      var distinctPoints = comparer
        .InitialiseAndDistinct(dict.Select(s => s.Key).ToList(), 0.01, false)
        .Select(s => dict[s])
        .ToList();

      // Points that the comparer did not keep have already been created, so they are removed
      // through the deleter rather than just dropped from the list.
      var topoPointsForDelete = createdTopoPoints.Except(distinctPoints).ToList();
      if (topoPointsForDelete.Any())
        DeleteTopoParticularPoints(topoPointsForDelete);

      return distinctPoints;
    }

    private void DeleteTopoParticularPoints(List<ITopoPoint> topoPointsToDelete)
    {
      _topoPointsDeleter.Delete(_doc, topoPointsToDelete);
    }

    /// <summary>
    /// Reuses the existing direct shape while it still exists in the document; otherwise it asks
    /// the creator for a new one built from `_geomObjects`.
    /// </summary>
    private ElementId GetDirshapeId()
    {
      if (IsDirShapeIdValid())
        return _dirShapeId;

      var createdElementIds = IoCContainer
        .DirectShapeCreator
        .Create(_geomObjects.Cast<GeometryObject>().ToList());
      return createdElementIds;
    }

    /// <summary>
    /// A shape deleted elsewhere leaves a stale id, so the document lookup and IsValidObject are
    /// both checked.
    /// </summary>
    private bool IsDirShapeIdValid()
    {
      if (_dirShapeId.Equals(ElementId.InvalidElementId))
        return false;
      var element = IoCContainer.CurrentState.Document.GetElement(_dirShapeId);
      if (element == null)
        return false;
      return element.IsValidObject;
    }

    public UltimateTopographyEditTool.Common.EnumsNS.TopoHighlightedElementType Type =>
      TopoHighlightedElementType.StudyArea;

    /// <summary>
    /// When there is no valid shape, neither the shape nor the topo points are deleted, and
    /// IsHighlighted keeps its value.
    /// </summary>
    public void Unhighlight()
    {
      if (!IsDirShapeIdValid())
        return;
      IoCContainer.CurrentState.Document.Delete(_dirShapeId);
      DeleteTopoPoints();
      IsHighlighted = false;
    }

    private void DeleteTopoPoints()
    {
      _topoPointsDeleter.Delete(_doc, _topoPoints);
    }

    /// <summary>
    /// Returns a fixed elevation of 0 regardless of the geometry.
    /// </summary>
    public double? GetElevation()
    {
      return 0;
    }

    public ElementId GetMainElemId()
    {
      return _dirShapeId;
    }

    public void RemovePreHighlight()
    {
      Unhighlight();
    }

    public bool IsHighlighted { get; private set; }
    public Reference Reference { get; }

    /// <summary>
    /// Shows the same raised shape as Highlight but with pre-highlight overrides. It creates no
    /// topo points and leaves IsHighlighted untouched.
    /// </summary>
    public void PreHighlight()
    {
      _dirShapeId = GetDirshapeId();
      if (_dirShapeId.Equals(ElementId.InvalidElementId))
        return;
      IoCContainer.InterfaceManager.SetPreHighlightOverrides(_dirShapeId);
      IoCContainer.MarkStorage.Set(IoCContainer.CurrentState.Document.GetElement(_dirShapeId));
      ElementTransformUtils.MoveElement(IoCContainer.CurrentState.Document, _dirShapeId,
        UltimateTopoPointsViewerVisualisationManager.ZOffset * XYZ.BasisZ);
    }

    /// <summary>
    /// The existing points are deleted before re-tessellating, so settings changes do not leave old
    /// points behind.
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

    /// <summary>
    /// Curves in host coordinates. They are computed once in the constructor and used both for the
    /// direct shape and for tessellation.
    /// </summary>
    private IList<Curve> _geomObjects;
    /// <summary>
    /// Holds InvalidElementId until a shape is created, and may become stale if the shape is
    /// deleted.
    /// </summary>
    private ElementId _dirShapeId;
    private Document _doc;
    private IList<ITopoPoint> _topoPoints;
    private readonly ITopoPointsDeleter _topoPointsDeleter;
  }
}

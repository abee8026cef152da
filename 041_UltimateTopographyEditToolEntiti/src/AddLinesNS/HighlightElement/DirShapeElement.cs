/*
 * Wraps a picked element, which may sit inside a linked model, as a temporary direct shape that
 * can be pre-highlighted or highlighted on a topography. The constructor gathers the element's
 * geometry in host-model coordinates, with meshes turned into solids, and keeps the first curve it
 * finds. PreHighlight and Highlight both create or reuse the direct shape and record it in
 * MarkStorage. Highlight also tessellates the curve into topo points, applies highlight settings
 * and lifts the shape. Unhighlight deletes the shape and those points. The shape id and the point
 * list are the state these calls share.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElement;

internal class DirShapeElement : IHighlightElement
{
  private IList<GeometryObject> _geometryObjects;
  private ElementId _dirShapeId;
  private Document _doc;
  private readonly Curve _curve;
  private IList<ITopoPoint> _topoPoints;
  private readonly ITopoPointsDeleter _topoPointsDeleter;
  public DirShapeElement(Reference reference)
  {
    _doc = IoCContainer.CurrentState.Document;
    // Reference must be assigned before GetElement and GetTransform run, because both read it.
    Reference = reference;
    var element = GetElement();
    var transform = GetTransform();
    // Geometry is read with the active view's options and moved by the link transform, so linked
    // geometry lands in host coordinates. Each mesh may expand into several objects through
    // PreprocessGeometryObject.
    _geometryObjects = element.get_Geometry(new Options{View = _doc.ActiveView})
      .GetTransformed(transform)
      .SelectMany(PreprocessGeometryObject)
      .ToList();
    _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
    // Holds the first curve in the geometry, or null if there is none. CreateTopoPoints
    // tessellates this curve.
    _curve = _geometryObjects.FirstOrDefault(x => x is Curve) as Curve;
    _topoPoints = new List<ITopoPoint>();
    // InvalidElementId stands for "no direct shape created yet", and GetDirshapeId relies on this.
    _dirShapeId = ElementId.InvalidElementId;
  }

  private Transform GetTransform()
  {
    var linkedInstance = _doc.GetElement(Reference) as RevitLinkInstance;
    if (linkedInstance is null)
      return Transform.Identity;

    return linkedInstance.GetTotalTransform();
  }
  
  private Element GetElement()
  {
    var element = _doc.GetElement(Reference);
    var linkedInstance = element as RevitLinkInstance;

    if (linkedInstance is null)
      return element;
    
    // For a link, the reference's LinkedElementId picks the element inside the linked document.
    return linkedInstance.GetLinkDocument().GetElement(Reference.LinkedElementId);
  }

  private IEnumerable<GeometryObject> PreprocessGeometryObject(GeometryObject geometryObject)
  {
    if (geometryObject is Mesh mesh)
    {
      return IoCContainer.MeshToSolid.Convert(mesh);
    }

    // Any other geometry is wrapped in a one-item list so SelectMany can flatten all results the
    // same way.
    return new List<GeometryObject>{geometryObject};
  }

  public void Highlight()
  {
    // Reuses the existing shape while it is still valid. If creation returns InvalidElementId, the
    // method stops before any marking, points or overrides.
    _dirShapeId = GetDirshapeId();
    if(_dirShapeId.Equals(ElementId.InvalidElementId))
      return;
    IoCContainer.MarkStorage.Set(_doc.GetElement(_dirShapeId));
    _topoPoints = CreateTopoPoints();
    IoCContainer.InterfaceManager.SetHighlightingSettings(_dirShapeId);
    // Lifts the shape by 0.5 along Z, which is half a foot in Revit internal units, above the
    // source geometry.
    ElementTransformUtils.MoveElement(IoCContainer.CurrentState.Document, _dirShapeId, (XYZ.BasisZ * 0.5));
    IsHighlighted = true;
  }

  private ElementId GetDirshapeId()
  {
    if(IsDirShapeIdValid())
      return _dirShapeId;
    return IoCContainer.DirectShapeCreator.Create(_geometryObjects);
  }

  private bool IsDirShapeIdValid()
  {
    if (!_dirShapeId.Equals(ElementId.InvalidElementId))
    {
      var dirShape = IoCContainer.CurrentState.Document.GetElement(_dirShapeId);
      if(dirShape is null)
        return false;
      return dirShape.IsValidObject;
    }

    return false;
  }

  public TopoHighlightedElementType Type => TopoHighlightedElementType.ContourLine;

  public void Unhighlight()
  {
    // If there is no live shape, the method returns early, and IsHighlighted and the topo points
    // stay as they are.
    if(!IsDirShapeIdValid())
      return;
    IoCContainer.CurrentState.Document.Delete(_dirShapeId);
    IsHighlighted = false;
    DeleteTopoPoints();
  }

  public double? GetElevation() => 0;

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
  public void PreHighlight()
  {
    // Unlike Highlight, this only applies pre-highlight overrides. It creates no topo points and
    // does not move the shape.
    _dirShapeId = GetDirshapeId();
    if(_dirShapeId.Equals(ElementId.InvalidElementId))
      return;
    IoCContainer.MarkStorage.Set(_doc.GetElement(_dirShapeId));
    IoCContainer.InterfaceManager.SetPreHighlightOverrides(_dirShapeId);
  }

  public void RecalculatePoints()
  {
    // The old points are deleted before new ones are made from the current settings, so the two
    // sets never coexist.
    DeleteTopoPoints();
    _topoPoints = CreateTopoPoints();
    HighlightTopoPoints();
  }

  private void HighlightTopoPoints()
  {
    foreach (var topoPoint in _topoPoints)
    {
      topoPoint.Highlight();
    }
  }

  public IList<ITopoPoint> GetTopoPoints()
  {
    return _topoPoints;
  }

  private IList<ITopoPoint> CreateTopoPoints()
  {
    // Tessellation settings are read on every call, so a settings change takes effect on the next
    // recalculation.
    return IoCContainer.CurveTessellator.Tessellate(_curve, IoCContainer.ViewModelManager.GetAddLinesTesselationSettings());
  }

  private void DeleteTopoPoints()
  {
    _topoPointsDeleter.Delete(_doc, _topoPoints);
  }
}

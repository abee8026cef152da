/*
 * Wraps a picked element, either in the host document or inside a Revit link, as a highlightable
 * curve. On construction it reads the element's geometry in the active view, moves it into host
 * coordinates and swaps meshes for solids. Highlight and PreHighlight create a DirectShape from
 * that geometry, or reuse it while it still exists, register it with MarkStorage and apply display
 * settings. Highlight also raises the shape slightly and builds topo points along the first curve,
 * replacing any earlier points. Unhighlight deletes the shape and its points, and the shared
 * fields _dirShapeId and _topoPoints carry state between these calls.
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
    private readonly Document? _doc;
    private readonly Curve? _curve;
    private IList<ITopoPoint> _topoPoints;
    private readonly ITopoPointsDeleter _topoPointsDeleter;

    public DirShapeElement(Reference reference)
    {
        _doc = IoCContainer.CurrentState.Document;
        _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
        // This must run after Reference is assigned, because GetTransform reads it.
        Reference = reference;
        // For a link instance this is the link's total transform, otherwise identity, so linked
        // geometry lands in host coordinates.
        var transform = GetTransform();
        var element = GetElement();
        // Passing the active view makes the geometry the one shown in that view; each mesh may
        // expand into several objects through SelectMany.
        _geometryObjects = element.get_Geometry(new Options { View = _doc.ActiveView })
            .GetTransformed(transform)
            .SelectMany(PreprocessGeometryObject)
            .ToList();
        // Only the first curve feeds tessellation, and it is null when the geometry has no curve.
        _curve = _geometryObjects.FirstOrDefault(x => x is Curve) as Curve;
        _dirShapeId = ElementId.InvalidElementId;
        _topoPoints = new List<ITopoPoint>();
    }


    private Transform GetTransform()
    {
        var link = _doc.GetElement(Reference) as RevitLinkInstance;
        if (link == null)
            return Transform.Identity;
        return link.GetTotalTransform();
    }

    private Element GetElement()
    {
        var element = _doc.GetElement(Reference);
        var link = element as RevitLinkInstance;
        if (link == null) return element;
        // A reference into a link names the link instance as its element, so the real element is
        // looked up in the link document by LinkedElementId.
        return link.GetLinkDocument().GetElement(Reference.LinkedElementId);
    }

    private IEnumerable<GeometryObject> PreprocessGeometryObject(GeometryObject geometryObject)
    {
        // Meshes are replaced by whatever MeshToSolid returns; every other object passes through
        // unchanged.
        if (geometryObject is Mesh mesh)
            return IoCContainer.MeshToSolid.Convert(mesh);

        return new List<GeometryObject> { geometryObject };
    }

    public void Highlight()
    {
        _dirShapeId = GetDirshapeId();
        // If no shape could be created, nothing is marked, highlighted or tessellated.
        if (_dirShapeId.Equals(ElementId.InvalidElementId))
            return;

        IoCContainer.MarkStorage.Set(_doc.GetElement(_dirShapeId));

        // Points are rebuilt on every highlight; the points from an earlier highlight are deleted
        // first.
        if (IsHighlighted) DeleteTopoPoints();
        IsHighlighted = true;
        _topoPoints = CreateTopoPoints();
        // The move runs on every call, including when the shape is reused, so three highlights of
        // one shape raise it by 0.03 along Z.
        ElementTransformUtils.MoveElement(IoCContainer.CurrentState.Document, _dirShapeId, XYZ.BasisZ * 0.01);

        IoCContainer.InterfaceManager.SetHighlightingSettings(_dirShapeId);

        HighlightTopoPoints();
    }

    /// <summary>
    /// Reuses the current shape only while it still exists; after Unhighlight deletes it, the next
    /// call builds a new one from the cached geometry.
    /// </summary>
    private ElementId GetDirshapeId()
    {
        if (IsDirShapeIdValid())
            return _dirShapeId;

        return IoCContainer.DirectShapeCreator.Create(_geometryObjects);
    }

    private bool IsDirShapeIdValid()
    {
        if (!_dirShapeId.Equals(ElementId.InvalidElementId))
        {
            var element = IoCContainer.CurrentState.Document.GetElement(_dirShapeId);
            if (element == null)
                return false;
            return element.IsValidObject;
        }

        return false;
    }

    public TopoHighlightedElementType Type => TopoHighlightedElementType.Curve;

    public void Unhighlight()
    {
        // With no live shape this returns early, so IsHighlighted and the topo points stay as they
        // are.
        if (!IsDirShapeIdValid())
            return;

        IoCContainer.CurrentState.Document.Delete(_dirShapeId);

        IsHighlighted = false;
        DeleteTopoPoints();
    }

    /// <summary>
    /// Always 0, whatever the geometry.
    /// </summary>
    public double? GetElevation() => 0;

    public ElementId GetMainElemId()
    {
        return _dirShapeId;
    }

    /// <summary>
    /// Removing a pre-highlight is a full unhighlight, so it also deletes the shape and any topo
    /// points.
    /// </summary>
    public void RemovePreHighlight()
    {
        Unhighlight();
    }


    public bool IsHighlighted { get; private set; }


    public Reference Reference { get; }

    public void PreHighlight()
    {
        _dirShapeId = GetDirshapeId();
        if (_dirShapeId.Equals(ElementId.InvalidElementId))
            return;
        IoCContainer.MarkStorage.Set(_doc.GetElement(_dirShapeId));
        IoCContainer.InterfaceManager.SetPreHighlightOverrides(_dirShapeId);
    }

    public void RecalculatePoints()
    {
        // Old points are always deleted and new ones always created; the only difference is
        // whether they get highlighted.
        DeleteTopoPoints();
        // When highlighted, the old points are deleted and new points are tessellated and highlighted.
        if (IsHighlighted)
        {
            _topoPoints = CreateTopoPoints();
            HighlightTopoPoints();
        }
        else
        {
            _topoPoints = CreateTopoPoints();
        }
    }

    private void HighlightTopoPoints()
    {
        foreach (var topoPoint in _topoPoints)
            topoPoint.Highlight();
    }

    public IList<ITopoPoint> GetTopoPoints()
    {
        return _topoPoints;
    }

    private IList<ITopoPoint> CreateTopoPoints()
    {
        return IoCContainer.CurveTessellator.Tessellate(_curve, IoCContainer.ViewModelManager.GetAddLinesTesselationSettings());
    }

    private void DeleteTopoPoints()
    {
        _topoPointsDeleter.Delete(_doc, _topoPoints);
    }
}

/*
 * Draws the active alignment's reference surface as an opaque, single-colour overlay in Revit
 * views through the DirectContext3D service. The constructor registers the server only when an
 * active alignment structure exists. On each redraw, RenderScene looks up the view's registered
 * info and keeps solids whose plan extent overlaps the zoomed area. It clips those solids to the
 * view box enlarged by the zoom diagonal and triangulates their faces into one buffer, which it
 * then flushes as a triangle list. Nothing is drawn while IsOverlayEnabled is false.
 * CurveEqualityComparer treats curves as equal when their parametric midpoints nearly coincide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using XyzHelper = Autodesk.Revit.DB.XYZ;

using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.DirectContext;
using AlignmentCreator.DirectContext.Data;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Extensions;

namespace AlignmentCreator; // the tool's own classes: other parts hold global classes of the same name

/// <summary>
/// This class implements IDirectContext3DServer interface to rendering visual feedback
/// <inheritdoc cref="IDirectContext3DServer"/>
/// </summary>
internal sealed partial class DirectContextServer2 : IDirectContext3DServer
{
    /// <summary>
    /// Checked at the start of every RenderScene; when false, the server draws nothing.
    /// </summary>
    public bool IsOverlayEnabled = false;
    public Document Document;

    public UIDocument UiDocument;

    private readonly double _viewingRectAngle;

    private RenderingPassBufferStorage? _bufferStorage;
    private RenderingPassBufferStorage? _bufferStorageLines;
    private RenderingPassBufferStorage? _bufferStorages;
    private Guid _guid;
    // render the whole mesh with a single color
    private ColorWithTransparency _color;
    private GeometryScaling _geometryScaling;

    public DirectContextServer2(Document doc, bool brepVisualisation = false)
    {
        IsOverlayEnabled = brepVisualisation;
        // Without an active alignment structure the server stays unregistered, and Document, the
        // id and the scaling are left unset.
        if (AlignmentStatesManager.ActiveState?.EnvAlignment?.Structure is null)
            return;

        Document = doc;
        UiDocument = new UIDocument(doc);

        _guid = Guid.NewGuid();

        var bb = AlignmentStatesManager.ActiveState?.EnvAlignment.Structure.GetBoundingBox();
        // Three times the plan diagonal of the alignment's bounding box, with heights ignored. A
        // box from (0,0) to (3,4) gives 5 × 3 = 15.
        var length = bb.Min.Flat().DistanceTo(bb.Max.Flat()) * 3;
        // Never below 10: a box from (0,0) to (1,1) gives about 4.24, which is raised to 10.
        length = length < 10 ? 10 : length;
        _geometryScaling = new GeometryScaling(length);

        // Set to π/6, which is 30 degrees.
        _viewingRectAngle = Math.PI / 6;

        // Transparency 0, so the overlay is drawn fully opaque.
        _color = new ColorWithTransparency(67, 109, 152, 0);

        DirectContext3dRegistration.RegisterServer(this);
    }

    public bool CanExecute(View dBView)
    {
        // Non-perspective 3D views are accepted directly; perspective 3D views and all other views
        // depend on IsGraphicalView, and a null view returns false.
        if (dBView is View3D { IsPerspective: false })
            return true;

        return dBView?.IsGraphicalView() ?? false;
    }

    public string GetApplicationId()
    {
        return "";
    }

    public Outline? GetBoundingBox(View dBView)
    {
        var box = dBView.get_BoundingBox(null);
        if (dBView is View3D view3D && view3D.IsSectionBoxActive)
            box = view3D.GetSectionBox();

        // The box's corners are in its own coordinates, so the outline is grown over all eight corners
        // taken through its transform; a moved or rotated box is then bounded where it stands.
        var outline = new Outline(box.Transform.OfPoint(box.Min), box.Transform.OfPoint(box.Min));
        // The bits of i choose min or max for each axis. For example, i = 5 (binary 101) gives
        // Max.X, Min.Y, Max.Z. Index 0 is box.Min, which the outline already holds.
        for (int i = 1; i < 8; i++)
            outline.AddPoint(box.Transform.OfPoint(new XYZ((i & 1) == 0 ? box.Min.X : box.Max.X, (i & 2) == 0 ? box.Min.Y : box.Max.Y, (i & 4) == 0 ? box.Min.Z : box.Max.Z)));
        return outline;
    }

    string IExternalServer.GetDescription()     { return "AcadVisualizeHatch"; }
    string IExternalServer.GetName()            { return "AcadVisualizeHatch"; }
    public Guid GetServerId()
    {
        return _guid;
    }

    public ExternalServiceId GetServiceId()
    {
        return ExternalServices.BuiltInExternalServices.DirectContext3DService;
    }

    /// <summary>
    /// It has to be implemented only because of interface
    /// </summary>
    /// <returns></returns>
    public string GetSourceId()
    {
        return "";
    }

    public string GetVendorId()
    {
        return "AlignmentCreator";
    }

    public bool UseInTransparentPass(View view)
    {
        // The overlay is drawn only in the opaque pass.
        return false;
    }

    public bool UsesHandles()
    {
        return false;
    }

    /// <summary>
    /// The reference surface of the active alignment whose extent in plan overlaps the area the
    /// zoom corners span.
    /// </summary>
    private IEnumerable<GeometryObject> GetVisibleGeometry(IList<XYZ> zoomCorners, Rectangle windowRectangle)
    {
        var geometry = AlignmentStatesManager.ActiveState?.EnvAlignment?.ReferenceSurfaceGeometry ?? new List<GeometryObject>();
        // With fewer than two zoom corners no area can be formed, so the whole reference surface
        // is returned unfiltered.
        if (zoomCorners == null || zoomCorners.Count < 2)
            return geometry;
        double minX = zoomCorners.Min(p => p.X), maxX = zoomCorners.Max(p => p.X);
        double minY = zoomCorners.Min(p => p.Y), maxY = zoomCorners.Max(p => p.Y);
        return geometry.Where(g =>
        {
            var box = (g as Solid)?.GetBoundingBox();
            // Items that are not solids have no box here and are always kept; RenderScene later
            // keeps only solids.
            if (box == null)
                return true;
            var min = box.Transform.OfPoint(box.Min);
            var max = box.Transform.OfPoint(box.Max);
            // Overlap test in plan only. A solid spanning X 5..8 overlaps a zoom area of X 0..6
            // because 5 ≤ 6 and 8 ≥ 0; heights are not compared.
            return Math.Min(min.X, max.X) <= maxX && Math.Max(min.X, max.X) >= minX &&
                   Math.Min(min.Y, max.Y) <= maxY && Math.Max(min.Y, max.Y) >= minY;
        }).ToList();
    }

    /// <summary>
    /// The part of the solid inside the view's box (its section box when one is active), widened
    /// on every side by the view's diagonal; the whole solid when the cut cannot be made.
    /// </summary>
    private Solid ClipSolidToView(Solid solid, double diagonal, View dBView)
    {
        try
        {
            var outline = GetBoundingBox(dBView);
            var margin = new XyzHelper(diagonal, diagonal, diagonal);
            var min = outline.MinimumPoint - margin;
            var max = outline.MaximumPoint + margin;
            // The rectangle lies at the lowest Z, so extruding it up by the height produces a box
            // that fills the whole enlarged outline.
            var loop = CurveLoop.Create(new List<Curve>
            {
                Line.CreateBound(new XyzHelper(min.X, min.Y, min.Z), new XyzHelper(max.X, min.Y, min.Z)),
                Line.CreateBound(new XyzHelper(max.X, min.Y, min.Z), new XyzHelper(max.X, max.Y, min.Z)),
                Line.CreateBound(new XyzHelper(max.X, max.Y, min.Z), new XyzHelper(min.X, max.Y, min.Z)),
                Line.CreateBound(new XyzHelper(min.X, max.Y, min.Z), new XyzHelper(min.X, min.Y, min.Z)),
            });
            var box = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XyzHelper.BasisZ, max.Z - min.Z);
            // A null intersection result falls back to the uncut solid, and so does any exception
            // thrown while building or cutting.
            return BooleanOperationsUtils.ExecuteBooleanOperation(solid, box, BooleanOperationsType.Intersect) ?? solid;
        }
        catch (Exception)
        {
            return solid;
        }
    }

    public void RenderScene(View dBView, DisplayStyle displayStyle)
    {
        #region RenderScene

        if (IsOverlayEnabled == false)
            return;
        try
        {
            // A match on either the drawn view or the document's active view is accepted.
            var viewInfo = ViewInfoRegistry.ViewInfos.FirstOrDefault(x =>
                x.View3D.Id.Equals(dBView.Id)
                || x.View3D.Id.Equals(dBView.Document.ActiveView.Id));
            if (viewInfo is not {UIView: { IsValidObject: true}})
                return;
            var uiview = viewInfo.UIView;

            // New buffer storages are created on every redraw, so triangles from an earlier frame
            // are never carried over.
            _bufferStorage = new RenderingPassBufferStorage(displayStyle);
            _bufferStorageLines = new RenderingPassBufferStorage(displayStyle);
            _bufferStorages = new RenderingPassBufferStorage(displayStyle);
            var roomPoints = uiview.GetZoomCorners();
            
            // The distance between the first and last zoom corners serves as the view's diagonal
            // size and is added as a margin when clipping.
            var diagonal = roomPoints.First().DistanceTo(roomPoints.Last());

            var intersectionSolidsComplex = GetVisibleGeometry(roomPoints, uiview.GetWindowRectangle());
            var intersectionSolids = intersectionSolidsComplex
                .OfType<Solid>()
                .Select(x => ClipSolidToView(x, diagonal, dBView))
                .Where(x => x.Volume > 0);

            foreach (var visibleElement in intersectionSolids)
            {
                var faces = visibleElement.Faces;
                foreach (Face face in faces)
                {
                    var mesh = face.Triangulate();
                    if (mesh == null)
                        continue;

                    var mesh1 = new MeshInfo(mesh, XyzHelper.BasisZ, _color);

                    _bufferStorage.Meshes.Add(mesh1);

                    // Running totals across all faces; the flush below draws PrimitiveCount
                    // triangles.
                    _bufferStorage.VertexBufferCount += mesh.Vertices.Count;
                    _bufferStorage.PrimitiveCount += mesh.NumTriangles;
                }
            }

            if (_bufferStorage.PrimitiveCount > 0)
                DrawingServerProcessing.ProcessFaces(_bufferStorage);

            if (_bufferStorage.PrimitiveCount > 0)
                DrawContext.FlushBuffer(
                    _bufferStorage.VertexBuffer,
                    _bufferStorage.VertexBufferCount,
                    _bufferStorage.IndexBuffer,
                    _bufferStorage.IndexBufferCount,
                    _bufferStorage.VertexFormat,
                    _bufferStorage.EffectInstance,
                    PrimitiveType.TriangleList,
                    0,
                    _bufferStorage.PrimitiveCount);
        }
        catch (Exception)
        {
        }

        #endregion
    }
}

internal sealed class CurveEqualityComparer : IEqualityComparer<Curve>
{
    private readonly double _epsilon;

    public CurveEqualityComparer(double epsilon = 1e-6)
    {
        _epsilon = epsilon;
    }

    /// <summary>
    /// Curves count as equal when their midpoints at normalized parameter 0.5 lie within epsilon. A
    /// line from (0,0) to (2,0) and one from (0,-1) to (2,1) share the midpoint (1,0), so they
    /// compare equal.
    /// </summary>
    public bool Equals(Curve x, Curve y)
    {
        // The same instance, or two nulls, is equal; if only one side is null, the curves are
        // unequal.
        if (ReferenceEquals(x, y))
            return true;

        if (x == null || y == null)
            return false;

        // Compare the curves' positions with tolerance
        var posX = x.Evaluate(0.5, true);
        var posY = y.Evaluate(0.5, true);
        return posX.IsAlmostEqualTo(posY, _epsilon);
    }

    public int GetHashCode(Curve x)
    {
        if (x == null)
            return 0;

        // Equality uses a tolerance, so any grid of positions would split near-equal midpoints
        // across cell boundaries; a single shared hash keeps all equal curves in one bucket and
        // leaves the decision to Equals.
        return 17;
    }
}

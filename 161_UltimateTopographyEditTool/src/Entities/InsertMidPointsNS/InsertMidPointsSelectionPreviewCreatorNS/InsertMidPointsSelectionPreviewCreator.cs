/*
 * Draws a live preview line in Revit from a fixed start point to the current cursor point, held as
 * a single DirectShape. Init must run before Rebuild. It creates an empty shape and records the
 * start point, the document and the shortest allowed curve length. Rebuild projects the cursor
 * point onto the view plane and compares it with the last projected point. If it has moved at
 * least a tolerance derived from window size, zoom extent and DPI, the shape's geometry is
 * replaced by one styled line and the view is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.WindowLocationProviderNS;
using Document = Autodesk.Revit.DB.Document;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionPreviewCreatorNS;

internal class InsertMidPointsSelectionPreviewCreator :
    IInsertMidPointsSelectionPreviewCreator
{
    private readonly IInterfaceManager _interfaceManager;
    private readonly IDirectShapeCreator _directShapeCreator;
    private XYZ _iniPoint;
    private Document _doc;
    private DirectShape _previewElem;
    private double _minLineLength;
    private UIDocument _uiDoc;
    /// <summary>
    /// Holds the last cursor point after projection onto the view plane, not the raw point. It
    /// starts at the origin, so the first Rebuild redraws unless the cursor projects within
    /// tolerance of it.
    /// </summary>
    private XYZ _prevPoint;
    private UIApplication _uiApp;

    public InsertMidPointsSelectionPreviewCreator(
        IInterfaceManager interfaceManager,
        IDirectShapeCreator directShapeCreator)
    {
        _interfaceManager = interfaceManager;
        _directShapeCreator = directShapeCreator;
    }

    public void Init(
        UIApplication uiApp,
        XYZ iniPoint)
    {
        _iniPoint = iniPoint;
        _prevPoint = new XYZ(0, 0, 0);
        _doc = uiApp.ActiveUIDocument.Document;
        // Creates the shape once and empty, so later rebuilds only swap its geometry.
        _previewElem = _doc.GetElement(_directShapeCreator.Create([])) as DirectShape;
        _uiApp = uiApp;
        // Revit's shortest allowed curve length, used to skip lines too short to create.
        _minLineLength = uiApp.Application.ShortCurveTolerance;
        _uiDoc = uiApp.ActiveUIDocument;
    }

    public void Rebuild(
        XYZ secondPoint)
    {
        if (secondPoint is null)
            return;
        if (!NeedToRebuild(secondPoint)) return;
        RebuildPreview(secondPoint);
        _uiDoc.RefreshActiveView();
        _doc.Regenerate();
    }

    private bool NeedToRebuild(XYZ secondPoint)
    {
        var screenPoint = GetScreenPosition(secondPoint);
        var tolerance = GetTolerance();

        // The stored point changes only when a redraw is due, so small moves add up until together
        // they pass the tolerance.
        var needToRebuild = _prevPoint.DistanceTo(screenPoint) >= tolerance;

        if (needToRebuild) _prevPoint = screenPoint;

        return needToRebuild is true;
    }

    private XYZ GetScreenPosition(XYZ secondPoint)
    {
        var transform = GetViewTransform();

        var point = transform.OfPoint(secondPoint);
        var vector = new XYZ(point.X, point.Y, 0);

        // Dropping the depth and mapping back gives the world point on the view plane through the
        // view origin. Cursor motion along the view direction alone therefore triggers no redraw.
        return transform.Inverse.OfPoint(vector);
    }

    private Transform GetViewTransform()
    {
        var transform = Transform.Identity;

        var view = _uiDoc.ActiveGraphicalView;

        transform.Origin = view.Origin ?? XYZ.Zero;
        transform.BasisX = view.RightDirection;
        transform.BasisY = view.UpDirection;
        transform.BasisZ = view.ViewDirection;

        // The inverse maps world points into view coordinates: right, up and depth.
        return transform.Inverse;
    }

    private double GetTolerance()
    {
        var uiView = _uiDoc
            .GetOpenUIViews()
            .FirstOrDefault(x => x.ViewId
                .Equals(_uiDoc.ActiveGraphicalView.Id));

        // Without a matching open view the tolerance is 0, so every call redraws.
        if (uiView is null)
            return 0;

        var rectangle = uiView.GetWindowRectangle();

        var pixelSize = Math.Sqrt(
            Math.Pow(rectangle.Left - rectangle.Right, 2)
            + Math.Pow(rectangle.Top - rectangle.Bottom, 2));
        var corners = uiView.GetZoomCorners();
        var feetSize = corners[1].DistanceTo(corners[0]);

        var dpi = GetDpi();

        // Model length per pixel, scaled by 0.24 × DPI. For a 1000-pixel window diagonal, a
        // 100-foot zoom diagonal and 96 DPI, the tolerance is 0.24 × 96 × 100 / 1000 = 2.304.
        return 0.24 * dpi * feetSize / pixelSize;
    }

    private uint GetDpi()
    {
        return ScreenExtensions.GetEffectiveDpi(_uiApp);
    }

    private void RebuildPreview(XYZ secondPoint)
    {
        CreatePreview(secondPoint);
    }

    private Element CreatePreview(XYZ secondPoint)
    {
        // A too-short line leaves the shape showing its previous line, although the stored point
        // has already moved.
        if (_iniPoint.DistanceTo(secondPoint) < _minLineLength)
            return null;
        var line = Line.CreateBound(_iniPoint, secondPoint);
        _interfaceManager.SetLineStyle(line, InnerLineStyle.GeneratrixFirst);
        _previewElem.SetShape([line]);

        return _previewElem;
    }

    public void Reset()
    {
    }

    /// <summary>
    /// Returns InvalidElementId before Init or when the created element is not a DirectShape.
    /// </summary>
    public ElementId PreviewId => _previewElem?.Id ??
                                  ElementId.InvalidElementId;
}

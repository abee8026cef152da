/*
 * Draws a rubber-band preview line in Revit from a fixed start point to a moving second point,
 * held in one DirectShape. Init must run before Rebuild, since it stores the document, the start
 * point, the preview element and the short-curve tolerance. Rebuild projects the second point onto
 * the view plane and compares it with the last stored projected position. It redraws only when the
 * cursor has moved about three screen pixels' worth of model length, then refreshes the view and
 * regenerates the document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.WindowLocationProviderNS;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionPreviewCreatorNS;
internal class InsertMidPointsSelectionPreviewCreator : IInsertMidPointsSelectionPreviewCreator
{
    private readonly IInterfaceManager _interfaceManager;
    private readonly IDirectShapeCreator _directShapeCreator;
    private XYZ _iniPoint = default!;
    private Document _doc = default!;
    private DirectShape _previewElem = default!;
    private double _minLineLength;
    private UIDocument _uiDoc = default!;
    /// <summary>
    /// Last projected cursor position; it starts at the origin, so the first Rebuild usually
    /// redraws.
    /// </summary>
    private XYZ _prevPoint = default!;
    private UIApplication _uiApp = default!;


    public InsertMidPointsSelectionPreviewCreator(
        IInterfaceManager interfaceManager,
        IDirectShapeCreator directShapeCreator)
    {
        _interfaceManager = interfaceManager;
        _directShapeCreator = directShapeCreator;
    }

    public void Init(UIApplication uiApp, XYZ iniPoint)
    {
        _iniPoint = iniPoint;
        _doc = uiApp.ActiveUIDocument.Document;
        // The shape is created with no geometry; CreatePreview fills it in later.
        _previewElem = _doc.GetElement
            (_directShapeCreator.Create([])) as DirectShape;
        // Line.CreateBound rejects lines shorter than this, so CreatePreview skips those lengths.
        _minLineLength = uiApp.Application.ShortCurveTolerance;
        _prevPoint = new XYZ();
        _uiDoc = uiApp.ActiveUIDocument;
        _uiApp = uiApp;
    }

    public void Rebuild(XYZ? secondPoint)
    {
        if (secondPoint is null)
            return;

        if (!NeedToRebuild(secondPoint))
            return;

        RebuildPreview(secondPoint);

        _uiDoc.RefreshActiveView();
        _doc.Regenerate();
    }


    private bool NeedToRebuild(XYZ secondPoint)
    {
        XYZ currPos = GetScreenPosition(secondPoint);

        double tolerance = GetTolerance();

        // True means the cursor moved at least the tolerance from the last stored position; a move
        // stores the new position and triggers the redraw.
        bool need = _prevPoint.DistanceTo(currPos) >= tolerance;

        if (need)
            _prevPoint = currPos;

        return need;
    }

    /// <summary>
    /// Maps the point into view coordinates, drops the depth and maps it back, so points differing
    /// only along the view direction compare as equal.
    /// </summary>
    private XYZ GetScreenPosition(XYZ secondPoint)
    {
        Transform transform = GetViewTransform();

        XYZ cur2d = transform.OfPoint(secondPoint);

        XYZ cur2dWithZeroZ = new XYZ(cur2d.X, cur2d.Y, 0.0);

        XYZ curOflatten = transform.Inverse.OfPoint(cur2dWithZeroZ);

        return curOflatten;
    }

    /// <summary>
    /// Builds the view-to-model frame from the view's axes, then returns its inverse, which maps
    /// model points into view coordinates.
    /// </summary>
    private Transform GetViewTransform()
    {
        Transform t = Transform.Identity;

        View view = _uiDoc.ActiveGraphicalView;

        t.Origin = view.Origin ?? XYZ.Zero;

        t.BasisX = view.RightDirection;
        t.BasisY = view.UpDirection;
        t.BasisZ = view.ViewDirection;

        return t.Inverse;
    }

    private double GetTolerance()
    {
        UIView? uiView = _uiDoc.GetOpenUIViews().FirstOrDefault
            (x => x.ViewId.Equals(_uiDoc.ActiveGraphicalView.Id));

        // With no open view for the active view the tolerance is zero, so every distance reaches it
        // and each call redraws.
        if (uiView is null)
            return 0.0;

        Rectangle rect = uiView.GetWindowRectangle();

        IList<XYZ> zoomCorners = uiView.GetZoomCorners();

        // Window diagonal, measured in pixels.
        double windowSize = System.Math.Sqrt
            (System.Math.Pow(rect.Left - rect.Right, 2) +
            System.Math.Pow(rect.Top - rect.Bottom, 2));

        double modelLength = zoomCorners[1].DistanceTo(zoomCorners[0]);

        uint dpi = GetDpi();

        // The ratio modelLength / windowSize is model length per pixel, scaled to three pixels at
        // 96 dpi. For example, at 96 dpi with a 100 ft zoom diagonal and a 1000 px window the
        // tolerance is 0.3 ft.
        return 3.0 / 96 * dpi * modelLength / windowSize;
    }

    private uint GetDpi()
    {
        return _uiApp.GetEffectiveDpi();
    }

    private void RebuildPreview(XYZ secondPoint)
    {
        CreatePreview(secondPoint);
    }

    private Element? CreatePreview(XYZ secondPoint)
    {
        // A too-short line leaves the previous shape in place, but Rebuild still refreshes the
        // view.
        if (_iniPoint.DistanceTo(secondPoint) < _minLineLength)
            return null;

        Line line = Line.CreateBound(_iniPoint, secondPoint);

        _interfaceManager.SetLineStyle(line,
            Common.EnumsNS.InnerLineStyle.PromDirection);

        _previewElem.SetShape(new List<GeometryObject>(1) { line });

        return _previewElem;
    }

    public void Reset()
    {
    }

    /// <summary>
    /// Gives an invalid id until Init has created the preview element.
    /// </summary>
    public ElementId PreviewId => _previewElem?.Id ?? ElementId.InvalidElementId;
}

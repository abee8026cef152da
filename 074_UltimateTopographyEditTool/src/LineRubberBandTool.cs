/*
 * Draws a temporary line from a fixed start point to the cursor. SetValues must run first to
 * capture the document, start point and tolerance. After that, each EvolutePlacingXyz call opens
 * its own transaction, deletes the previous marker and creates a new one through
 * _distanceToFigureProvider, but only when the cursor has moved far enough on screen.
 * CommitTransaction removes the last marker.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using Common = UltimateTopographyEditTool.Common;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LineRubberBandTool : IGeometryAnchor
{
    private readonly IInterfaceManager _interfaceManager;
    private readonly IGeometryResolver _distanceToFigureProvider;
    private XYZ _svPointFrom;
    private Autodesk.Revit.DB.Document _document;
    private Element _element;
    private double _svTolerance;
    private UIDocument _uiDocument;
    private XYZ _prevPoint;
    private UIApplication _app;

    public LineRubberBandTool(IInterfaceManager interfaceManager, IGeometryResolver distanceToFigureProvider)
    {
        _interfaceManager = interfaceManager;
        _distanceToFigureProvider = distanceToFigureProvider;
    }

    public void SetValues(UIApplication app, XYZ svPointFrom)
    {
        _svPointFrom = svPointFrom;
        _document = app.ActiveUIDocument.Document;
        // Because _element is cleared here, this run never deletes a marker left over from an
        // earlier run.
        _element = null;
        _svTolerance = app.Application.ShortCurveTolerance;
        _uiDocument = app.ActiveUIDocument;
        // This placeholder previous point gives the first cursor point something far away to be
        // compared against.
        _prevPoint = new XYZ(1000000, 1000000, 1000000);
        _app = app;
    }

    public void EvolutePlacingXyz(XYZ svPoint)
    {
        if (svPoint is null)
        {
            return;
        }

        if (!IsNewPoint(svPoint))
        {
            return;
        }

        using (var transaction = new Transaction(_document))
        {
            transaction.Start(Common.LocalizationString.CreateLine);
            SetPlacingXyz(svPoint);
            transaction.Commit();
        }
    }

    #region distance

    /// <summary>
    /// Compares the cursor, projected onto the view plane, with the last accepted point. Only a
    /// move of at least the resolution distance counts as new, and that point becomes the new
    /// reference.
    /// </summary>
    private bool IsNewPoint(XYZ rightPoint)
    {
        var newPoint = GetPointInViewDirection(rightPoint);
        var distance = GetMinimalResolutionDistance();
        var isSame = _prevPoint.DistanceTo(newPoint) < distance;
        if (!isSame)
            _prevPoint = newPoint;
        return !isSame;
    }
    
    /// <summary>
    /// Maps the point into view coordinates, drops its depth and maps it back, so two points that
    /// differ only along the view direction compare as equal.
    /// </summary>
    private XYZ GetPointInViewDirection(XYZ rightPoint)
    {
        var view = GetTransform();
        var pointInViewCoordinates = view.OfPoint(rightPoint);
        var pointInViewDirection = new XYZ(pointInViewCoordinates.X, pointInViewCoordinates.Y, 0);
        return view.Inverse.OfPoint(pointInViewDirection);
    }

    private Transform GetTransform()
    {
        var result = Transform.Identity;
        var view = _uiDocument.ActiveGraphicalView;
        result.Origin = view.Origin;
        result.BasisX = view.RightDirection;
        result.BasisY = view.UpDirection;
        result.BasisZ = view.ViewDirection;
        // The frame built here maps view coordinates to model coordinates; returning its inverse
        // makes OfPoint produce view coordinates.
        return result.Inverse;
    }

    private double GetMinimalResolutionDistance()
    {
        var window = _uiDocument.GetOpenUIViews().FirstOrDefault(IsActiveView);
        if (window is null)
        {
            // With no matching open window the threshold is 0, so every point counts as new.
            return 0;
        }

        var boundingBox = window.GetWindowRectangle();
        var widthPixels = Math.Sqrt(Math.Pow(boundingBox.Left - boundingBox.Right, 2) + Math.Pow(boundingBox.Top - boundingBox.Bottom, 2));
        var zoomWindow = window.GetZoomCorners();
        var widthFeet = zoomWindow[0].DistanceTo(zoomWindow[1]);
        var _dpi = GetDpi();
        // Model feet per screen pixel, taken from the window and zoom-corner diagonals, scaled by
        // DPI and a fixed factor. For example, 100 ft over 1000 px at 96 DPI gives 0.1 × 96 ×
        // 0.19685 ≈ 1.89 ft.
        return 0.1968503937007874 * _dpi * widthFeet / widthPixels;
    }

    private uint GetDpi()
    {
        return UltimateTopographyEditTool.Entities.WindowLocationProviderNS.ScreenExtensions.GetEffectiveDpi(_app);
    }
    #endregion


    private void SetPlacingXyz(XYZ svPoint)
    {
        DeleteMarker();
        _element = GetElement(svPoint);
    }

    private Element GetElement(XYZ rightPoint)
    {
        // A point within the short-curve tolerance of the start gives no marker, because a line
        // that short can't be created.
        if (_svPointFrom.DistanceTo(rightPoint) < _svTolerance)
        {
            return null;
        }
        var line = Line.CreateBound(_svPointFrom, rightPoint);
        _interfaceManager.SetLineStyle(line, Common.EnumsNS.InnerLineStyle.Sketch);
        var elementId = _distanceToFigureProvider.ResolveElement(line);
        return _document.GetElement(elementId);
    }

    private void DeleteMarker()
    {
        // Does nothing when there is no marker or the marker is no longer valid; the callers hold
        // the open transaction.
        if (!(_element?.IsValidObject ?? false))
        {
            return;
        }

        _document.Delete(_element.Id);
    }

    public void CommitTransaction()
    {
        // SetValues never ran, so there is nothing to clean up.
        if (_document is null)
        {
            return;
        }

        using (var transaction = new Transaction(_document))
        {
            transaction.Start(Common.LocalizationString.CreateLine);
            DeleteMarker();
            transaction.Commit();
        }
    }

    public ElementId MarkerId => _element?.Id ?? ElementId.InvalidElementId;

    private bool IsActiveView(UIView view)
    {
        return view.ViewId.Equals(_uiDocument.ActiveGraphicalView.Id);
    }
}

/*
 * Draws edit guides for the first ellipse in a curve list inside a HelixToolkit SharpDX viewport.
 * The constructor builds two line models for the full outline and its axis chords, two linear
 * dimension graphics for the radii, and six hover billboards for the start, end and four axis-end
 * points. It registers the dimensions with the controller and the billboards with the tool.
 * Regenerate refreshes all of these from new curves, but returns early without touching them when
 * the list holds no Ellipse. SetEndMarkerVisible and SetMarkerKind change the dimension graphics
 * between calls, and a new marker kind moves its points only at the next Regenerate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
using HelixToolkit.Wpf.SharpDX;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class EllipseGuideView : CurveShape
{
    private readonly CurveDimensionGraphic _movablePointMid;
    private readonly CurveDimensionGraphic _movablePointPerp;
    private readonly LineGeometryModel3D _xDirectionModel;
    private readonly LineGeometryModel3D _yDirectionModel;
    private readonly HoverBillboard _startPointLogic;
    private readonly HoverBillboard _endPointLogic;
    private readonly HoverBillboard _xPosEndPointLogic;
    private readonly HoverBillboard _xNegEndPointLogic;
    private readonly HoverBillboard _yPosEndPointLogic;
    private readonly HoverBillboard _yNegEndPointLogic;

    public EllipseGuideView(UIApplication commandData) : base(commandData)
    {
        CurveModel.DepthBias = 1;
        _xDirectionModel = new LineGeometryModel3D();
        Styler.Draw(_xDirectionModel, LineStyle.AdditionalGeometry);
        ExtraModels.Add(_xDirectionModel);
        // Only the outline model gets an explicit depth bias here; the chord model built next
        // keeps its default.
        _xDirectionModel.DepthBias = 10;
        // Hit testing is off, so these guide lines are not picked when the user clicks in the
        // viewport.
        _xDirectionModel.IsHitTestVisible = false;
        _xDirectionModel.AllowDrop = false;
        _yDirectionModel = new LineGeometryModel3D();
        Styler.Draw(_yDirectionModel, LineStyle.AdditionalGeometry);
        ExtraModels.Add(_yDirectionModel);
        _yDirectionModel.IsHitTestVisible = false;
        _yDirectionModel.AllowDrop = false;
        _movablePointMid =
            Options.Create(
                CurveKind.Linear,
                commandData.MainWindowHandle);
        // The first dimension starts in MajorRadius mode and the second in MinorRadius mode;
        // MakeMidAndPerpModel reads this mode back to choose where each dimension starts.
        _movablePointMid.SetData(CurveModifyOptions.MajorRadius);
        (_movablePointMid as LinearCurveStrategy).DepthOffset = 0;
        (_movablePointMid as LinearCurveStrategy).ColumnOffset = 0;
        Controller.Register(_movablePointMid);
        _movablePointPerp =
            Options.Create(
                CurveKind.Linear,
                commandData.MainWindowHandle);
        _movablePointPerp.SetData(CurveModifyOptions.MinorRadius);
        (_movablePointPerp as LinearCurveStrategy).DepthOffset = 0;
        (_movablePointPerp as LinearCurveStrategy).ColumnOffset = 0;
        Controller.Register(_movablePointPerp);
        // Each billboard is tied to one DrawOptions position; the four axis-end billboards get
        // fresh centres on every Regenerate, while start and end are kept only for open arcs.
        _startPointLogic = new HoverBillboard(DrawOptions.Start);
        _endPointLogic = new HoverBillboard(DrawOptions.End);
        _xPosEndPointLogic = new HoverBillboard(DrawOptions.XPositive);
        _xNegEndPointLogic = new HoverBillboard(DrawOptions.XNegative);
        _yPosEndPointLogic = new HoverBillboard(DrawOptions.YPositive);
        _yNegEndPointLogic = new HoverBillboard(DrawOptions.YNegative);
        GetTool().Add(_startPointLogic);
        GetTool().Add(_endPointLogic);
        GetTool().Add(_xPosEndPointLogic);
        GetTool().Add(_xNegEndPointLogic);
        GetTool().Add(_yPosEndPointLogic);
        GetTool().Add(_yNegEndPointLogic);
        Styler.Draw(HandleModel, LineStyle.Dimension);
    }

    public override void Regenerate(IList<Curve> currentCurves, double? scalingFactor)
    {
        Curves = currentCurves;
        // Only the first Ellipse is used, but every curve in the list still feeds the
        // movable-point sampling below; with no ellipse, Curves is updated while every model keeps
        // its previous geometry.
        Ellipse ellipse = currentCurves.OfType<Ellipse>().FirstOrDefault();
        if (ellipse == null) return;
        // When the scaler returns no value, one model unit per pixel is assumed.
        double effStrokeWidth = Scaler.GetModelUnitsPerPixel().GetValueOrDefault(1.0);
        // The outline is rebuilt as a full ellipse, so even a partial arc gets a complete guide
        // ellipse.
        Curve c0 = CreateSimpleEllipse(ellipse);
        _xDirectionModel.Geometry = Builder
            .BuildGeometry(
                new List<Curve> { c0 },
                GeometryKind.SelectionTValueOnly,
                effStrokeWidth);
        // The billboard centres set here are read back through GetTool().GetItems() during the
        // sampling below, so this call has to come first.
        EnableDisableEllipseArrows(ellipse);
        IList<Curve> zeroSegmentCurves = CreateZeroSegmentEllipseCurves(c0);
        _yDirectionModel.Geometry = Builder
            .BuildGeometry(
                zeroSegmentCurves,
                GeometryKind.AdditionalEnvGeometry,
                effStrokeWidth);
        double effMovPntThickness = Scaler.GetModelUnitsPerPixel().GetValueOrDefault(1.0);
        // Null centres are dropped before sampling, and the spacing is the pixel size times
        // DetailLevel; for example, 0.02 units per pixel with DetailLevel 5 gives 0.1.
        IList<Curve> movablePntsCrossPatterns = 
            offsetter.Sample(
                currentCurves,
                effMovPntThickness * DetailLevel,
                GetTool().GetItems()
                    .Select(p => p.GetCenterPoint())
                    .Where(p => p != null)
                    .ToList());
        CurveModel.Geometry = Builder.
            BuildGeometry(
                movablePntsCrossPatterns,
                GeometryKind.MovablePoints,
                1.0);
        // The major-radius dimension is placed at parameter 0, the XDirection end, and the minor
        // one at -π/2, the point opposite the YDirection end.
        MakeMidAndPerpModel(_movablePointMid, ellipse, 0.0);
        MakeMidAndPerpModel(_movablePointPerp, ellipse, -Math.PI / 2.0);
        CreateXYDirection(ellipse, effStrokeWidth);
    }

    private void CreateXYDirection(Ellipse ellipse, double scalingFactor)
    {
        // The extension is fifty pixels converted to model units, with a fixed fallback when that
        // falls below the threshold; for example, a scalingFactor of 0.02 gives 1.0, which is
        // kept.
        double extensionDistance = 50 * scalingFactor;
        bool tooSmall = extensionDistance < 0.0032808398950131233;
        if (tooSmall)
        {
            extensionDistance = 304.8;
        }
        // Both handles start at the ends of the X axis and point outward along it: xLine extends
        // past the negative end and yLine, despite its name, past the positive end.
        XYZ defStart = ellipse.Center - ellipse.XDirection.Normalize() * ellipse.RadiusX;
        XYZ defEnd = ellipse.Center + ellipse.XDirection.Normalize() * ellipse.RadiusX;
        Line xLine = Line.CreateBound(defStart, defStart - ellipse.XDirection.Normalize() * extensionDistance);
        Line yLine = Line.CreateBound(defEnd, defEnd + ellipse.XDirection.Normalize() * extensionDistance);
        // The list feeds HandleModel, which the constructor styles as dimension lines.
        List<Curve> düz = [xLine, yLine];
        HandleModel.Geometry = Builder
            .BuildGeometry(
                düz,
                GeometryKind.SelectionTValueOnly,
                scalingFactor);
    }

    private void EnableDisableEllipseArrows(Ellipse ellipse)
    {
        _xPosEndPointLogic.SetCenter(VectorExtensions.ToVector3(ellipse.Center + ellipse.XDirection.Normalize() * ellipse.RadiusX));
        _xNegEndPointLogic.SetCenter(VectorExtensions.ToVector3(ellipse.Center - ellipse.XDirection.Normalize() * ellipse.RadiusX));
        _yPosEndPointLogic.SetCenter(VectorExtensions.ToVector3(ellipse.Center + ellipse.YDirection.Normalize() * ellipse.RadiusY));
        _yNegEndPointLogic.SetCenter(VectorExtensions.ToVector3(ellipse.Center - ellipse.YDirection.Normalize() * ellipse.RadiusY));
        // Start and end markers apply only to a bound, open arc, because an unbound or closed
        // ellipse has no distinct endpoints; in that case both are deactivated and collapsed.
        bool guard = !ellipse.IsBound || CurveExtensions.IsClosedCurve(ellipse);
        if (guard)
        {
            _startPointLogic.IsActive = false;
            _endPointLogic.IsActive = false;
            _startPointLogic.SetVisibility(Visibility.Collapsed);
            _endPointLogic.SetVisibility(Visibility.Collapsed);
        }
        else
        {
            // The centres are updated and the markers switched back on, in case a closed ellipse
            // hid them earlier; they show only while the axis markers do, so a hidden tool stays
            // hidden.
            _startPointLogic.SetCenter(VectorExtensions.ToVector3(ellipse.GetEndPoint(0)));
            _endPointLogic.SetCenter(VectorExtensions.ToVector3(ellipse.GetEndPoint(1)));
            _startPointLogic.IsActive = true;
            _endPointLogic.IsActive = true;
            Visibility shown = _xPosEndPointLogic.IsVisible() ? Visibility.Visible : Visibility.Hidden;
            _startPointLogic.SetVisibility(shown);
            _endPointLogic.SetVisibility(shown);
        }
    }

    private IList<Curve> CreateZeroSegmentEllipseCurves(Curve c0)
    {
        List<Curve> list = [];
        XYZ p0 = c0.Evaluate(0.0, normalized: false);
        XYZ p1 = c0.Evaluate(Math.PI, normalized: false);
        // A chord is added only when its ends lie farther apart than the threshold, so an ellipse
        // with RadiusX of zero gives no horizontal chord.
        bool hsLine = p0.DistanceTo(p1) > 0.0032808398950131233;
        if (hsLine)
        {
            list.Add(Line.CreateBound(p0, p1));
        }
        XYZ p2 = c0.Evaluate(Math.PI / 2.0, normalized: false);
        // The second chord joins the point at π/2 to the point at this parameter; with RadiusY of
        // zero, both points fall on the centre and the chord is skipped.
        XYZ p3 = c0.Evaluate(4.71238898038469, normalized: false);
        bool vsLine = p2.DistanceTo(p3) > 0.0032808398950131233;
        if (vsLine)
        {
            list.Add(Line.CreateBound(p2, p3));
        }
        return list;
    }

    private Curve CreateSimpleEllipse(Ellipse ellipse)
    {
        // Copies the centre, radii and axes but not the original parameter bounds, so the result
        // always spans the whole ellipse.
        Curve editedCrvs = Ellipse.CreateCurve(
            ellipse.Center,
            ellipse.RadiusX,
            ellipse.RadiusY,
            ellipse.XDirection,
            ellipse.YDirection,
            0.0,
            Math.PI * 2.0);
        return editedCrvs;
    }

    private void MakeMidAndPerpModel(CurveDimensionGraphic movablePointVec, Ellipse ellipse, double angle)
    {
        // In Diameter mode the dimension runs from the opposite point at angle + π to the point at
        // angle; in any other mode it starts at the centre, so at angle 0 with RadiusX 2 it
        // measures 4 or 2.
        XYZ pnt1 = (movablePointVec.GetData().Equals(CurveModifyOptions.Diameter)
            ? ellipse.Evaluate(angle + Math.PI, false)
            : ellipse.Center);
        XYZ pnt2 = ellipse.Evaluate(angle, false);
        movablePointVec.SetPoints(pnt1, pnt2);
    }

    public void SetEndMarkerVisible(
        EndSide movablePointCase, 
        bool apply)
    {
        // False collapses rather than hides the graphic.
        Visibility visibilityType = (apply ? Visibility.Visible : Visibility.Collapsed);
        // Start selects the major-radius dimension, and every other EndSide value selects the
        // minor-radius one.
        CurveDimensionGraphic targetMidMovablePnts = movablePointCase.Equals(EndSide.Start) 
            ? _movablePointMid 
            : _movablePointPerp;
        targetMidMovablePnts.SetVisibility(visibilityType);
    }

    public void SetMarkerKind(CurveModifyOptions selectMovablePointType)
    {
        // Only the major-radius dimension changes mode, and its points move to match at the next
        // Regenerate.
        _movablePointMid.SetData(selectMovablePointType);
    }
}

using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The preview of a rotation: a handle at the centre, the line from the centre to the start point
/// and the one to the end point, and the angle between them, whose typed value gives the rotation.
/// The end point follows the start point turned about the view's normal by the rotation.
/// </summary>
internal sealed class PreviewOverlay : CurveShape
{
    private readonly CurveDimensionGraphic _angle;
    private readonly HoverBillboard _centerHandle;
    private readonly LineGeometryModel3D _startLine;
    private readonly LineGeometryModel3D _endLine;
    private readonly XYZ _normal;
    private XYZ _origin;
    private XYZ _startPoint;
    private XYZ _endPoint;
    private bool _endLineVisible = true;
    private bool _endDimensionVisible = true;

    public PreviewOverlay(UIApplication uiApplication, XYZ lineStart, XYZ lineEnd, XYZ originPoint)
        : base(uiApplication)
    {
        _origin = originPoint;
        _normal = uiApplication.ActiveUIDocument?.ActiveGraphicalView?.ViewDirection ?? XYZ.BasisZ;
        _angle = new ArcDrawer(originPoint, uiApplication.MainWindowHandle);
        Controller.SetDefaultCamera(_angle);
        _centerHandle = new HoverBillboard(DrawOptions.ControlPoint);
        _centerHandle.SetCenter(originPoint.ToVector3());
        _centerHandle.SetVisibility(System.Windows.Visibility.Visible);
        GetTool().Add(_centerHandle);
        _startLine = new LineGeometryModel3D();
        Styler.Draw(_startLine, CurveDrawerNS.Misc.LineStyle.Preview);
        ExtraModels.Add(_startLine);
        _endLine = new LineGeometryModel3D();
        Styler.Draw(_endLine, CurveDrawerNS.Misc.LineStyle.Dimension);
        ExtraModels.Add(_endLine);
        _startPoint = lineEnd;
        _endPoint = lineEnd;
    }

    public XYZ GetOrigin() => _origin;

    public XYZ GetStartPoint() => _startPoint;

    public XYZ GetEndPoint() => _endPoint;

    public void SetOrigin(XYZ origin)
    {
        _origin = origin;
        _centerHandle.SetCenter(origin.ToVector3());
        Redraw();
    }

    public void SetStartPoint(XYZ point)
    {
        _startPoint = point;
        Redraw();
    }

    public void SetEndPoint(XYZ point)
    {
        _endPoint = point;
        Redraw();
    }

    /// <summary>
    /// Turns the start point about the centre by the angle (radians) to give the end point.
    /// </summary>
    public void SetRotation(double angle)
    {
        if (_origin is null || _startPoint is null) return;
        _endPoint = Transform.CreateRotationAtPoint(_normal, angle, _origin).OfPoint(_startPoint);
        Redraw();
    }

    public void SetEndLineVisible(bool isVisible)
    {
        _endLineVisible = isVisible;
        _endLine.Visibility = isVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
    }

    public void SetEndDimensionVisible(bool isVisible)
    {
        _endDimensionVisible = isVisible;
        _angle.SetVisibility(isVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
    }

    public override void ViewportCameraChanged(object sender, System.Windows.RoutedEventArgs e)
    {
        Redraw();
    }

    private void Redraw()
    {
        double scale = Scaler.GetModelUnitsPerPixel() ?? 1;
        _startLine.Geometry = BuildLine(_origin, _startPoint, scale);
        _endLine.Geometry = _endLineVisible ? BuildLine(_origin, _endPoint, scale) : null;
        if (_endDimensionVisible && _startPoint != null && _endPoint != null) _angle.SetPoints(_startPoint, _endPoint);
    }

    private Geometry3D BuildLine(XYZ from, XYZ to, double scale)
    {
        if (from is null || to is null || from.DistanceTo(to) < Tolerance) return null;
        return Builder.BuildGeometry(new List<Curve> { Line.CreateBound(from, to) }, GeometryKind.Line, scale);
    }
}

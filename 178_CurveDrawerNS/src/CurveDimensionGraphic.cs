/*
 * Draws one dimension label in a HelixToolkit scene: a text billboard, a rectangular outline and a
 * filled quad around it, all held in one group model. SetPoints stores two model points and
 * flattens them onto the view plane, using the view transform and model units per pixel from the
 * point mapper. UpdateTextInfo then places and rotates the text along the segment, and CreateQuad
 * sizes a box around the measured text. Subclasses supply extra geometry and the text through the
 * virtual BuildDimensionGeometry and GetAngleText. Hover and state calls toggle the outline and
 * the mesh, and four delegate lists report the label position, the text value, commits and
 * showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
using HelixToolkit.Wpf.SharpDX;
using GeometryModel3D = HelixToolkit.Wpf.SharpDX.GeometryModel3D;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;
using Element3D = HelixToolkit.Wpf.SharpDX.Element3D;
using Transform = Autodesk.Revit.DB.Transform;
using Line = Autodesk.Revit.DB.Line;
using Point3D = Autodesk.Revit.DB.XYZ;
using Media3D = System.Windows.Media.Media3D;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal class CurveDimensionGraphic
{
    /// <summary>
    /// A dimension of one unit type (a length or an angle) drawn in the window whose handle it is
    /// given: its line, outline, text and mesh models in one group, and its typed value; the
    /// services come from the drawer's container.
    /// </summary>
    public CurveDimensionGraphic(nint windowHandle, InternalUnitType unitType)
    {
        // Services are resolved once here and kept for the object's whole life.
        GeometryBuilder = ServiceLocator.Get<IGeometryBuilder>();
        pointMapper = ServiceLocator.Get<IPointMapper>();
        UnitFormatter = ServiceLocator.Get<IUnitFormatter>();
        CurveModel = new LineGeometryModel3D();
        OutlineModel = new LineGeometryModel3D();
        MeshModel = new MeshGeometryModel3D();
        TextLabel = new BillboardSingleText3D();
        TextModel = new BillboardTextModel3D { Geometry = TextLabel };
        // The group is the single element handed to the scene by ToElement3D, so SetVisibility on
        // it shows or hides all four models together.
        group = new GroupModel3D();
        group.Children.Add(CurveModel);
        group.Children.Add(OutlineModel);
        group.Children.Add(MeshModel);
        group.Children.Add(TextModel);
        AnchorController = new AnchorController(windowHandle, unitType);
        DimensionVisibility = new CurveMarkerFactory();
    }

    protected readonly LineGeometryModel3D CurveModel;
    protected readonly LineGeometryModel3D OutlineModel;
    protected readonly IGeometryBuilder GeometryBuilder;
    private readonly IPointMapper pointMapper;
    protected readonly BillboardTextModel3D TextModel;
    private readonly GroupModel3D group;
    protected readonly BillboardSingleText3D TextLabel;
    protected readonly IUnitFormatter UnitFormatter;

    /// <summary>
    /// Last start and end points given to SetPoints, kept so RepaintWholeText3D can rebuild the
    /// label with a fresh view transform.
    /// </summary>
    private Point3D point;
    private Point3D offsetPoint;
    protected readonly MeshGeometryModel3D MeshModel;
    /// <summary>
    /// Receives the label's model-space position through Invoke each time UpdateTextInfo runs.
    /// </summary>
    private Action<Point3D> pointChanged;
    /// <summary>
    /// Receives the current label text from ToNotVisible.
    /// </summary>
    private Action<string> ValueChanged;

    private bool isTransforming;
    protected readonly AnchorController AnchorController;
    protected readonly CurveMarkerFactory DimensionVisibility;

    /// <summary>
    /// The three offsets are only used as a sum: UpdateTextInfo lifts the label that many pixels,
    /// times model units per pixel, along the segment's normal. Example: offsets 2, 3 and 5 at 0.01
    /// units per pixel move it 0.1 units.
    /// </summary>
    public int RowOffset;
    public int ColumnOffset;
    public int DepthOffset;

    /// <summary>
    /// Each Add/Remove pair updates its delegate with a compare-and-swap loop. It combines or
    /// removes against the value it read and retries if another thread replaced the field in
    /// between, so no concurrent change is lost. The overloads pick the list by delegate type;
    /// Action&lt;Point3D&gt; handlers go to pointChanged.
    /// </summary>
    public void AddValueChanged(Action<Point3D> pointChanged)
    {
        Action<Point3D> pointChanged1 = this.pointChanged;
        Action<Point3D> action;
        do
        {
            action = pointChanged1;
            Action<Point3D> value = (Action<Point3D>)Delegate.Combine(action, pointChanged);
            pointChanged1 = System.Threading.Interlocked.CompareExchange(ref this.pointChanged, value, action);
        } while (pointChanged1 != action);
    }

    /// <summary>
    /// Removing a handler that is not in the list leaves the field as it was, because
    /// Delegate.Remove then returns the same list.
    /// </summary>
    public void RemoveValueChanged(Action<Point3D> pointChanged)
    {
        Action<Point3D> pointChanged1 = this.pointChanged;
        Action<Point3D> action;
        do
        {
            action = pointChanged1;
            Action<Point3D> value = (Action<Point3D>)Delegate.Remove(action, pointChanged);
            pointChanged1 = System.Threading.Interlocked.CompareExchange(ref this.pointChanged, value, action);
        } while (pointChanged1 != action);
    }

    /// <summary>
    /// Action&lt;string&gt; handlers go to ValueChanged, which ToNotVisible raises with the label
    /// text.
    /// </summary>
    public void AddValueChanged(Action<string> pointChanged)
    {
        Action<string> pointChanged1 = ValueChanged;
        Action<string> action;
        do
        {
            action = pointChanged1;
            Action<string> value = (Action<string>)Delegate.Combine(action, pointChanged);
            pointChanged1 = System.Threading.Interlocked.CompareExchange(ref ValueChanged, value, action);
        } while (pointChanged1 != action);
    }

    public void RemoveValueChanged(Action<string> pointChanged)
    {
        Action<string> pointChanged1 = this.ValueChanged;
        Action<string> action;
        do
        {
            action = pointChanged1;
            Action<string> value = (Action<string>)Delegate.Remove(action, pointChanged);
            pointChanged1 = System.Threading.Interlocked.CompareExchange(ref this.ValueChanged, value, action);
        } while (pointChanged1 != action);
    }

    /// <summary>
    /// Raised by commit with no arguments.
    /// </summary>
    private Action committed;

    public void AddValueChanged(Action action)
    {
        Action action1 = this.committed;
        Action action2;
        do
        {
            action2 = action1;
            Action value = (Action)Delegate.Combine(action2, action);
            action1 = System.Threading.Interlocked.CompareExchange(ref this.committed, value, action2);
        } while (action1 != action2);
    }

    public void RemoveValueChanged(Action action)
    {
        Action action1 = this.committed;
        Action action2;
        do
        {
            action2 = action1;
            Action value = (Action)Delegate.Remove(action2, action);
            action1 = System.Threading.Interlocked.CompareExchange(ref this.committed, value, action2);
        } while (action1 != action2);
    }

    /// <summary>
    /// Raised by ShowTextModel with this graphic as the argument.
    /// </summary>
    private Action<CurveDimensionGraphic> shown;

    public void AddValueChanged(Action<CurveDimensionGraphic> handler)
    {
        Action<CurveDimensionGraphic> current = this.shown;
        Action<CurveDimensionGraphic> action2;
        do
        {
            action2 = current;
            Action<CurveDimensionGraphic> value = (Action<CurveDimensionGraphic>)Delegate.Combine(action2, handler);
            current = System.Threading.Interlocked.CompareExchange(ref this.shown, value, action2);
        } while (current != action2);
    }

    public void RemoveValueChanged(Action<CurveDimensionGraphic> handler)
    {
        Action<CurveDimensionGraphic> current = this.shown;
        Action<CurveDimensionGraphic> action2;
        do
        {
            action2 = current;
            Action<CurveDimensionGraphic> value = (Action<CurveDimensionGraphic>)Delegate.Remove(action2, handler);
            current = System.Threading.Interlocked.CompareExchange(ref this.shown, value, action2);
        } while (current != action2);
    }

    /// <summary>
    /// Options object stored and returned as is; nothing in this class reads it.
    /// </summary>
    private CurveModifyOptions _data;

    public CurveModifyOptions GetData()
    {
        return _data;
    }

    public void SetData(CurveModifyOptions value)
    {
        _data = value;
    }

    public bool IsTransforming()
    {
        return isTransforming;
    }

    /// <summary>
    /// The mesh quad behind the text is visible only while transforming. Hidden keeps it in layout,
    /// unlike the Collapsed used by HideTextModel.
    /// </summary>
    public void SetTransforming(bool value)
    {
        isTransforming = value;
        MeshModel.Visibility = isTransforming ? Visibility.Visible : Visibility.Hidden;
    }

    private void ShowTextModel()
    {
        TextModel.Visibility = Visibility.Visible;
        shown?.Invoke(this);
    }

    private void HideTextModel()
    {
        TextModel.Visibility = Visibility.Collapsed;
    }

    private void commit()
    {
        committed?.Invoke();
    }

    /// <summary>
    /// The points are stored before the scale check. When the mapper has no scale yet, nothing is
    /// drawn, but a later RepaintWholeText3D can still use the points.
    /// </summary>
    public void SetPoints(Point3D start, Point3D end)
    {
        point = start;
        offsetPoint = end;
        var t = pointMapper.GetViewTransform();
        var mm = pointMapper.GetModelUnitsPerPixel();
        if (mm == null) return;
        this.SetPoints(point, offsetPoint, t, mm.Value);
    }

    /// <summary>
    /// Receives the start point first. Both points are flattened onto the view plane before the
    /// geometry and text are built, while the text value comes from the unflattened points.
    /// </summary>
    private void SetPoints(Point3D offsetPoint, Point3D point, Transform transform, double length)
    {
        if (offsetPoint == null || point == null) return;
        var f = GetPoints(transform, offsetPoint);
        var k = GetPoints(transform, point);
        BuildDimensionGeometry(f, k, length, transform);
        var d = this.GetAngleText(offsetPoint, point);
        UpdateTextInfo(f, k, length, transform, d);
    }

    /// <summary>
    /// By default the text is the 3D distance between the two points, formatted as a length
    /// whatever unit type the graphic was built for; subclasses can override this.
    /// </summary>
    protected virtual string GetAngleText(Point3D arg1, Point3D arg2)
    {
        var distance = arg1.DistanceTo(arg2);
        var currentValue = UnitFormatter.Convert(distance, InternalUnitType.Length);
        return currentValue;
    }

    /// <summary>
    /// Empty here, so only the text, outline and quad are drawn unless a subclass overrides it.
    /// </summary>
    protected virtual void BuildDimensionGeometry(Point3D arg1, Point3D arg2, double arg3, Transform by)
    {
    }

    protected void Invoke(Point3D point)
    {
        pointChanged?.Invoke(point);
    }

    private Media3D.Transform3D GetMedia3DTransform(Transform x)
    {
        var m = new Media3D.Matrix3D
        (
            x.BasisY.Y, x.BasisY.X, x.BasisY.Z, 0,
            x.BasisX.Y, x.BasisX.X, x.BasisX.Z, 0,
            x.BasisZ.Y, x.BasisZ.X, x.BasisZ.Z, 0,
            x.Origin.Y, x.Origin.X, x.Origin.Z, 1
        );

        Media3D.Transform3D z = new Media3D.MatrixTransform3D(m);
        return z;
    }

    /// <summary>
    /// Returns null instead of a line when the points are closer than the threshold, so callers
    /// must filter out nulls, as CreateQuad does.
    /// </summary>
    protected Line CreateLine(Point3D p1, Point3D p2)
    {
        var k = p1.DistanceTo(p2) < 0.0032808398950131233;
        Line ss;
        if (k)
        {
            ss = null;
        }
        else
        {
            ss = Line.CreateBound(p1, p2);
        }

        return ss;
    }

    /// <summary>
    /// Builds a frame whose X runs from start to end and whose Z is the view's Z. Its Y is Z cross
    /// X, so Y lies in the view plane, perpendicular to the segment.
    /// </summary>
    protected Transform Create(Point3D start, Point3D end, Transform by)
    {
        var basisX = (end - start).Normalize();
        var basisY = by.BasisZ.CrossProduct(basisX).Normalize();
        var a = Transform.Identity;
        a.Origin = start;
        a.BasisX = basisX;
        a.BasisY = basisY;
        a.BasisZ = by.BasisZ;
        return a;
    }

    /// <summary>
    /// Projects a point onto the view plane: it maps the point into view coordinates, drops the
    /// depth and maps it back. Example: view coordinates (3, 4, 7) return the model point for (3,
    /// 4, 0).
    /// </summary>
    protected Point3D GetPoints(Transform transform, Point3D x)
    {
        var i1 = transform.Inverse.OfPoint(x);
        var i2 = new Point3D(i1.X, i1.Y, 0);
        var i3 = transform.OfPoint(i2);
        return i3;
    }

    public Element3D ToElement3D()
    {
        Element3D e3d = this.group;
        return e3d;
    }

    /// <summary>
    /// Returns a new empty list on each call; this graphic adds no WPF overlay elements.
    /// </summary>
    public System.Collections.Generic.IList<UIElement> ToUIElement()
    {
        return new List<UIElement>();
    }

    /// <summary>
    /// Hides the outline together with the text, while ShowTextModel3D restores only the text; the
    /// outline comes back through ToVisible.
    /// </summary>
    public void HideTextModel3D()
    {
        TextModel.Visibility = Visibility.Hidden;
        OutlineModel.Visibility = Visibility.Hidden;
    }

    public void ShowTextModel3D()
    {
        TextModel.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Rebuilds the label from the stored points and the current view scale, and returns without
    /// change while the mapper has no scale.
    /// </summary>
    public void RepaintWholeText3D()
    {
            var transform = pointMapper.GetViewTransform();
            var length = pointMapper.GetModelUnitsPerPixel();
            if (length == null) return;
            this.SetPoints(point, offsetPoint, transform, length.Value);
    }

    public void SetVisibility(Visibility visibility)
    {
        group.Visibility = visibility;
    }

    /// <summary>
    /// Always formats the value as a length, regardless of the unit type passed to the constructor.
    /// </summary>
    public void ChangeText3DValue(double value)
    {
        TextLabel.TextInfo.Text =
            UnitFormatter.Convert(value, InternalUnitType.Length);
    }

    /// <summary>
    /// The outline is shown only when the given model is the quad mesh or the text and the text is
    /// currently visible; any other model hides it.
    /// </summary>
    public void ToVisible(GeometryModel3D model3D)
    {
        var visibility =
            !model3D.Equals(MeshModel) && !model3D.Equals(this.TextModel) ||
            !TextModel.Visibility.Equals(Visibility.Visible)
                ? Visibility.Hidden
                : Visibility.Visible;
        OutlineModel.Visibility = visibility;
    }

    public void ToHidden()
    {
        OutlineModel.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Only the quad mesh or the text trigger ValueChanged, which receives the text as currently
    /// shown.
    /// </summary>
    public void ToNotVisible(GeometryModel3D model3D)
    {
        var t = model3D.Equals(MeshModel) || model3D.Equals(this.TextModel);
        if (!t) return;
        ValueChanged?.Invoke(TextLabel.TextInfo.Text);
    }

    /// <summary>
    /// Sizes the box by measuring the text with a WPF TextBlock in pixels, padding it by 20
    /// horizontally and 2 vertically, then scaling by model units per pixel. Example: a 60 by 14
    /// pixel text at 0.01 units per pixel gives a 0.8 by 0.16 box centred on the label point in the
    /// local frame.
    /// </summary>
    private void CreateQuad(Point3D center, string text, double scale, Transform frame)
    {
        var font = new System.Drawing.Font(new System.Drawing.FontFamily(TextLabel.FontFamily), (float)TextLabel.FontSize);
        var fontFamily = new System.Windows.Media.FontFamily(font.Name);
        var textBlock = new TextBlock { FontFamily = fontFamily, FontSize = TextLabel.FontSize, Text = text };
        textBlock.Measure(new Size(100, 100));
        var height = textBlock.DesiredSize.Height + 2;
        var width = textBlock.DesiredSize.Width + 20;

        var bottomLeft = center - Point3D.BasisX * width * scale * 0.5 - Point3D.BasisY * 0.5 * scale * height;
        var bottomRight = center + Point3D.BasisX * width * scale * 0.5 - Point3D.BasisY * 0.5 * scale * height;
        var topLeft = center - Point3D.BasisX * width * scale * 0.5 + Point3D.BasisY * 0.5 * scale * height;
        var topRight = center + Point3D.BasisX * width * scale * 0.5 + Point3D.BasisY * 0.5 * scale * height;

        var bottom = CreateLine(bottomLeft, bottomRight);
        var right = CreateLine(bottomRight, topRight);
        var top = CreateLine(topRight, topLeft);
        var left = CreateLine(topLeft, bottomLeft);
        // Degenerate sides are dropped. If none remain, or the frame is not conformal, the method
        // returns and the previous outline and mesh stay in place.
        var lines = new List<Line> { bottom, right, top, left }.Where(l => l != null).ToList();

        if (!ListHelper.HasItems(lines)) return;
        if (!frame.IsConformal) return;

        var curves = lines.Select(l => l.CreateTransformed(frame)).ToList();
        OutlineModel.Geometry = GeometryBuilder.BuildGeometry(curves, GeometryKind.Line, 1);

        var mesh = new MeshGeometry3D();
        // The same four corners, taken counterclockwise in the local frame, become the mesh
        // positions; indices 0,1,2 and 0,2,3 split the rectangle into two triangles.
        var corners = new List<Point3D> { bottomLeft, bottomRight, topRight, topLeft }.Select(frame.OfPoint);
        var positions = corners.Select(p => VectorExtensions.ToVector3(p)).ToList();
        mesh.Positions = new Vector3Collection(positions);
        var indices = new List<int> { 0, 1, 2, 0, 2, 3 };
        mesh.Indices = new IntCollection(indices);
        MeshModel.Geometry = mesh;
    }

    protected virtual void UpdateTextInfo(Point3D arg1, Point3D arg2, double arg3, Transform by, string arg5)
    {
        // The label point is the segment's midpoint in the local frame built by Create, raised by
        // the summed offsets.
        var length = arg1.DistanceTo(arg2);
        var c = Point3D.BasisX * 0.5 * length + Point3D.BasisY * arg3 *
            (ColumnOffset + DepthOffset + RowOffset);
        var b = Create(arg1, arg2, by);
        // symbol is the sign of the turn from the view X axis to the segment, so d is the
        // segment's signed angle in the view, within [-π, π]. A segment exactly along minus X has
        // a zero cross product, so d is 0.
        var symbol = Math.Sign(by.BasisX.CrossProduct(arg2 - arg1).DotProduct(by.BasisZ));
        var d = symbol * (arg2 - arg1).AngleTo(by.BasisX);
        // Segments whose angle lies strictly between π/2 and π in size get the text turned by π
        // and moved 20 pixels along minus local Y. Example: d = 3π/4 becomes -π/4.
        var angleMoreThanHalfPi = Math.Abs(d) > Math.PI * 0.5 && Math.Abs(d) < Math.PI;
        if (angleMoreThanHalfPi)
        {
            d -= Math.PI;
            c -= 20 * Point3D.BasisY * arg3;
        }

        // Listeners get the label point in model coordinates, while TextInfo keeps it in the local
        // frame that TextModel.Transform maps into the scene.
        Invoke(b.OfPoint(c));
        TextLabel.TextInfo = new TextInfo(arg5, VectorExtensions.ToVector3(c))
        {
            Angle = (float)d
        };

        TextModel.Transform = GetMedia3DTransform(b);
        CreateQuad(c, arg5, arg3, b);
    }

    /// <summary>
    /// This method and the ones below it forward to the AnchorController built in the constructor
    /// for the window and unit type.
    /// </summary>
    public void SetDataItems(UIApplication uiApp)
    {
        AnchorController.SetDataItems(uiApp);
    }

    public void SetTextDimAngle()
    {
       AnchorController.SetTextDimAngle();
    }

    public double? GetTextDimAngle()
    {
        var y = AnchorController.GetTextDimAngle();
        return y;
    }

    public void CachePreferences()
    {
        AnchorController.CachePreferences();
    }

    public void RestoreTextDimAngle()
    {
        AnchorController.RestoreTextDimAngle();
    }

    /// <summary>
    /// Reports the group's visibility, not the text model's own, so a hidden text inside a visible
    /// group still counts as visible.
    /// </summary>
    public bool HasTextModelsVisible()
    {
        var z = group.Visibility;
        var yy = z.Equals(Visibility.Visible);
        return yy;
    }

    public bool IsFeetAndFractionLengthUnitTypeSelected()
    {
        var y = AnchorController.IsFeetAndFractionLengthUnitTypeSelected();
        return y;
    }

    /// <summary>
    /// Makes a diagonal segment through a along (1,1,0), reaching shift on each side, so its length
    /// is 2·shift. Returns null when that length is below the CreateLine threshold.
    /// </summary>
    protected Line CreateLine(Point3D a, double shift)
    {
        var a1 = new Point3D(1, 1, 0).Normalize() * shift;
        var a2 = a - a1;
        var a3 = a + a1;
        var a4 = CreateLine(a2, a3);
        return a4;
    }
}

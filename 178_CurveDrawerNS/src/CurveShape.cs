/*
 * Shows a curve preview in a HelixToolkit SharpDX viewport and connects it to the host through the
 * connector base class. The constructor gets its services from ServiceLocator and builds one group
 * that holds the curve line and the handle line. Regenerate turns the stored Revit curves into
 * line geometry. GetShapeElements refills the group with the curve, the controller's elements, the
 * extra models, the tool models and the handle. Handlers are kept in private delegate fields and
 * are added or removed with CompareExchange retry loops. Activate and Deactivate attach the shape
 * to the host and the controller, and detach it, together.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
using HelixToolkit.Wpf.SharpDX;
using Microsoft.Practices.Unity;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.Model.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Viewport3DX = HelixToolkit.Wpf.SharpDX.Viewport3DX;
using GeometryModel3D = HelixToolkit.Wpf.SharpDX.GeometryModel3D;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

class CurveShape : RevitWPFConnectorShape
{
    /// <summary>
    /// A preview shape in the host's window: its curve line, handle line and extra models gathered
    /// in one group with its handles, and the services it draws with, from the drawer's container;
    /// the short-curve tolerance comes from the application.
    /// </summary>
    public CurveShape(UIApplication uiApp)
    {
        UiApp = uiApp;
        Builder = ServiceLocator.Get<IGeometryBuilder>();
        connectorHost = ServiceLocator.Get<IConnectorHost>();
        Options = ServiceLocator.Get<ICurveFactory>();
        Context = ServiceLocator.Get<IPointConverter>();
        Scaler = ServiceLocator.Get<IPointMapper>();
        Styler = ServiceLocator.Get<ILineDrawer>();
        offsetter = ServiceLocator.Get<ICurveSampler>();
        cursorProvider = ServiceLocator.Get<ICursorProvider>();
        // When uiApp is null, the ?. chain gives null and the fixed fallback is used.
        Tolerance = uiApp?.Application.ShortCurveTolerance ?? 0.00256;
        shapeId = Guid.NewGuid();
        Curves = new List<Curve>();
        ExtraModels = new List<GeometryModel3D>();
        CurveModel = new LineGeometryModel3D();
        HandleModel = new LineGeometryModel3D();
        ShapeGroup = new GroupModel3D();
        ShapeGroup.Children.Add(CurveModel);
        ShapeGroup.Children.Add(HandleModel);
        // The base member gets the same group instance, so later changes to ShapeGroup's children
        // and transform show up through it.
        GroupModel = ShapeGroup;
        Controller = new ShapeController();
        tool = new OverlayCollection();
        // The curve starts in the preview style and keeps it until ApplyLineStyle restyles it.
        Styler.Draw(CurveModel, CurveDrawerNS.Misc.LineStyle.Preview);
    }

    protected readonly LineGeometryModel3D CurveModel;

    /// <summary>
    /// 꼭짓점에서 실제 표시용 데이터로 변경.
    /// </summary>
    protected readonly IGeometryBuilder Builder;

    private readonly IConnectorHost connectorHost;

    /// <summary>
    /// 해당 도형에 대한 3차원 객체 뭉치.
    /// </summary>
    protected readonly GroupModel3D ShapeGroup;

    /// <summary>
    /// 해당 도형에 대한 Revit api 커브
    /// </summary>
    protected IList<Curve> Curves;

    protected readonly ICurveFactory Options;

    /// <summary>
    /// Read from the application in the constructor, or the fixed fallback when there is no
    /// application.
    /// </summary>
    protected readonly double Tolerance;

    /// <summary>
    /// 해당 도형의 서브 하위 하위 객체들.
    /// </summary>
    protected IList<GeometryModel3D> ExtraModels;

    protected readonly UIApplication UiApp;

    protected readonly IPointConverter Context;

    protected readonly IPointMapper Scaler;

    /// <summary>
    /// 라인 생성용 유틸리티.
    /// </summary>
    protected readonly ILineDrawer Styler;

    /// <summary>
    /// Chooses the geometry kind and scale in Regenerate; ApplyLineStyle sets it.
    /// </summary>
    protected bool UseScaledGeometry;

    private readonly Guid shapeId;

    /// <summary>
    /// 해당 도형에 대한 꼭지점 정보 모델.
    /// </summary>
    public ShapeController Controller;

    private Action modelAdded;

    private Action modelRemoved;

    private Action<GeometryModel3D> geometryAdded;

    private Action<GeometryModel3D> geometryRemoved;

    private Action<GeometryModel3D> geometryChanged;

    /// <summary>
    /// Delegates are immutable, so original + x builds a new delegate. CompareExchange stores it
    /// only if the field still holds original. If another thread changed the field in the meantime,
    /// the returned value differs and the loop retries with that value, so no handler is lost.
    /// </summary>
    public void AddModelAdded(Action x)
    {
        var current = modelAdded;
        Action original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref modelAdded, original + x, original);
        } while (current != original);
    }
    /// <summary>
    /// Same retry loop as adding. Removing a handler that is not present leaves the field
    /// unchanged, and removing the last one sets it to null.
    /// </summary>
    public void RemoveModelAdded(Action x)
    {
        var current = modelAdded;
        Action original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref modelAdded, original - x, original);
        } while (current != original);
    }


    protected void AddModelRemoved(Action x)
    {
        var current = modelRemoved;
        Action original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref modelRemoved, original + x, original);
        } while (current != original);
    }
    protected void RemoveModelRemoved(Action x)
    {
        var current = modelRemoved;
        Action original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref modelRemoved, original - x, original);
        } while (current != original);
    }

    /// <summary>
    /// This overload stores into geometryAdded, not modelAdded. The delegate type of the argument
    /// decides which field is changed.
    /// </summary>
    protected void AddModelAdded(Action<GeometryModel3D> x)
    {
        var current = geometryAdded;
        Action<GeometryModel3D> original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref geometryAdded, original + x, original);
        } while (current != original);
    }
    protected void RemoveModelAdded(Action<GeometryModel3D> x)
    {
        var current = geometryAdded;
        Action<GeometryModel3D> original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref geometryAdded, original - x, original);
        } while (current != original);
    }

    protected void AddModelRemoved(Action<GeometryModel3D> x)
    {
        var current = geometryRemoved;
        Action<GeometryModel3D> original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref geometryRemoved, original + x, original);
        } while (current != original);
    }
    protected void RemoveModelRemoved(Action<GeometryModel3D> x)
    {
        var current = geometryRemoved;
        Action<GeometryModel3D> original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref geometryRemoved, original - x, original);
        } while (current != original);
    }

    protected void AddModelChanged(Action<GeometryModel3D> x)
    {
        var current = geometryChanged;
        Action<GeometryModel3D> original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref geometryChanged, original + x, original);
        } while (current != original);
    }
    protected void RemoveModelChanged(Action<GeometryModel3D> x)
    {
        var current = geometryChanged;
        Action<GeometryModel3D> original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref geometryChanged, original - x, original);
        } while (current != original);
    }

    private bool isVisible;

    private Action modelChanged;

    public void AddModelChanged(Action x)
    {
        var current = modelChanged;
        Action original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref modelChanged, original + x, original);
        } while (current != original);
    }
    public void RemoveModelChanged(Action x)
    {
        var current = modelChanged;
        Action original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref modelChanged, original - x, original);
        } while (current != original);
    }

    private Action<bool> controlAvailabilityChanged;

    /// <summary>
    /// Despite the name, an Action&lt;bool&gt; argument goes to controlAvailabilityChanged, which
    /// RaiseControlAvailability invokes.
    /// </summary>
    public void AddModelAdded(Action<bool> x)
    {
        var current = controlAvailabilityChanged;
        Action<bool> original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref controlAvailabilityChanged, original + x, original);
        } while (current != original);
    }
    public void RemoveModelAdded(Action<bool> x)
    {
        var current = controlAvailabilityChanged;
        Action<bool> original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref controlAvailabilityChanged, original - x, original);
        } while (current != original);
    }

    private Action<DrawOptions, XYZ> pointPicked;

    /// <summary>
    /// An Action&lt;DrawOptions, XYZ&gt; argument goes to pointPicked, which RaisePointPicked
    /// invokes.
    /// </summary>
    public void AddModelAdded(Action<DrawOptions, XYZ> x)
    {
        var current = pointPicked;
        Action<DrawOptions, XYZ> original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref pointPicked, original + x, original);
        } while (current != original);
    }
    public void RemoveModelAdded(Action<DrawOptions, XYZ> x)
    {
        var current = pointPicked;
        Action<DrawOptions, XYZ> original;
        do
        {
            original = current;
            
            current = System.Threading.Interlocked.CompareExchange(ref pointPicked, original - x, original);
        } while (current != original);
    }

    private OverlayCollection tool;
    public OverlayCollection GetTool()
    {
        return tool;
    }

    private void SetTool(OverlayCollection x)
    {
        tool = x;
    }

    /// <summary>
    /// Multiplies the units-per-pixel value to give the sampling step in Regenerate. At zero,
    /// camera changes do not regenerate.
    /// </summary>
    protected int DetailLevel;

    protected readonly ICurveSampler offsetter;

    private readonly ICursorProvider cursorProvider;

    /// <summary>
    /// HitTest 에서 GeometryModel3D 만 걸리도록 체크 하기 위해 사용.
    /// </summary>
    protected Type HitType;

    protected LineGeometryModel3D HandleModel;

    private bool isActivated;

    /// <summary>
    /// 해당 도형 사용할 수 있는 상태인지.
    /// </summary>
    public bool IsActive;
    public bool IsActivated()
    {
        return isActivated;
    }
    public bool IsVisible()
    {
        return isVisible;
    }
    /// <summary>
    /// Stores the flag and passes it to the controller only. The curve and group visibility are set
    /// by other methods.
    /// </summary>
    public void SetVisible(bool x)
    {
        isVisible = x;
        Controller.SetVisible(x);
    }
    public IntPtr GetWindowHandle()
    {
        try
        {
            // Returns IntPtr.Zero when there is no viewport, no parent of the intermediate window
            // type, or when the search throws.
            var findParent = Viewport == null
                ? null
                : WindowTools
                    .FindParent<RevitWPFConnector.IntermediateModel.UI.Windows.IntermediateWindowViewport3DX>(Viewport);
            return findParent == null ? IntPtr.Zero : findParent.Handle;
        }
        catch
        {
            return IntPtr.Zero;
        }
    }

    /// <summary>
    /// Only hits on the curve line raise modelAdded. Handles and extra models are ignored here.
    /// </summary>
    private void OnModelHit(GeometryModel3D x)
    {
        if (x != CurveModel) return;
        modelAdded?.Invoke();
    }


    private void OnModelHover(GeometryModel3D x)
    {
        if (x != CurveModel) return;
        // The cursor changes only while the curve line is under the pointer.
        System.Windows.Forms.Cursor.Current = cursorProvider.GetCursor(CursorKind.SizeAll);
    }
    private void RaisePointPicked(DrawOptions x, XYZ y)
    {
        pointPicked?.Invoke(x, y);
    }
    private void RaiseControlAvailability(bool x)
    {
        controlAvailabilityChanged?.Invoke(x);
    }
    private void RaiseModelChanged()
    {
        modelChanged?.Invoke();
    }

    public override void MouseLeave(object x, System.Windows.Input.MouseEventArgs y)
    {
        // Leaving the viewport raises modelRemoved whatever was hovered before.
        modelRemoved?.Invoke();
    }

    private GeometryModel3D FindHitModel(System.Windows.Point? x)
    {
        var p = System.Windows.Forms.Cursor.Position;

        // With no point given, the current screen cursor position is converted into viewport
        // coordinates.
        IList<HitTestResult> hitTestResults = Viewport.FindHits(x ?? Viewport.PointFromScreen(new System.Windows.Point(p.X, p.Y)));
        // If HitType is set, the first hit whose model type is exactly HitType wins; subclasses do
        // not match, because GetType().Equals is used. Otherwise it takes the first hit anywhere
        // inside ShapeGroup.
        var hitTest = HitType != null ?
            hitTestResults.FirstOrDefault(this.IsHitOfType) ?? hitTestResults.FirstOrDefault(this.IsHitInGroup) :
            hitTestResults.FirstOrDefault(this.IsHitInGroup);

        // Returns null when nothing matched or the hit model is not a GeometryModel3D.
        var modelHit = hitTest?.ModelHit as GeometryModel3D;

        return modelHit;
    }

    /// <summary>
    /// Depth-first search: nested groups are searched first, and then the child itself is compared.
    /// A nested group that equals y also counts as a match.
    /// </summary>
    private bool ContainsElement(GroupModel3D x, object y)
    {
        foreach (var child in x.Children)
        {
            if (child is GroupModel3D child2)
            {
                if (ContainsElement(child2, y))
                {
                    return true;
                }
            }

            if (child.Equals(y))
            {
                return true;
            }
        }

        return false;
    }

    public virtual void Regenerate(IList<Curve> x, double? y)
    {
        Curves = x;

        // A null units-per-pixel value falls back to 1.
        var scale = Scaler.GetModelUnitsPerPixel() ?? 1;

        // Example: 0.5 units per pixel with DetailLevel 4 gives a step of 2.0. Tool item centers
        // that are null are dropped before they are passed as extra points.
        var resampled = offsetter.Sample(x,
            scale * DetailLevel,
            GetTool().GetItems().Select(a => a.GetCenterPoint()).Where(a => a != null).ToList());

        // Scaled mode builds List-kind geometry with the current scale. Otherwise it builds
        // Default-kind geometry with scale 1.
        CurveModel.Geometry = UseScaledGeometry ? Builder.BuildGeometry(resampled, GeometryKind.List, scale) : Builder.BuildGeometry(resampled, GeometryKind.Default, 1);
    }

    /// <summary>
    /// 그리기 시작 메서드.
    /// </summary>
    public virtual void Activate()
    {
        IsActive = true;
        isActivated = true;

        // The shape is attached to the host before the controller activates. Deactivate detaches
        // it in the same order.
        connectorHost.Attach(this);

        Controller.Activate();
    }

    /// <summary>
    /// 그리기 종료 메서드.
    /// </summary>
    public virtual void Deactivate()
    {
        IsActive = false;
        isActivated = false;

        connectorHost.Detach(this);

        Controller.Deactivate();
    }

    /// <summary>
    /// 도형을 표시 여부.
    /// </summary>
    public void SetModelVisible(bool x)
    {
        // Hidden, not Collapsed, is used, and only the curve line is affected.
        CurveModel.Visibility = x ? Visibility.Visible : Visibility.Hidden;
    }

    public void ApplyToUi()
    {
        Controller.ApplyToUi(UiApp);
    }

    public (double?, CurveModifyOptions) GetViewState()
    {
        var viewState = Controller.GetViewState();

        return viewState;
    }


    public void RefreshView()
    {
        Controller.Refresh();
    }

    public override void ViewportCameraChanged(object x, RoutedEventArgs y)
    {
        Controller.OnCameraChanged();

        // The step is multiplied by units per pixel, so it follows the view. With DetailLevel 0
        // the step is 0 whatever the camera does, so it skips the rebuild.
        if (DetailLevel > 0)
        {
            Regenerate(Curves, null);
        }
    }

    public override GroupModel3D GetShapeElements()
    {
        // Clearing and refilling returns the same group instance in a fixed order: curve,
        // controller elements, extra models, tool models, then the handle.
        ShapeGroup.Children.Clear();
        ShapeGroup.Children.Add(CurveModel);

        var controllerElements = Controller.GetElements();
        foreach (var element in controllerElements)
        {
            ShapeGroup.Children.Add(element);
        }

        foreach (var element in ExtraModels)
        {
            ShapeGroup.Children.Add(element);
        }

        var toolModels = GetTool().GetModels();
        foreach (var element in toolModels)
        {
            ShapeGroup.Children.Add(element);
        }

        ShapeGroup.Children.Add(HandleModel);

        return ShapeGroup;
    }

    public IList<Curve> GetCurves()
    {
        return Curves;
    }

    /// <summary>
    /// 꼭짓점 표시 여부.
    /// </summary>
    public void SetCollapsed(bool x)
    {
        // true shows the controller's elements, and false collapses them.
        var visibility = x ? Visibility.Visible : Visibility.Collapsed;

        Controller.SetVisibility(visibility);
    }

    public void ApplyLineStyle(LineStyle x, bool y)
    {
        // This does not rebuild the geometry. The new scaling flag takes effect at the next
        // Regenerate.
        Styler.Draw(CurveModel, x);

        UseScaledGeometry = y;
    }

    public void ResetTool()
    {
        GetTool().ShowActive();
    }

    public void SetGroupVisible(bool x)
    {
        var visibility = x ? Visibility.Visible : Visibility.Hidden;

        // The group's Visibility is assigned only when the value changes.
        if (!visibility.Equals(ShapeGroup.Visibility))
        {
            ShapeGroup.Visibility = visibility;
        }
    }

    /// <summary>
    /// 도형의 이동.
    /// </summary>
    public void SetTransform(Transform x)
    {
        ShapeGroup.Transform = ToTransform3D(x);
    }

    private System.Windows.Media.Media3D.Transform3D ToTransform3D(Transform x)
    {
        // Each basis vector becomes a row, with its X and Y components exchanged, and the BasisY
        // row comes first. The origin fills the translation row. Example: an identity basis with
        // origin (1, 2, 3) gives the rows (0,1,0), (1,0,0), (0,0,1) and the translation (2, 1, 3).
        var transform3D = new Matrix3D(x.BasisY.Y, x.BasisY.X, x.BasisY.Z, 0,
            x.BasisX.Y, x.BasisX.X, x.BasisX.Z, 0,
            x.BasisZ.Y, x.BasisZ.X, x.BasisZ.Z, 0,
            x.Origin.Y, x.Origin.X, x.Origin.Z, 1);

        System.Windows.Media.Media3D.Transform3D result = new MatrixTransform3D(transform3D);
        return result;
    }

    protected void OnCurvesScaled(IList<Curve> x, double y)
    {
    }

    public void SetDetailLevel(int x)
    {
        DetailLevel = x;

        // This always rebuilds from the stored curves, which may still be the empty list created
        // in the constructor.
        Regenerate(Curves, null);
    }

    public void SetToolVisible(bool x)
    {
        Visibility visibility = x ? Visibility.Visible : Visibility.Hidden;

        // Only the tool overlay's visibility changes. Its models stay in the group.
        GetTool().SetVisibility(visibility);
    }

    public void SetHandleVisible(bool x)
    {
        var visibility = x ? Visibility.Visible : Visibility.Hidden;

        HandleModel.Visibility = visibility;
    }

    private bool IsHitOfType(HitTestResult x)
    {
        // Exact type comparison, so a model of a derived type does not count as a HitType hit.
        return x.ModelHit.GetType().Equals(HitType);
    }

    private bool IsHitInGroup(HitTestResult x)
    {
        // Walks ShapeGroup recursively, so hits on controller and tool models also count.
        return ContainsElement(ShapeGroup, x.ModelHit);
    }
}

/*
 * Draws one point handle in a Helix SharpDX 3D view as a billboard image. The image swaps between
 * a normal and a highlighted picture as the pointer enters and leaves the handle. Both images are
 * built once in the constructor from the bitmap exporter. Direction-constrained kinds (horizontal,
 * vertical, their start and end variants, and perpendicular) use empty circles, and every other
 * kind uses pale or bright circles. Each swap copies the current centre to the incoming image, so
 * the position survives the switch. A press on a visible handle passes its kind and centre to
 * subscribers, unless the left button was already held when the pointer entered.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Model.Common.Templates;
using SharpDX;
using BillboardSingleImage3D = HelixToolkit.Wpf.SharpDX.BillboardSingleImage3D;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class HoverBillboard
{
    /// <summary>
    /// A point handle of one kind: its pale and bright circle images come from the drawer's image
    /// cache, and the handle starts with the pale one.
    /// </summary>
    public HoverBillboard(DrawOptions state)
    {
        _state = state;
        _iconRetriever = ServiceLocator.Get<IBitmapExporter>();
        _circleMainGeom = GetBillboardSingleImage3D(state);
        _circleHoveredGeom = GetFullFill(state);
        _draggableBillboardTextModel3D = new DraggableBillboardTextModel3D { Geometry = _circleMainGeom };
    }

    /// <summary>
    /// Win32 GetAsyncKeyState reads the state of a virtual key at the moment of the call, whichever
    /// window has focus.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int vKey);
    
    private readonly DrawOptions _state;
    private readonly DraggableBillboardTextModel3D _draggableBillboardTextModel3D;
    private readonly BillboardSingleImage3D _circleMainGeom;
    private readonly BillboardSingleImage3D _circleHoveredGeom;
    private readonly IBitmapExporter _iconRetriever;
    /// <summary>
    /// Multicast delegate: AddStateChanged and RemoveStateChanged combine and remove handlers, and
    /// each handler receives the handle kind and its centre on a press.
    /// </summary>
    private Action<DrawOptions, XYZ> _onMoveAction;
    private bool _isActive;
    /// <summary>
    /// Set on pointer enter when the left button is already down. It blocks the press callback
    /// until the pointer leaves or enters again with the button up.
    /// </summary>
    private bool _draggingStarted;
    int _key = 0x0001; // == Left mouse button, 0x0002 == Right mouse button
    
    /// <summary>
    /// When true, a press collapses the handle before subscribers are notified.
    /// </summary>
    private bool _hideWhenIdle;
    public DrawOptions GetState()
    {
        return _state;
    }

    public HelixToolkit.Wpf.SharpDX.GeometryModel3D GetModel()
    {
        return _draggableBillboardTextModel3D;
    }

    public void AddStateChanged(Action<DrawOptions, XYZ> action)
    {
        _onMoveAction += action;
    }

    public void RemoveStateChanged(Action<DrawOptions, XYZ> action)
    {
        _onMoveAction -= action;
    }

    public bool IsActive { get => _isActive; set => _isActive = value; }

    public bool GetHideWhenIdle()
    {
        return _hideWhenIdle;
    }

    public void SetHideWhenIdle(bool hideWhenIdle)
    {
        _hideWhenIdle = hideWhenIdle;
    }

    private BillboardSingleImage3D GetFullFill(DrawOptions options)
    {
        switch (options)
        {
            case DrawOptions.Horizontal:
            case DrawOptions.Vertical:
            case DrawOptions.HorizontalStart:
            case DrawOptions.HorizontalEnd:
            case DrawOptions.VerticalStart:
            case DrawOptions.VerticalEnd:
            case DrawOptions.Perpendicular:
                return GetBrightEmptyCircle();
            default:
                return GetBrightCircle();

        }
    }

    private BillboardSingleImage3D GetBrightEmptyCircle()
    {
        var stream = _iconRetriever.Export(BitmapType.BrightEmptyCircle);
        // Returns null when the exporter gives no stream. GetEmptyCircle and GetPaleCircle instead
        // pass the stream on as it is.
        return stream != null ? new BillboardSingleImage3D(stream) : null;
    }
    private BillboardSingleImage3D GetBrightCircle() 
    {
        var stream = _iconRetriever.Export(BitmapType.BrightCircle);
        return stream != null ? new BillboardSingleImage3D(stream) : null;
    }

    private BillboardSingleImage3D GetBillboardSingleImage3D(DrawOptions options)
    {
        switch (options)
        {
            case DrawOptions.Horizontal:
            case DrawOptions.Vertical:
            case DrawOptions.HorizontalStart:
            case DrawOptions.HorizontalEnd:
            case DrawOptions.VerticalStart:
            case DrawOptions.VerticalEnd:
            case DrawOptions.Perpendicular:
                return GetEmptyCircle();
            default:
                return GetPaleCircle();

        }
    }

    private BillboardSingleImage3D GetEmptyCircle()
    {
        var stream = _iconRetriever.Export(BitmapType.EmptyCircle);
        var image = new BillboardSingleImage3D(stream);
        return image;
    }
    private BillboardSingleImage3D GetPaleCircle()
    {
        var stream = _iconRetriever.Export(BitmapType.PaleCircle);
        var image = new BillboardSingleImage3D(stream);
        return image;
    }
    
    public void ApplyHighlightBillboard()
    {
        // Copies the centre from whichever image is showing, so the swap keeps the handle in
        // place.
        var center = (_draggableBillboardTextModel3D.Geometry as BillboardSingleImage3D).Center;
        _circleHoveredGeom.Center = center;
        _draggableBillboardTextModel3D.Geometry = _circleHoveredGeom;
    }
    public void ApplyNormalBillboard()
    {
        var center = (_draggableBillboardTextModel3D.Geometry as BillboardSingleImage3D).Center;
        _circleMainGeom.Center = center;
        _draggableBillboardTextModel3D.Geometry = _circleMainGeom;
    }

    public void SetCenter(Vector3 center)
    {
        // Writes the centre only when it differs, and only to the image currently shown. The
        // hidden image takes that centre at the next swap.
        var needSetValue = !(_draggableBillboardTextModel3D.Geometry as BillboardSingleImage3D).Center.Equals(center);
        if (needSetValue) (_draggableBillboardTextModel3D.Geometry as BillboardSingleImage3D).Center = center;
    }

    public void SetVisibility(System.Windows.Visibility visibility)
    {
        // The assignment is skipped when the value is unchanged, avoiding a redundant write to the
        // model property.
        var needSetValue = !visibility.Equals(_draggableBillboardTextModel3D.Visibility);
        if (needSetValue) _draggableBillboardTextModel3D.Visibility = visibility;
    }

    public bool IsVisible()
    {
        return _draggableBillboardTextModel3D.Visibility.Equals(System.Windows.Visibility.Visible);
    }


    public void OnPointerEnter(GeometryModel3D geometryModel3D)
    {
        // Samples the left button on entry. If it is already held, later presses are ignored until
        // the pointer leaves.
        _draggingStarted = StartedPressed();
        // The highlight applies only when the event concerns this handle's own model and the
        // handle is visible.
        if (geometryModel3D.Equals(_draggableBillboardTextModel3D) && IsVisible())
            ApplyHighlightBillboard();
    }
    public void OnPointerLeave()
    {
        _draggingStarted = false;
        // Restores the normal image unconditionally, even if the handle was never highlighted.
        ApplyNormalBillboard();
    }

    public void OnPointerPressed(GeometryModel3D geometryModel3D)
    {
        if (geometryModel3D.Equals(_draggableBillboardTextModel3D) && IsVisible() && !_draggingStarted)
        {
            if (GetHideWhenIdle())
                SetVisibility(System.Windows.Visibility.Collapsed);
            
            // The centre is converted from the SharpDX vector to a Revit XYZ by ToXyz before
            // subscribers receive it.
            _onMoveAction?.Invoke(GetState(), (_draggableBillboardTextModel3D.Geometry as BillboardSingleImage3D).Center.ToXyz());
        }
    }

    public XYZ GetCenterPoint()
    {
        var image = (_draggableBillboardTextModel3D.Geometry as BillboardSingleImage3D);
        // Returns null when the current geometry is not a BillboardSingleImage3D.
        var point = image?.Center.ToXyz();
        return point;
    }

    private bool StartedPressed()
    {
        var keyBehavior = GetAsyncKeyState(_key);
        // The high bit 0x8000 of the returned short means the key is down at this moment; the
        // other bits are ignored.
        var isPressed = (keyBehavior & 0x8000) != 0 ? true : false ;
        return isPressed;
    }
}

using System;
using System.Drawing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using forms = System.Windows.Forms;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The edit step of the rectangle pick: follows the left mouse button on the view (outside the tool's window)
/// and keeps the rectangle's two screen corners, from where the button went down to where the cursor is or was let go.
/// </summary>
internal sealed class TopographyEditStep(IResultApplier resultApplier, IPressKey pressKey, SelectionManager selectionManager, HighlightSettings window) : IEditStep
{
    private UIApplication _application;
    private bool _enabled;
    private bool _pressed;
    private Point _first;
    private Point _second;

    public void WhenConstructed(UIApplication application)
    {
        _application = application;
        pressKey.Init(application);
        application.Idling += OnIdling;
    }

    public void WhenFinished()
    {
        if (_application != null)
            _application.Idling -= OnIdling;
    }

    public void SetFormEnabled(bool enabled)
    {
        _enabled = enabled;
        _pressed = false;
    }

    public ValueTuple<Point, Point> GetClickCategoryGUIPoints() => (_first, _second);

    private void OnIdling(object sender, IdlingEventArgs e) =>
        Track((forms.Control.MouseButtons & forms.MouseButtons.Left) != 0, forms.Control.MousePosition);

    /// <summary>Takes one look at the button and the cursor; nothing changes while the step is off or the cursor is over the tool's window.</summary>
    internal void Track(bool leftDown, Point cursor)
    {
        if (!_enabled || window.IsCursorInsideWindow())
            return;
        if (leftDown && !_pressed)
            _first = cursor;
        if (leftDown || _pressed)
            _second = cursor;
        _pressed = leftDown;
    }
}

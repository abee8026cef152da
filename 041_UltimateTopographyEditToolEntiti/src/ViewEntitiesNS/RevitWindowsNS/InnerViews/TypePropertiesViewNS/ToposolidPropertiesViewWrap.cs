/*
 * Shows a properties window and reports back through two events. Each Show builds a new window,
 * places it at the host window's location point and makes the host handle its owner. If the
 * edit-type button closes the window, EditTypePushed is raised instead of ViewClosing. Get reads
 * from the most recently shown window, so Show must run first.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS;

internal class ToposolidPropertiesViewWrap : IToposolidPropertiesView
{
    private readonly IRevitWindow _revitWindow;
    private ToposolidPropertiesView _view;
    private bool _isEditType;
    public event Action EditTypePushed;
    public event Action ViewClosing;

    public ToposolidPropertiesViewWrap(IRevitWindow revitWindow)
    {
        _revitWindow = revitWindow;
    }

    public void Show(ToposolidProperties toposolidProperties)
    {
        _view = new ToposolidPropertiesView();
        SetStartupLocation();
        _view.EditTypePushed += TryEditTopoTypePushed;
        _view.ViewClosing += () =>
        {
            if (_isEditType)
                return;

            ViewClosing?.Invoke();
        };
        // Reset on every Show, because a previous edit-type close leaves this true.
        _isEditType = false;
        _view.Show(toposolidProperties);
        SetFatherWindow();
    }

    private void SetStartupLocation()
    {
        _view.WindowStartupLocation = WindowStartupLocation.Manual;
        // This Point is named in full because System.Windows also defines a Point.
        System.Drawing.Point location = _revitWindow.GetLocationPoint();
        _view.Top = location.Y;
        _view.Left = location.X;
    }

    private void SetFatherWindow()
    {
        WindowInteropHelper helper = new WindowInteropHelper(_view) {Owner = _revitWindow.GetHandle()};
    }

    public ToposolidProperties Get()
    {
        return _view.Get();
    }

    private void TryEditTopoTypePushed()
    {
        // This is set before Close, so that if closing raises the view's ViewClosing, the handler
        // in Show skips forwarding it.
        _isEditType = true;
        _view.Close();
        EditTypePushed?.Invoke();
    }
}

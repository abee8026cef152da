/*
 * Keeps a TransparentWindow laid over the active Revit view. Start shows the window and then sets
 * its transparent extended style, and Stop closes it. Each UpdateWindowPosition call copies the
 * open view's window rectangle onto the window's position and size. It leaves the window where it
 * is when the view is invalid, is a sheet, schedule, table or perspective 3D view, or has no open
 * UIView.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using System.Linq;

namespace RevitWPFConnector.Model.Interaction.TransparentMode;

public class TransparentModeManager
{
    private UIDocument _uidoc;
    private TransparentWindow _transparentWindow;


    /// <summary>
    /// The window is built from the UI application in the constructor, so Start and Stop act on
    /// that single instance.
    /// </summary>
    public TransparentModeManager(UIDocument uidoc)
    {
        _uidoc = uidoc;
        _transparentWindow = new TransparentWindow(uidoc.Application);
    }


    public void Start()
    {
        _transparentWindow?.Show();
        _transparentWindow?.SetWS_EX_Transparent(true);
    }

    public void Stop()
    {
        try
        {
            // Exceptions from Close are discarded, so Stop does not throw.
            _transparentWindow?.Close();
        }
        catch
        {
            // ignored
        }
    }

    public void UpdateWindowPosition()
    {
        if (_transparentWindow == null)
        {
            return;
        }

        if (_uidoc?.ActiveGraphicalView?.IsValidObject != true)
        {
            return;
        } 

        // These view types leave the window at its last position rather than hiding it.
        if (_uidoc.ActiveGraphicalView is ViewSheet
            || _uidoc.ActiveGraphicalView is ViewSchedule
            || _uidoc.ActiveGraphicalView is TableView
            || _uidoc.ActiveGraphicalView is View3D { IsPerspective: true })
        {
            return;
        }

        var activeView = _uidoc.GetOpenUIViews()
            .FirstOrDefault(a => a.ViewId.Equals(_uidoc.ActiveGraphicalView.Id));

        if (activeView?.IsValidObject != true)
        {
            return;
        }
        
        // The true argument to ToRect gives the rectangle including shadows and borders, unlike
        // the snap manager's call.
        var viewToolClass = activeView.GetWindowRectangle()
            .ToRect(true); //Размеры вырезки активного вида (с тенями и границами)

        //Only updates if position or size has changed
        if (!_transparentWindow.Left.Equals(viewToolClass.Left))
        {
            _transparentWindow.Left = viewToolClass.Left;
        }
        if (!_transparentWindow.Top.Equals(viewToolClass.Top))
        {
            _transparentWindow.Top = viewToolClass.Top;
        }
        if (!_transparentWindow.Width.Equals(viewToolClass.Width))
        {
            _transparentWindow.Width = viewToolClass.Width;
        }
        if (!_transparentWindow.Height.Equals(viewToolClass.Height))
        {
            _transparentWindow.Height = viewToolClass.Height;
        }

    }

}

/*
 * Captures and later restores the zoom of the active graphical view, and for 3D views its
 * orientation as well. Save must run before Restore: it records the view, classifies it as 3D or
 * 2D, and stores the matching UIView with its zoom corners, plus the ViewOrientation3D for 3D
 * views. Restore reapplies those stored values, so each instance holds one snapshot and a second
 * Save overwrites it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace prjAAWProperties.Common.ViewsProcessing;

public partial class ViewNavigator
{

    private UIView _uiView;
    private IList<XYZ> _corners;
    private ViewOrientation3D _orient3D;
    
    private ViewKind _type;
    private View _view;
    public ViewNavigator()
    {
       
    }

    public void Save(UIDocument uidoc)
    {
        // The View object is kept so that Restore can set the orientation on this same View3D.
        _view = uidoc.ActiveGraphicalView;

        _type = GetViewType(_view);

        switch (_type)
        {
            case ViewKind.View3D:
                GetZoomAndOrient(_view as View3D, uidoc);
               break;
            case ViewKind.View2D:
                GetZoomCorners(uidoc);
                break;
        }
    }


    #region Methods

    /// <summary>
    /// Возвращает параметры зума FOV.
    /// </summary>
    private void GetZoomCorners(UIDocument uiDoc)
    {
        _uiView = GetUiView(uiDoc);
        // If no open UIView matches, the corners stay unset and Restore skips zooming because
        // _uiView is null.
        if (_uiView == null) return;
        _corners = _uiView.GetZoomCorners();
    }

    /// <summary>
    /// Возвращает параметры зума и ориентации вида FOV.
    /// </summary>
    private void GetZoomAndOrient(View3D view3D, UIDocument uidoc)
    {
        _orient3D = view3D.GetOrientation();
        _uiView = GetUiView(uidoc);
        if (_uiView == null) return;
        _corners = _uiView.GetZoomCorners();
    }

    private ViewKind GetViewType(View view)
    {
        
        // Any view that is not a View3D is treated as 2D, so only its zoom is restored.
        if (view is View3D)
        {
            return ViewKind.View3D;
        }
        else
        {
            return ViewKind.View2D;
        }
    }
    
        
    private UIView GetUiView(UIDocument uiDoc)
    {
        // Null when no open UIView has the id of the document's active view.
        UIView uiView = uiDoc
            .GetOpenUIViews().FirstOrDefault(u => u.ViewId == uiDoc.Document.ActiveView.Id);
        return uiView;
    }
    
    #endregion

    public void Restore()
    {
        switch (_type)
        {
            case ViewKind.View3D:
                CorrectView();
                break;
            case ViewKind.View2D:
                ZoomForCorrectView();
                break;
        }
    }

    #region Methods
    /// <summary>
    /// Корректирует масштаб вида.
    /// </summary>
    private void ZoomForCorrectView()
    {
        if (_uiView == null) return;
        // The two stored corners are opposite corners of the saved visible rectangle; zooming to
        // them brings back the saved extent.
        _uiView.ZoomAndCenterRectangle(_corners[0], _corners[1]);
    }

    /// <summary>
    /// Корректирует ориентацию и масштаб вида, если это 3D.
    /// </summary>
    private void CorrectView()
    {
        if (_view is View3D view3D)
        {
            view3D.SetOrientation(_orient3D);
        }
        
        if (_uiView == null) return;
        _uiView.ZoomAndCenterRectangle(_corners[0], _corners[1]);
    }

   
    #endregion
}

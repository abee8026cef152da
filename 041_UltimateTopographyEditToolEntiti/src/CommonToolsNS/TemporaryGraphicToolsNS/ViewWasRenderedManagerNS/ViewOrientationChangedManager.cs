/*
 * Registers as a DirectContext3D server but draws nothing. It uses the render callback to notice
 * when the active plan view has been panned, zoomed or rotated. Register adds it to the active
 * servers, Activate supplies the document, and SetActiveUIView must be called before rendering
 * while active, because CanExecute and RenderScene read _activeUIView without a null check. Each
 * RenderScene builds a transform from the view's directions and zoom corner. It raises
 * ViewOrientationChanged only when that transform differs from the last one by more than the
 * epsilon.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.ViewWasRenderedManagerNS;

internal class ViewOrientationChangedManager : IViewOrientationChangedManager, IDirectContext3DServer, IExternalServer
{
    private readonly Guid _guid;
    private Document _doc;
    private bool _isActive;
    private IList<ViewType> _allowedViewTypes;
    private UIView _activeUIView;


    /// <summary>
    /// Last transform reported. It stays null until the first render, and Deactivate does not clear
    /// it, so after reactivation an unchanged view raises no event.
    /// </summary>
    private Transform? _previousTransform;

    public ViewOrientationChangedManager()
    {
        _allowedViewTypes = new List<ViewType>()
        {
            ViewType.FloorPlan, ViewType.EngineeringPlan, ViewType.AreaPlan, ViewType.CeilingPlan
        };
        
        _guid = new Guid("12345678-90ab-cdef-1234-567890abcdef");
        _isActive = false;
    }

    public Guid GetServerId() => _guid;
    public ExternalServiceId GetServiceId() => ExternalServices.BuiltInExternalServices.DirectContext3DService;
    public string GetName() => "Plugin Static Local Render Server";
    public string GetVendorId() => "DRAVIVIO_"; 
    public string GetDescription() => "Renders a static transparent blue cube within the view boundary";

    /// <summary>
    /// Limits rendering callbacks to the current UI view of the activated document, and only when
    /// that view is one of the allowed plan types.
    /// </summary>
    public bool CanExecute(View dBView)
    {
        if (!_isActive) return false;
        if (_doc == null) return false;
        if (!dBView.Document.Equals(_doc)) return false;
        if (!_activeUIView.ViewId.Equals(dBView.Id)) return false;
        return IsSuitableView(dBView);
    }

    private bool IsSuitableView(View dBView)
    {
        return _allowedViewTypes.Contains(dBView.ViewType);
    }
    public string GetApplicationId() => string.Empty;
    public string GetSourceId() => string.Empty;

    public bool UsesHandles() => false;
    public Outline GetBoundingBox(View dBView) => null;
    public bool UseInTransparentPass(View dBView) => false;

    public void RenderScene(View view, DisplayStyle displayStyle)
    {
        if (!_isActive) return;
        if (!view.Id.Equals(_activeUIView.ViewId)) return;
        
        var transform = CalculateTransform(view);
        
        // On the first call the previous transform is null, so AreSameTransform returns false and
        // the event fires.
        if (AreSameTransform(_previousTransform, transform)) return;
        _previousTransform = transform;
        
        ViewOrientationChanged?.Invoke(_activeUIView, transform);
    }

    private bool AreSameTransform(Transform? previousTransform, Transform? transform)
    {
        if (previousTransform is null || transform is null) return false;
        if (previousTransform.Origin.DistanceTo(transform.Origin) > RenderedViewHelper.Epsilon) return false;
        if (previousTransform.BasisY.DistanceTo(transform.BasisY) > RenderedViewHelper.Epsilon) return false;
        if (previousTransform.BasisX.DistanceTo(transform.BasisX) > RenderedViewHelper.Epsilon) return false;
        if (previousTransform.BasisZ.DistanceTo(transform.BasisZ) > RenderedViewHelper.Epsilon) return false;
        return true;
    }

    private Transform? CalculateTransform(View view)
    {
        var transform = Transform.Identity;
        transform.BasisX = view.RightDirection.Normalize();
        transform.BasisY = view.UpDirection.Normalize();
        // The cross product of right and up gives a right-handed frame whose Z axis points toward
        // the viewer.
        transform.BasisZ = transform.BasisX.CrossProduct(transform.BasisY).Normalize();
        // The first zoom corner is a corner of the visible region in model coordinates, so panning
        // or zooming moves the origin even when the directions stay the same.
        transform.Origin = _activeUIView.GetZoomCorners()[0];
        return transform;
    }

    public void Register()
    {
        // If the service is not a MultiServerService, the method returns without registering.
        if (ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService) is not MultiServerService svc) return;
        var activeServerIds = svc.GetActiveServerIds();
        svc.AddServer(this);
        // Appends this server to the servers that are already active instead of replacing them.
        activeServerIds.Add(GetServerId());
        svc.SetActiveServers(activeServerIds);
    }
    
    public void Activate(Document doc)
    {
        _doc = doc;
        _isActive = true;
    }
    
    public void Deactivate()
    {
        _isActive = false;
        _doc = null;
    }

    public void SetActiveUIView(UIView uiView)
    {
        _activeUIView = uiView;
    }

    /// <summary>
    /// Handlers receive the active UI view and the new transform, and they run inside the render
    /// callback.
    /// </summary>
    public event Action<UIView, Transform?>? ViewOrientationChanged;
}

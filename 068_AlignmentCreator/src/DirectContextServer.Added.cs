using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;

/// <summary>
/// What the edit mode hands the server while a point is dragged: the presentation curves (drawn in
/// the primary colour) and the control curves (the secondary colour). A call without curves keeps
/// the ones it has. The first update registers and activates the server with the host's
/// DirectContext3D service, so RenderScene draws from then on.
/// </summary>
internal sealed partial class DirectContextServer
{
    public void UpdatePresentationCurves(IEnumerable<Curve> curves = null)
    {
        if (curves != null)
            _primaryCurves = curves.ToList();
        Enable();
    }

    public void UpdateControlCurves(IEnumerable<Curve> curves = null)
    {
        if (curves != null)
            _secondaryCurves = curves.ToList();
        Enable();
    }

    public void Refresh()
    {
        _uiDocument?.RefreshActiveView();
    }

    private void Enable()
    {
        if (!_isEnabled)
        {
            if (ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService) is MultiServerService service)
            {
                if (!service.GetRegisteredServerIds().Contains(_serverId))
                    service.AddServer(this);
                var activeServerIds = service.GetActiveServerIds();
                if (!activeServerIds.Contains(_serverId))
                {
                    activeServerIds.Add(_serverId);
                    service.SetActiveServers(activeServerIds);
                }
            }
            _isEnabled = true;
        }
        Refresh();
    }
}

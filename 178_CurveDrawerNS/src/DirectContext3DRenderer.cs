/*
 * Draws curves in Revit views as a DirectContext3D server that hands the actual drawing to an
 * injected visualiser. Render(UIApplication) registers the server and adds it to the active set,
 * but drawing stays off until SetDisplayOn sets the flag that CanExecute and RenderScene check.
 * RenderScene then asks the visualiser for a buffer for the view and flushes it. Render() turns
 * drawing off, removes the server and refreshes the view through the UIDocument stored by
 * Render(UIApplication), so that call must come first.
 */
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class DirectContext3DRenderer : IDrawingContextServer, IDirectContext3DServer
{
    /// <summary>
    /// Fixed id by which the service tells this server apart; ServerIdEquals compares against it.
    /// </summary>
    private Guid _id = new Guid("{65B50895-EA13-41fc-8819-41D3D6C26D9A}");
    private readonly IDirectContextVisualiser _vis;
    /// <summary>
    /// Drawing switch: false after registration, removal or Deactivate, and true only after
    /// SetDisplayOn.
    /// </summary>
    private bool _registered;
    private UIDocument _uiDoc;

    public DirectContext3DRenderer(IDirectContextVisualiser vis)
    {
        _vis = vis;
    }

    public bool Render(UIApplication uiApp)
    {
        _uiDoc = uiApp.ActiveUIDocument;
        _registered = false;

        var multiServerService =
            ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices
                .DirectContext3DService) as MultiServerService;
        if (null == multiServerService)
            return false;
        // SetActiveServers replaces the whole active set, so the current ids are read and this id
        // is appended to keep the other servers running.
        IList<Guid> activeServerIds = multiServerService.GetActiveServerIds();
        multiServerService.AddServer(this);
        activeServerIds.Add(GetServerId());
        multiServerService.SetActiveServers(activeServerIds);
        return true;
    }

    public void Render()
    {
        _registered = false;
        ExternalServiceId eid = ExternalServices.BuiltInExternalServices.DirectContext3DService;
        if (!(ExternalServiceRegistry.GetService(eid) is MultiServerService multiServerService))
            return;
        // Removal is skipped when this id is not among the active servers.
        var isAny = multiServerService.GetActiveServerIds().Any(ServerIdEquals);
        if (!isAny)
            return;
        multiServerService.RemoveServer(GetServerId());
        // Refreshing makes the view redraw without these graphics.
        _uiDoc.RefreshActiveView();
    }

    public void SetDisplayOn()
    {
        _registered = true;
    }

    public void Deactivate()
    {
        _registered = false;
        // An empty curve list is passed so the visualiser holds nothing to draw.
        _vis.Visualise(new List<Curve>());
    }

    public Guid GetServerId()
    {
        return _id;
    }

    public ExternalServiceId GetServiceId()
    {
        return ExternalServices.BuiltInExternalServices.DirectContext3DService;
    }

    public string GetName()
    {
        return "CurveDrawer_id_478798378";
    }

    public string GetVendorId()
    {
        return "MASH";
    }

    public string GetDescription()
    {
        return "Draws wear";
    }

    public bool CanExecute(View view)
    {
        return _registered;
    }

    public string GetApplicationId()
    {
        return string.Empty;
    }

    public string GetSourceId()
    {
        return string.Empty;
    }

    public bool UsesHandles()
    {
        return false;
    }

    /// <summary>
    /// Used by drawer to show the created curve over all models
    /// </summary>
    public Outline GetBoundingBox(View view)
    {
        // A fixed cube 200000 units wide, centred on the origin.
        return new Outline(new XYZ(-100000, -100000, -100000), new XYZ(100000, 100000, 100000));
    }

    public bool UseInTransparentPass(View view)
    {
        return false;
    }

    public void RenderScene(View view, DisplayStyle displayStyle)
    {
        if (!_registered)
            return;

        var buffer = _vis.Visualise(view);
        // The visualiser may give no buffer for a view; then nothing is flushed.
        buffer?.FlushBuffers();
    }

    public void Render(IList<Curve> source)
    {
        _vis.Visualise(source);
    }

    public void Render(bool visible)
    {
        _vis.Visualise(visible);
    }

    private bool ServerIdEquals(Guid id)
    {
        return id.Equals(GetServerId());
    }
}

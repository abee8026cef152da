using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using RevitWPFConnector.Common.Extensions;

/// <summary>
/// DirectContext3D server that forwards scene rendering to a callback.
/// </summary>
internal sealed class Direct3DServer : IDirectContext3DServer
{
    /// <summary>
    /// Public and replaceable at any time; RenderScene reads it on each call and does nothing while
    /// it is null.
    /// </summary>
    public Action RenderCallback;
    private Guid _serverId;

    public Direct3DServer()
    {
        // A new id per instance, so each server registers separately with the service.
        _serverId = Guid.NewGuid();
    }

    public bool CanExecute(View view)
    {
        // Accepts every view, so Revit calls RenderScene for all views.
        return true;
    }

    public string GetApplicationId()
    {
        return string.Empty;
    }

    public Outline GetBoundingBox(View view)
    {
        // get_BoundingBox(null) can return null, in which case there is no outline. The box's
        // corners are taken through its transform, so the outline is in model coordinates.
        var boundingBox = view.get_BoundingBox(null);
        if (boundingBox == null) return null;
        var points = boundingBox.GetPoints(true).ToList();
        var outline = new Outline(points[0], points[0]);
        points.ForEach(outline.AddPoint);
        return outline;
    }

    string IExternalServer.GetDescription()
    {
        return "";
    }

    string IExternalServer.GetName()
    {
        return "";
    }

    public Guid GetServerId()
    {
        return _serverId;
    }

    public ExternalServiceId GetServiceId()
    {
        return ExternalServices.BuiltInExternalServices.DirectContext3DService;
    }

    public string GetSourceId()
    {
        return string.Empty;
    }

    public string GetVendorId()
    {
        return "";
    }

    public bool UseInTransparentPass(View view)
    {
        return false;
    }

    public bool UsesHandles()
    {
        return false;
    }

    public void SetRenderCallback(Action renderCallback)
    {
        RenderCallback = renderCallback;
    }

    public void RenderScene(View view, DisplayStyle displayStyle)
    {
        RenderCallback?.Invoke();
    }
}

/*
 * Revit DirectContext3D server that draws buffered geometry for each view. Revit asks CanExecute
 * for a view and then calls RenderScene. RenderScene flushes the MultiCachedBuffer that the
 * registry holds for that view, but only while isEnabled is true. The name, vendor and description
 * are fixed strings, and the application and source ids are empty.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using MeshProcessing.Entities.DirectContextVisualisatorNS;

internal sealed class DirectContextRenderer : CurveProcessor, IDirectContext3DServer, IExternalServer
{
    private UIDocument uiDocument;
    private readonly ViewBufferRegistry bufferRegistry;
    private bool isEnabled;
    private Guid serverId = new Guid("00000000-0000-0000-0000-000000000000");

    public DirectContextRenderer(ViewBufferRegistry bufferRegistry)
    {
        this.bufferRegistry = bufferRegistry;
    }

    public Guid GetServerId()
    {
        return serverId;
    }

    public ExternalServiceId GetServiceId()
    {
        return ExternalServices.BuiltInExternalServices.DirectContext3DService;
    }

    public string GetName()
    {
        return "SERVER_NAME";
    }

    public string GetVendorId()
    {
        return "VENDOR_ID";
    }

    public string GetDescription()
    {
        return "SERVER_DESCRIPTION";
    }

    /// <summary>
    /// Revit asks this for each view, but the answer depends only on isEnabled, so toggling it
    /// affects every view at once.
    /// </summary>
    public bool CanExecute(View view)
    {
        return isEnabled;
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
    /// Returns a fixed cube from -100000 to 100000 on every axis, whatever the buffers contain.
    /// </summary>
    public Outline GetBoundingBox(View view)
    {
        return new Outline(new XYZ(-100000d, -100000d, -100000d), new XYZ(100000d, 100000d, 100000d));
    }

    /// <summary>
    /// Returning false keeps this server out of the transparent render pass.
    /// </summary>
    public bool UseInTransparentPass(View view)
    {
        return false;
    }

    /// <summary>
    /// Returns early when disabled. A view with no registered buffer gives null, and nothing is
    /// drawn for it.
    /// </summary>
    public void RenderScene(View view, DisplayStyle displayStyle)
    {
        if (!isEnabled)
            return;

        MultiCachedBuffer buffer = bufferRegistry.GetBuffer(view);
        buffer?.FlushBuffers();
    }
}

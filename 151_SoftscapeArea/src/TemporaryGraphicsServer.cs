/*
 * Identifies an external server for Revit's built-in temporary graphics handler service, using the
 * server id passed in at construction and fixed name, description and vendor strings.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using System;

internal sealed class TemporaryGraphicsServer : ITemporaryGraphicsHandler, IExternalServer
{
    private Guid serverId;

    public TemporaryGraphicsServer(Guid serverId)
    {
        this.serverId = serverId;
    }

    /// <summary>
    /// Clicks on temporary graphics reach this handler but trigger no action.
    /// </summary>
    public void OnClick(TemporaryGraphicsCommandData data)
    {
    }

    public string GetName()
    {
        return "SERVER_NAME";
    }

    public string GetDescription()
    {
        return "SERVER_DESCRIPTION";
    }

    public string GetVendorId()
    {
        return "VENDOR_ID";
    }

    public ExternalServiceId GetServiceId()
    {
        return ExternalServices.BuiltInExternalServices.TemporaryGraphicsHandlerService;
    }

    public Guid GetServerId()
    {
        return serverId;
    }
}

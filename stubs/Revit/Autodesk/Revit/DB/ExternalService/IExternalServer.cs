// Stand-in for the host (Revit API): a server of one of the host's external services.
using System;

namespace Autodesk.Revit.DB.ExternalService
{
    public interface IExternalServer
    {
        string GetDescription();

        string GetName();

        Guid GetServerId();

        ExternalServiceId GetServiceId();

        string GetVendorId();
    }
}

using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;

namespace WizardPickObjects.DirectContext.Management
{
    /// <summary>
    /// Adds a server to the host's DirectContext3D service and makes it active, or takes it out.
    /// </summary>
    internal static class DirectContext3dRegistration
    {
        public static void RegisterServer(IDirectContext3DServer server)
        {
            if (server is null || !(ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService) is MultiServerService service))
                return;
            service.AddServer(server);
            var activeServers = service.GetActiveServerIds();
            activeServers.Add(server.GetServerId());
            service.SetActiveServers(activeServers);
        }

        public static void UnregisterServer(IDirectContext3DServer server)
        {
            if (server is null || !(ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService) is MultiServerService service))
                return;
            var activeServers = service.GetActiveServerIds();
            activeServers.Remove(server.GetServerId());
            service.SetActiveServers(activeServers);
            service.RemoveServer(server.GetServerId());
        }
    }
}

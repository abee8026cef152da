/*
 * Keeps a local list of DirectContext3D servers in step with Revit's DirectContext3D service.
 * RegisterServer adds a server to both the list and the service and marks it active;
 * UnregisterServer removes it from the service and then from the list. Both methods ignore null
 * and rely on the local list to detect servers that were already added or never added.
 */
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using static Autodesk.Revit.DB.ExternalService.ExternalServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.DirectContext
{
    public static class DirectContext3dRegistration
    {
        private static List<IDirectContext3DServer> _directContext3DServers = new List<IDirectContext3DServer>();
        /// <summary>
        /// The setter turns null into an empty list, so the backing field is never null for the
        /// methods below.
        /// </summary>
        public static List<IDirectContext3DServer> DirectContext3DServers
        {
            get
            {
                if (_directContext3DServers == null)
                {
                    _directContext3DServers = new List<IDirectContext3DServer>();
                }
                return _directContext3DServers;
            }
            set
            {
                _directContext3DServers = value == null ? new List<IDirectContext3DServer>() : value;
            }
        }

        public static void RegisterServer(IDirectContext3DServer directContext3DServer)
        {
            if (directContext3DServer == null) { return; }
            // Duplicates are detected by reference, so registering the same object twice adds it
            // to the service only once.
            if (_directContext3DServers.Any(serv => serv == directContext3DServer)) { return; }

            _directContext3DServers.Add(directContext3DServer);

            ExternalService service = ExternalServiceRegistry.GetService(BuiltInExternalServices.DirectContext3DService);
            service.AddServer(directContext3DServer);
            var multiService = service as MultiServerService;
            // The new id is appended to the current active ids rather than replacing them, so
            // servers that are already active stay active.
            var ids = multiService.GetActiveServerIds().ToList();
            ids.Add(directContext3DServer.GetServerId());
            multiService.SetActiveServers(ids);
        }

        public static void UnregisterServer(IDirectContext3DServer directContext3DServer)
        {
            if (directContext3DServer == null) { return; }
            if (!_directContext3DServers.Any(serv => serv == directContext3DServer)) { return; }

            // If the service is not a MultiServerService, the method returns early and the server
            // stays in the local list.
            if ((ExternalServiceRegistry.GetService(BuiltInExternalServices.DirectContext3DService) is MultiServerService multiService) is false) { return; }

            // Searches the service's registered servers for the same object by reference; a
            // removal error is swallowed, and the local entry is dropped regardless.
            IExternalServer externalServer = multiService.GetRegisteredServerIds().Select(id => multiService.GetServer(id)).FirstOrDefault((server =>
            {
                IDirectContext3DServer directServer = server as IDirectContext3DServer;
                return directServer != null && directServer == directContext3DServer;
            }));
            if (externalServer != null)
            {
                try { multiService.RemoveServer(externalServer.GetServerId()); }
                catch (Exception) { }
            }
            _directContext3DServers.Remove(directContext3DServer);
        }
    }
}

// Stand-in for the host (Revit API): an external service: the servers registered with it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExternalService
{
    public class ExternalService
    {
        private readonly Dictionary<Guid, IExternalServer> _servers = new Dictionary<Guid, IExternalServer>();

        internal ExternalService(ExternalServiceId serviceId)
        {
            ServiceId = serviceId;
        }

        public void AddServer(IExternalServer server)
        {
            if (!server.GetServiceId().Equals(ServiceId))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The server does not serve this service.");
            _servers[server.GetServerId()] = server;
        }

        public IList<Guid> GetRegisteredServerIds() => _servers.Keys.ToList();

        public IExternalServer GetServer(Guid serverId) => _servers.TryGetValue(serverId, out var server) ? server : null;

        public bool IsRegisteredServerId(Guid serverId) => _servers.ContainsKey(serverId);

        public virtual void RemoveServer(Guid serverId) => _servers.Remove(serverId);

        public ExternalServiceId ServiceId { get; }
    }
}

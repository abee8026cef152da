// Stand-in for the host (Revit API): an external service that runs several active servers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExternalService
{
    public class MultiServerService : ExternalService
    {
        private List<Guid> _activeServerIds = new List<Guid>();

        internal MultiServerService(ExternalServiceId serviceId) : base(serviceId) { }

        public IList<Guid> GetActiveServerIds() => _activeServerIds.ToList();

        /// <summary>A removed server is no longer active either.</summary>
        public override void RemoveServer(Guid serverId)
        {
            base.RemoveServer(serverId);
            _activeServerIds.Remove(serverId);
        }

        public void SetActiveServers(IList<Guid> serverIds)
        {
            if (serverIds.Any(id => !IsRegisteredServerId(id)))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A server is not registered.");
            _activeServerIds = serverIds.Distinct().ToList();
        }
    }
}

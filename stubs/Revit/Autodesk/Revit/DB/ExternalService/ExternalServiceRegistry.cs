// Stand-in for the host (Revit API): the host's registry of external services.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExternalService
{
    public static class ExternalServiceRegistry
    {
        private static readonly Dictionary<ExternalServiceId, ExternalService> Services = new Dictionary<ExternalServiceId, ExternalService>
        {
            { ExternalServices.BuiltInExternalServices.DirectContext3DService, new MultiServerService(ExternalServices.BuiltInExternalServices.DirectContext3DService) },
            { ExternalServices.BuiltInExternalServices.TemporaryGraphicsHandlerService, new MultiServerService(ExternalServices.BuiltInExternalServices.TemporaryGraphicsHandlerService) }
        };

        public static ExternalService GetService(ExternalServiceId serviceId) => Services.TryGetValue(serviceId, out var service) ? service : null;
    }
}

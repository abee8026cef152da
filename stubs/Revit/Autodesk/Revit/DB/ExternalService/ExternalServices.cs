// Stand-in for the host (Revit API): the host's built-in external services.
using System;

namespace Autodesk.Revit.DB.ExternalService
{
    public static class ExternalServices
    {
        public static class BuiltInExternalServices
        {
            public static ExternalServiceId DirectContext3DService { get; } = new ExternalServiceId(new Guid("8f7aa5e6-8d6b-4a3b-9c40-0a3b6b9b1d31"));

            public static ExternalServiceId TemporaryGraphicsHandlerService { get; } = new ExternalServiceId(new Guid("3c1b7f0e-5a2d-4c8e-9f61-2d7e4b9a0c57"));
        }
    }
}

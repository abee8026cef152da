/*
 * Tracks DirectContext3D servers in a static list and adds them to or removes them from Revit's
 * DirectContext3D external service. Registration skips null and duplicate server ids, adds the
 * server, then appends its id to the active set. Unregistration only acts on servers in the list
 * and removes them from both the service and the list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RevitWPFConnector.Common.DirectContext
{
    public static class DirectContext3dRegistration
    {
			private static List<IDirectContext3DServer> directContext3DServers = new List<IDirectContext3DServer>();

			/// <summary>
			/// The getter never returns null, and assigning null resets it to an empty list.
			/// </summary>
			public static List<IDirectContext3DServer> DirectContext3DServers
			{
				get
				{
					if (directContext3DServers == null)
					{
						directContext3DServers = new List<IDirectContext3DServer>();
					}
					return directContext3DServers;
				}
				set
				{
					directContext3DServers = value ?? new List<IDirectContext3DServer>();
				}
			}

			public static void RegisterServer(IDirectContext3DServer directContext3DServer)
			{
				if (directContext3DServer == null) return;
				if (DirectContext3DServers.Any(x => x.GetServerId() == directContext3DServer.GetServerId())) return;
				DirectContext3DServers.Add(directContext3DServer);
				ExternalService service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);
				service.AddServer(directContext3DServer);
				var multiServerService = service as MultiServerService;
				// The existing active ids are kept and the new id is appended, so other servers
				// stay active.
				var allActiveServers = multiServerService.GetActiveServerIds().ToList();
				allActiveServers.Add(directContext3DServer.GetServerId());
				multiServerService.SetActiveServers(allActiveServers);
			}

			public static void UnregisterServer(IDirectContext3DServer directContext3DServer)
			{
				if (directContext3DServer == null) return;
			if (!DirectContext3DServers.Any(x => x.GetServerId() == directContext3DServer.GetServerId()))
				return;

			// If the service is not a multi-server service, the server stays in the local list.
			if (!(ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService) is MultiServerService multiServerService))
				return;
			// Looks up each registered id in the local list and keeps the entry whose id matches
			// the server being removed.
			IExternalServer externalServer = multiServerService.GetRegisteredServerIds()
				.Select(id => DirectContext3dRegistration.DirectContext3DServers.FirstOrDefault(i => i.GetServerId() == id))
				.FirstOrDefault<IExternalServer>(i => i != null && i.GetServerId() == directContext3DServer.GetServerId());
			if (externalServer != null)
			{
				// A failed removal is swallowed, and the server still leaves the local list below.
				try
				{
					multiServerService.RemoveServer(externalServer.GetServerId());
				}
				catch (Exception)
				{ }
			}

			DirectContext3DServers.Remove(directContext3DServer);
		}

	}
}

/*
 * Revit add-in entry point that creates a Manager with an empty list of type names at startup. It
 * registers three sets of handlers on it and unregisters them in the same order at shutdown.
 */
using Autodesk.Revit.UI;
using ObsoleteStoragesManager.ManagerNS;
using System.Collections.Generic;

namespace ObsoleteStoragesManager.TestExternalAppNS
{
    public class TestExternalApp : IExternalApplication
    {
        private Manager _manager;

        public Result OnStartup(UIControlledApplication application)
        {
            var eliminatedStoragesProxiesTypes = new List<string>()
            {
            };
            _manager = new Manager(eliminatedStoragesProxiesTypes);
            _manager.Register(application);
            _manager.Register_24(application);
            _manager.RegisterCleaner(application);
            return Result.Succeeded;
        }
        public Result OnShutdown(UIControlledApplication application)
        {
            // This uses the Manager created in OnStartup.
            _manager.UnRegister(application);
            _manager.UnRegister_24(application);
            _manager.UnRegisterCleaner(application);

            return Result.Succeeded;
        }
    }
}

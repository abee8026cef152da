/*
 * Add-in entry point. At startup it loads translations, registers the synchronisation manager and
 * leaves synchronisation switched off, and registers the updaters and failure messages. Only after
 * all of that does it fix the relative run order of four updaters. Shutdown unregisters the
 * synchronisation manager, the updaters and the detach message.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteRailing.Messages;
using PasteRailing.SynchronisationManagerNS;
using PasteRailing.Updaters;

namespace PasteRailing.ExtApp;

public class ExternalApplication : IExternalApplication
{
    public Result OnStartup(UIControlledApplication uiapplication)
    {
        TranslationLoader.LoadTranslator();
        SynchronisationManager.Register(uiapplication);
        // Synchronisation is switched off right after registration, so nothing syncs until
        // something else turns it on.
        SynchronisationManager.IsSynchronisationActive = false;

        RailingWallGeometryChangeUpdater.Initialise(uiapplication);
        InvalidRailingUpdater.RegisterUpdater(uiapplication);
        RailingGeometryChangeUpdater.Initialise(uiapplication);
        DisactivateUpdater.Initialise(uiapplication);

        DeleteAnnotationsMessage.Initialise();
        DetachRailingMessage.Initialise(uiapplication);
        RailingDetachUpdater.RegisterUpdater(uiapplication);

        RailingChangeTypeUpdater.Initialise(uiapplication);

        OverlayRailingsMessage.Initialise();

        // The order is set only after every updater involved has been registered.
        SetUpdatersExecutionOrder(uiapplication);

        return Result.Succeeded;
    }

    /// <summary>
    /// Each pair runs first-before-second, and each updater id is read from a fresh instance built
    /// with the active add-in id. The resulting chain: the wall-geometry updater runs before the
    /// invalid-railing updater and before the railing-geometry updater, and both of those run
    /// before DisactivateUpdater, which therefore runs last of the four.
    /// </summary>
    private void SetUpdatersExecutionOrder(UIControlledApplication application)
    {
        UpdaterRegistry.SetExecutionOrder(new RailingWallGeometryChangeUpdater(application.ActiveAddInId).GetUpdaterId(),
            new InvalidRailingUpdater(application.ActiveAddInId).GetUpdaterId());

        UpdaterRegistry.SetExecutionOrder(new RailingWallGeometryChangeUpdater(application.ActiveAddInId).GetUpdaterId(), new DisactivateUpdater(application.ActiveAddInId).GetUpdaterId());
        UpdaterRegistry.SetExecutionOrder(new InvalidRailingUpdater(application.ActiveAddInId).GetUpdaterId(), new DisactivateUpdater(application.ActiveAddInId).GetUpdaterId());

        UpdaterRegistry.SetExecutionOrder(new RailingWallGeometryChangeUpdater(application.ActiveAddInId).GetUpdaterId(), new RailingGeometryChangeUpdater(application.ActiveAddInId).GetUpdaterId());

        UpdaterRegistry.SetExecutionOrder(new RailingGeometryChangeUpdater(application.ActiveAddInId).GetUpdaterId(), new DisactivateUpdater(application.ActiveAddInId).GetUpdaterId());
    }

    public Result OnShutdown(UIControlledApplication uiapplication)
    {
        // Unregistration follows the same grouping as registration in OnStartup.
        SynchronisationManager.UnRegister(uiapplication);

        RailingWallGeometryChangeUpdater.Unregister(uiapplication);
        InvalidRailingUpdater.UnregisterUpdater(uiapplication);
        RailingGeometryChangeUpdater.Unregister(uiapplication);
        DisactivateUpdater.Unregister(uiapplication);

        DetachRailingMessage.Unregister(uiapplication);
        RailingDetachUpdater.UnregisterUpdater(uiapplication);

        RailingChangeTypeUpdater.Unregister(uiapplication);

        return Result.Succeeded;
    }
}

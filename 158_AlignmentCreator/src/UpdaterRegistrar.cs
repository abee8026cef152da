/*
 * Registers Revit dynamic model updaters that react to geometry changes of family instances. For
 * each updater in the list, it first unregisters any application-wide and document-scoped
 * registration, then registers the updater again, scoped to the document when that document is
 * valid. It then replaces the updater's triggers with a single FamilyInstance geometry trigger and
 * enables it. Every Revit call is wrapped, so a failure for one updater does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace AlignmentCreator; // the tool's own classes: other parts hold global classes of the same name

internal static class UpdaterRegistrar
{
    public static void RegisterUpdaters(Document document, Application application)
    {
        var updaters = new List<IUpdater>();

        foreach (var updater in updaters)
        {
            // Failures from unregistering are ignored, so a missing registration does not abort
            // the loop.
            try
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
            catch (Exception) { }

            if (document?.IsValidObject ?? false)
            {
                try
                {
                    UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId(), document);
                }
                catch (Exception) { }
            }
        }

        // Registered updaters are matched by name, so one still registered under the same name is
        // not registered again but does get its triggers reset.
        var registeredInfos = UpdaterRegistry.GetRegisteredUpdaterInfos().Where(info => updaters.Select(item => item.GetUpdaterName()).Contains(info.UpdaterName)).ToList();

        foreach (var updater in updaters)
        {
            try
            {
                var isRegistered = registeredInfos.Any(info => updater.GetUpdaterName().Equals(info.UpdaterName));

                if (!isRegistered)
                {

                    // Привязали свойства к документу.
                    if (document?.IsValidObject ?? false)
                        UpdaterRegistry.RegisterUpdater(updater, document);
                    else
                        UpdaterRegistry.RegisterUpdater(updater);
                }

                // Зарегистрали событие, а именно элменты изменений.
                var changeType = Element.GetChangeTypeGeometry();

                // Удалили предыдущие триггер, если они существуют.
                UpdaterRegistry.RemoveAllTriggers(updater.GetUpdaterId());



                // Удалили предыдущие триггер, если они существуют.
                if (document?.IsValidObject ?? false)
                    UpdaterRegistry.RemoveDocumentTriggers(updater.GetUpdaterId(), document);

                // Сформировали фильтры.
                var filter = new LogicalAndFilter((new[] { new ElementClassFilter(typeof(FamilyInstance)) }).Cast<ElementFilter>().ToList());
                // A valid document scopes the trigger to that document; otherwise the trigger
                // applies application-wide, matching how the updater was registered.
                if (document?.IsValidObject ?? false)
                    UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), document, filter, changeType);
                else
                    UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, changeType);

                // Enabling comes after the triggers are in place.
                UpdaterRegistry.EnableUpdater(updater.GetUpdaterId());

            }
            catch (Exception) { }
        }

    }

    public static void RefreshUpdaters(Document document) { }
}

/*
 * Registers a Revit updater that fires on any change to elements passing the model query factory's
 * sketch-projection-lines filter. Register builds SectionPropertyLineChangeUpdaterImpl, registers
 * it as optional and adds the trigger; Unregister removes it by id and must follow Register.
 * Execute returns at once during a synchronise-with-central and otherwise records the document.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitSectionPropertyLines.Entities.Model;
using RevitSectionPropertyLines.Entities.SynchronisationManagerNS;
using RevitSectionPropertyLines.IoC;

namespace RevitSectionPropertyLines.Entities.Updaters.UpdatersEntities
{
    public class SectionPropertyLineChangeUpdater : IRevitUpdater
    {
        private IUpdater? updater;

        public SectionPropertyLineChangeUpdater()
        {
        }

        public void Register(UIControlledApplication uiControlledApplication)
        {
            updater = new SectionPropertyLineChangeUpdaterImpl(uiControlledApplication);

            UpdaterRegistry.RegisterUpdater(updater, true);

            // Watches the projected sketch lines rather than property lines, the same filter the
            // projected-sketch updater queries.
            var elementFilter = IoCContainer.MainResolve<IModelQueryFactory>()
                .CreatePropertyLineSketchProjectionLinesFilter();
            var changeType = Element.GetChangeTypeAny();

            UpdaterRegistry.AddTrigger(
                updater.GetUpdaterId(),
                elementFilter,
                changeType);
        }

        public void Unregister()
        {
            UpdaterRegistry.UnregisterUpdater(updater!.GetUpdaterId());
        }

        private sealed class SectionPropertyLineChangeUpdaterImpl : IUpdater
        {
            /// <summary>
            /// Fixed GUID keeps this updater's id the same between sessions.
            /// </summary>
            private Guid guid = new("acd78b37-ad3b-4f95-b27c-b6c98977df95");
            private UpdaterId? updaterId;

            private Document? doc;

            public SectionPropertyLineChangeUpdaterImpl(UIControlledApplication app)
            {
                // ActiveAddInId ties the id to the add-in that registers it.
                updaterId = new UpdaterId(app.ActiveAddInId, guid);
            }

            public void Execute(UpdaterData data)
            {
                // During a synchronise-with-central the document is not recorded.
                if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
                {
                    return;
                }

                doc = data.GetDocument();
            }

            public UpdaterId GetUpdaterId()
            {
                return updaterId!;
            }

            public ChangePriority GetChangePriority()
            {
                // Annotations priority, like the projected-sketch updater.
                return ChangePriority.Annotations;
            }

            public string GetUpdaterName()
            {
                return "Fire property lines section projection sketch line change updater.";
            }

            public string GetAdditionalInformation()
            {
                return "Moves the projection lines when the underlying sketch line is changed.";
            }
        }
    }
}

using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.Events.CheckRailingTypeInCurbEventNS;
using PasteCurb.IoC;

namespace PasteCurb.Updaters.CurbUpdaters
{
    /// <summary>
    /// Watches the type of each curb: a curb whose type differs from the one stored on it is handed to the
    /// railing type check.
    /// </summary>
    public class CurbChangeTypeUpdater : IRevitUpdater
    {
        private readonly UpdaterId _updaterId;
        private readonly Guid _guid = new Guid("867A67DA-3AAC-4D4A-B2EE-E4AF06F0F8A0");

        public CurbChangeTypeUpdater(AddInId addInId)
        {
            _updaterId = new UpdaterId(addInId, _guid);
        }

        public ElementFilter Filter => FiltersFactory.CurbFilter;

        public ChangeType ChangeType => Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.ELEM_TYPE_PARAM));

        public void Execute(UpdaterData data)
        {
            if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
                return;

            var document = data.GetDocument();
            if (data.GetModifiedElementIds().Select(document.GetElement).All(StorageRailingTypeIdToCurb.IsSame))
                return;

            CheckRailingTypeInCurbEvent.Raise(data);
        }

        public static void Register(UIControlledApplication application)
        {
            RevitUpdaterRegister.Register(new CurbChangeTypeUpdater(application.ActiveAddInId));
        }

        public UpdaterId GetUpdaterId() => _updaterId;

        public ChangePriority GetChangePriority() => ChangePriority.FloorsRoofsStructuralWalls;

        public string GetUpdaterName() => "Curb Change Type Updater";

        public string GetAdditionalInformation() =>
            IoCContainer.MainResolve<ILocalizationService>().Translate2(MultiLangKey.ChangeCurbsName);
    }
}

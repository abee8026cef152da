using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.IoC;

namespace PasteCurb.Updaters.CurbUpdaters
{
    /// <summary>
    /// Watches new curbs: a copy of a curb carries the original's mark, which no longer matches it, and
    /// loses the curb data so it is not taken for the original.
    /// </summary>
    public class CurbCreateUpdater : IRevitUpdater
    {
        private readonly UpdaterId _updaterId;
        private readonly Guid _guid = new Guid("A73D74F0-9EC4-495D-90FC-16E402508878");
        private readonly IStoragesClearer _storagesClearer = new StoragesClearer();

        public CurbCreateUpdater(AddInId addInId)
        {
            _updaterId = new UpdaterId(addInId, _guid);
        }

        public ElementFilter Filter => FiltersFactory.CurbFilter;

        public ChangeType ChangeType => Element.GetChangeTypeElementAddition();

        public void Execute(UpdaterData data)
        {
            if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
                return;

            var document = data.GetDocument();
            data.GetAddedElementIds()
                .Select(document.GetElement)
                .Where(StorageMarkCurbV2.IsChanged)
                .ToList()
                .ForEach(_storagesClearer.ClearRailing);
        }

        public static void Register(UIControlledApplication application)
        {
            RevitUpdaterRegister.Register(new CurbCreateUpdater(application.ActiveAddInId));
        }

        public UpdaterId GetUpdaterId() => _updaterId;

        public ChangePriority GetChangePriority() => ChangePriority.FloorsRoofsStructuralWalls;

        public string GetUpdaterName() => "Curb Create Updater";

        public string GetAdditionalInformation() =>
            IoCContainer.MainResolve<ILocalizationService>().Translate2(MultiLangKey.RebuildsCurbsName);
    }
}

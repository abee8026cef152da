/*
 * Wraps a Revit dynamic updater that fires when elements matching the link-element filter are
 * deleted. The wrapper registers it with that deletion trigger, unregisters it, and switches its
 * IsEnabled flag. When it fires while enabled and no central synchronization is running, it stores
 * the changed document as the main document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.FiltersFactoryNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.SynchronisationManagerNS;
using InsertCivilData.IoC;
using System;
using Message = RhinoImport.Translation.Dictionary;

namespace InsertCivilData.Entities.Updaters.RevitUpdaters.UpdatersEntities
{
    internal class LinkElementDeleteUpdater : IRevitUpdater
    {
        #region Updater instance

        private class LinkElementDeleteUpdaterInstance : IUpdater
        {
            #region Guid generation

            /// <summary>
            /// A new Guid is built on each read, but from the same constant string, so the updater
            /// id stays the same across calls.
            /// </summary>
            private Guid _guid { get { return new(Constants.LinkElementDeleteUpdater); } }

            #endregion

            #region Parameters

            /// <summary>
            /// Combines the add-in id with the fixed GUID; registration, triggers and
            /// unregistration all look the updater up by this id.
            /// </summary>
            private UpdaterId _updaterId;

            /// <summary>
            /// Starts false, so the updater does nothing after registration until Enable is called.
            /// </summary>
            public bool IsEnabled { get; set; }
            #endregion

            #region Initialization

            public LinkElementDeleteUpdaterInstance(UIControlledApplication uiControlledApplication)
            {
                _updaterId = new UpdaterId(uiControlledApplication.ActiveAddInId, _guid);
            }
            #endregion

            #region Iupdater implementation

            /// <summary>
            /// Skips work while a sync with central is running or while disabled; otherwise it only
            /// stores the document.
            /// </summary>
            public void Execute(UpdaterData data)
            {
                var isSynchronising = IoCContainer.ResolveMain<ISynchronisationManager>().IsSynchronising;
                if (isSynchronising)
                {
                    return;
                }

                var isValueNotEnabled = !IsEnabled;
                if (isValueNotEnabled)
                {
                    return;
                }

                IoCContainer.ResolveMain<IMainRevitEntities>().Document = data.GetDocument();
            }

            public UpdaterId GetUpdaterId()
            {
                return _updaterId;
            }
            /// <summary>
            /// Views priority places this updater among those Revit runs for view-related changes.
            /// </summary>
            public ChangePriority GetChangePriority()
            {
                return ChangePriority.Views;
            }

            public string GetUpdaterName()
            {
                return Constants.LinkElementDeleterUpdaterName;
            }

            public string GetAdditionalInformation()
            {
                return Message.additionalInfo;
            }
            #endregion
        }
        #endregion

        private LinkElementDeleteUpdaterInstance _updater;

        #region Initialization

        public LinkElementDeleteUpdater(UIControlledApplication uiControlledApplication)
        {
            _updater = new LinkElementDeleteUpdaterInstance(uiControlledApplication);
        }
        #endregion

        #region IRevitUpdater

        /// <summary>
        /// The true argument registers the updater as optional, then the trigger limits it to
        /// deletions of elements passing the link-element filter.
        /// </summary>
        public void Register()
        {
            // The field is set in the constructor, so these null checks only guard against later
            // changes.
            var isValueNull = _updater is null;
            if (isValueNull)
            {
                return;
            }

            UpdaterRegistry.RegisterUpdater(_updater, true);
            var filter = IoCContainer.ResolveMain<IFiltersFactory>().LinkElementFilter;
            UpdaterRegistry.AddTrigger(_updater.GetUpdaterId(), filter, Element.GetChangeTypeElementDeletion());
        }

        public void Unregister()
        {
            var isValueNull = _updater is null;
            if (isValueNull)
            {
                return;
            }

            UpdaterRegistry.UnregisterUpdater(_updater.GetUpdaterId());
        }

        public void Enable()
        {
            var isValueNull = _updater is null;
            if (isValueNull)
            {
                return;
            }

            _updater.IsEnabled = true;
        }

        public void Disable()
        {
            var isValueNull = _updater is null;
            if (isValueNull)
            {
                return;
            }

            _updater.IsEnabled = false;
        }
        #endregion
    }
}

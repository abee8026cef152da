/*
 * Base class for Revit dynamic model updaters. It builds the updater id from the add-in id and a
 * Guid supplied by the subclass, and registers the updater with one trigger. Subclasses set the
 * element filter and change type in their constructors, and Register reads them, so Register must
 * follow construction. Subclasses check IsEnabled and IsInSynchMode to decide whether to act.
 * IsInSynchMode asks the synchronisation manager resolved from the container.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SynchronisationManagerNS;

namespace UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities
{
    internal abstract class RevitUpdater : IUpdater
    {
        protected readonly UpdaterId _updaterId;
        protected ElementFilter _filter;
        protected ChangeType _changeType;
        protected bool _isEnabled;

        protected abstract Guid Guid { get; }
        public abstract UpdaterGroup Group { get; }
        public abstract UpdaterType Type { get; }

        public abstract void Execute(UpdaterData data);
        public abstract ChangePriority GetChangePriority();
        public abstract string GetAdditionalInformation();

        public RevitUpdater(UIControlledApplication uiControlledApplication)
        {
            // Guid is the subclass override, and it is read here before the subclass constructor
            // body runs, so it must not depend on subclass fields.
            _updaterId = new UpdaterId(uiControlledApplication.ActiveAddInId, Guid);
        }

        public void Register()
        {
            UpdaterRegistry.RegisterUpdater(this, isOptional: true);
            UpdaterRegistry.AddTrigger(_updaterId, _filter, _changeType);
        }

        public void Unregister()
        {
            UpdaterRegistry.UnregisterUpdater(_updaterId);
        }

        public UpdaterId GetUpdaterId() { return _updaterId; }

        public virtual string GetUpdaterName() { return FrameworkServices.Localization.MultiLanguageManager.Resolve(8945); }

        protected bool IsEnabled() { return _isEnabled; }
        public virtual void SetIsEnabled(bool value) { _isEnabled = value; }

        protected bool IsInSynchMode()
        {
            ISynchronisationManager synchronisationManager = IoCContainer.ResolveMain<ISynchronisationManager>();
            return synchronisationManager.IsInSynchronisationMode();
        }
    }
}

/*
 * Records the id of a toposolid added to the model while the tool is in synchronisation mode and
 * this updater is enabled, so callers can read it through GetCreatedElementId. The trigger is any
 * Toposolid addition, and each Execute that passes its guards overwrites the stored id. Disabling
 * the updater resets the stored id to InvalidElementId.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using Autodesk.Revit.DB.Events;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SynchronisationManagerNS;

namespace UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities
{
    internal class SketchIntermediateToposolidCreationUpdater : RevitUpdater
    {
        /// <summary>
        /// Null until an Execute passes its guards or SetIsEnabled(false) runs; after either, it is
        /// never set to null again.
        /// </summary>
        ElementId _createdElementId;

        public SketchIntermediateToposolidCreationUpdater(UIControlledApplication uiControlledApplication)
            : base(uiControlledApplication)
        {
            _filter = new ElementClassFilter(typeof(Toposolid));
            _changeType = Element.GetChangeTypeElementAddition();
        }

        protected override Guid Guid
        {
            get
            {
                return new Guid(FrameworkServices.Localization.MultiLanguageManager.Resolve(8933));
            }
        }

        public override UpdaterGroup Group
        {
            get
            {
                return UpdaterGroup.CADModification;
            }
        }
        public override UpdaterType Type
        {
            get
            {
                return UpdaterType.SketchIntermediateToposolidCreationUpdater;
            }
        }
        public override void Execute(UpdaterData data)
        {
            // Both guards leave the stored id untouched, so a value from an earlier run can
            // persist.
            if (!IsInSynchMode()) { return; }
            if (!IsEnabled()) { return; }

            // Only the first added id is kept, so if two toposolids are added in one transaction,
            // the second is dropped.
            _createdElementId = data.GetAddedElementIds().FirstOrDefault();
            if (_createdElementId == null) { _createdElementId = ElementId.InvalidElementId; }
        }

        public override ChangePriority GetChangePriority()
        {
            return ChangePriority.MEPAccessories;
        }

        public override string GetAdditionalInformation()
        {
            return FrameworkServices.Localization.MultiLanguageManager.Resolve(9035);
        }

        public ElementId GetCreatedElementId()
        {
            return _createdElementId;
        }

        public override void SetIsEnabled(bool value)
        {
            base.SetIsEnabled(value);
            if (value == false)
            {
                _createdElementId = ElementId.InvalidElementId;
            }
        }
    }
}

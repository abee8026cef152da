/*
 * Keeps the IDs of the toposolids changed in the latest document change that triggered this
 * updater, so that other code can read them back afterwards. The constructor watches Toposolid
 * elements for any change type. Execute stores the IDs unless the base class reports sync mode or
 * the updater is disabled, and GetChangedIds returns what was stored.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities
{
    internal class CheckShaftAffectedElementsUpdater : RevitUpdater, ICheckShaftAffectedElementsUpdater
    {
        public CheckShaftAffectedElementsUpdater(UIControlledApplication uiControlledApplication) : base(uiControlledApplication)
        {
            _filter = new ElementClassFilter(typeof(Toposolid));
            _changeType = Element.GetChangeTypeAny();
            _modifiedElementIds = new List<ElementId>();
        }

        protected override Guid Guid => new Guid("86F83A85-9F6E-476F-9141-7289905EC9D7");

        IList<ElementId> _modifiedElementIds;

        public override UpdaterGroup Group => UpdaterGroup.PluginHandlePlugin;

        public override UpdaterType Type => UpdaterType.CheckShaftAffectedElementsUpdater;
        
        public override void Execute(UpdaterData data)
        {
            if (IsInSynchMode())
            {
                return;
            }

            if (!IsEnabled())
            {
                return;
            }

            // This replaces the list instead of adding to it, so IDs from earlier triggers are
            // dropped. Before the first trigger, the list is empty.
            _modifiedElementIds = data.GetModifiedElementIds().ToList();
        }

        public override ChangePriority GetChangePriority()
        {
            return ChangePriority.GraphicsElements;
        }

        public override string GetAdditionalInformation()
        {
            return "Shaft deleted elements updater";
        }

        public IList<ElementId> GetChangedIds()
        {
            return _modifiedElementIds;
        }
    }
}

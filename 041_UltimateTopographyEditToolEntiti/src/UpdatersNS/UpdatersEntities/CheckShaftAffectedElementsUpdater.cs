/*
 * Records which Toposolid elements were modified in the most recent transaction that triggered it,
 * so a caller can read them later through GetChangedIds. The constructor sets the base class's
 * filter and change type, so any change to a Toposolid fires Execute. Execute returns early while
 * in sync mode or when disabled, and otherwise replaces the stored list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities
{
    internal class CheckShaftAffectedElementsUpdater : RevitUpdater, ICheckShaftAffectedElementsUpdater
    {
        /// <summary>
        /// Each qualifying Execute replaces this list rather than adding to it, and a skipped
        /// Execute leaves the previous list in place.
        /// </summary>
        private IList<ElementId> _modifiedElementIds;
        
        public CheckShaftAffectedElementsUpdater(UIControlledApplication uiControlledApplication) 
            : base(uiControlledApplication)
        {
            _filter = new ElementClassFilter(typeof(Toposolid));
            _changeType = Element.GetChangeTypeAny();
            _modifiedElementIds = new List<ElementId>();
        }

        protected override Guid Guid => new Guid(Resources.CheckShaftAffectedElementsGuid);
        public override Common.EnumsNS.UpdaterGroup Group => Common.EnumsNS.UpdaterGroup.PluginHandledPlugins;
        public override Common.EnumsNS.UpdaterType Type => Common.EnumsNS.UpdaterType.CheckShaftAffectedElementsUpdater;
        public override void Execute(UpdaterData data)
        {
            if (IsInSynchMode())
                return;
            if(!IsEnabled())
                return;
            
            _modifiedElementIds = data.GetModifiedElementIds().ToList();
        }
        
        public override ChangePriority GetChangePriority()
        {
            return ChangePriority.Toposolids;
        }
        
        public override string GetAdditionalInformation()
        {
            return Resources.ModelUpdaterExecuteDescription;
        }
        
        /// <summary>
        /// Returns the stored list itself, so callers see the ids from the last recorded run.
        /// </summary>
        public IList<ElementId> GetChangedIds()
        {
            return _modifiedElementIds;
        }
    }
}

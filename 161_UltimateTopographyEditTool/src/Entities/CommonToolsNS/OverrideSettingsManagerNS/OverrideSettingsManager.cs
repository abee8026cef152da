/*
 * Saves, for a topography element and each element it reports as dependent, the graphic overrides
 * that element has in every view that allows overrides, and later writes them back.
 * SetTopoForSettings must run first, because it creates the dictionary the other two methods read.
 * SubstituteInOverrideSettingsDictionary moves an entry to a new id when an element has been
 * replaced, so RestoreOverrideSettings applies the saved settings to the replacement.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS
{
    internal class OverrideSettingsManager : IOverrideSettingsManager
    {
        private Document _doc;

        /// <summary>
        /// Outer key is the element id, inner key is the view id, and the value is the override
        /// captured for that element in that view.
        /// </summary>
        private Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> _elementToViewOverrideSettings;

        public void SetTopoForSettings(ITopoElement topo)
        {
            // The dictionary is reset before the validity check, so an invalid topo leaves an
            // empty snapshot and a later restore does nothing.
            _elementToViewOverrideSettings = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();
            if (!topo.IsElemValid())
            {
                return;
            }

            _doc = topo.Document;
            var views = GetAllViewsWithOverRideSettings();
            var elemIds = topo.GetDependentIds();
            elemIds.Add(topo.Id);
            _elementToViewOverrideSettings = CreateOverrideSettingsDictionary(views, elemIds);
        }

        private Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> CreateOverrideSettingsDictionary(
            IList<View> views,
            IList<ElementId> elemIds)
        {
            var dict = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();
            foreach (var elemId in elemIds)
            {
                var viewToSettings = new Dictionary<ElementId, OverrideGraphicSettings>();
                foreach (var view in views)
                {
                    if (view.AreGraphicsOverridesAllowed())
                    {
                        var settings = view.GetElementOverrides(elemId);
                        viewToSettings.Add(view.Id, settings);
                    }
                }

                dict.Add(elemId, viewToSettings);
            }

            return dict;
        }

        private IList<View> GetAllViewsWithOverRideSettings()
        {
            return new FilteredElementCollector(_doc).OfClass(typeof(View))
                                                     .Cast<View>()
                                                     .Where(x => x.AreGraphicsOverridesAllowed())
                                                     .ToList();
        }

        public void SubstituteInOverrideSettingsDictionary(ElementId sourceId, ElementId newId)
        {
            if (!_elementToViewOverrideSettings.ContainsKey(sourceId))
            {
                return;
            }

            var overrideSetting = _elementToViewOverrideSettings[sourceId];
            _elementToViewOverrideSettings.Remove(sourceId);
            // Add throws ArgumentException if newId already has an entry, and by then the source
            // entry has already been removed.
            _elementToViewOverrideSettings.Add(newId, overrideSetting);
        }

        public void RestoreOverrideSettings()
        {
            ElementId viewId = null;
            View view = null;
            foreach (var pair in _elementToViewOverrideSettings)
            {
                foreach (var elemIdToOverrideSettings in pair.Value)
                {
                    viewId = elemIdToOverrideSettings.Key;
                    // A view deleted since the snapshot comes back null, or not as a View, and is
                    // skipped instead of stopping the restore.
                    view = _doc.GetElement(viewId) as View;
                    if (view != null)
                    {
                        if (view.AreGraphicsOverridesAllowed())
                        {
                            // Revit requires an open transaction to change overrides, so the
                            // caller must start one before calling this method.
                            view.SetElementOverrides(pair.Key, elemIdToOverrideSettings.Value);
                        }
                    }
                }
            }
        }
    }
}

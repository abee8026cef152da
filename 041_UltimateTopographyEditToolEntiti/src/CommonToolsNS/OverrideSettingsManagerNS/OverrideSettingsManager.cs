/*
 * Saves the per-view graphic overrides of a topo element and its dependent elements, lets callers
 * move saved overrides to new element ids, and later reapplies them. SetTopoForSettings must run
 * first. It resets the map, fills it by element id and then by view id, and stores the document
 * that RestoreOverrideSettings uses to look views up again. SubstituteInOverrideSettingsDictionary
 * moves a saved entry to a new id, so that restoring targets the replacement element instead of
 * the old one.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS
{
    internal class OverrideSettingsManager : IOverrideSettingsManager
    {
        private Document? _doc;
        private Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> _elementToViewOverrideSettings;

        public void SetTopoForSettings(ITopoElement topo)
        {
            IList<View> views = null;
            IList<ElementId> ids = null;
            // The map is reset before the validity check, so an invalid topo leaves it empty and a
            // later restore applies nothing.
            _elementToViewOverrideSettings = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();

            if (!topo.IsElemValid())
                return;
            
            _doc = topo.Document;

            ids = topo.GetDependentIds();
            // The topo's own id is appended to its dependent ids, so its overrides are captured
            // along with theirs.
            ids.Add(topo.Id);
            views = GetAllViewsWithOverRideSettings();
            _elementToViewOverrideSettings = CreateOverrideSettingsDictionary(views, ids);
        }

        private Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> CreateOverrideSettingsDictionary(IList<View> views, IList<ElementId> elemIds)
        {
            Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> overrides = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();

            foreach (var id in elemIds)
            {
                Dictionary<ElementId, OverrideGraphicSettings> viewOveridesPairs = new Dictionary<ElementId, OverrideGraphicSettings>();

                foreach (var view in views)
                {
                    if(view.AreGraphicsOverridesAllowed())
                    {
                        var element = view.GetElementOverrides(id);

                        viewOveridesPairs.Add(view.Id, element);

                    }
                }

                // If the same element id appears twice in elemIds, Dictionary.Add throws an
                // ArgumentException.
                overrides.Add(id, viewOveridesPairs);
            }

            return overrides;
        }

        private IList<View> GetAllViewsWithOverRideSettings()
        {
            return new FilteredElementCollector(_doc)
                .OfClass(typeof(View))
                .Cast<View>()
                .Where(x => x.AreGraphicsOverridesAllowed())
                .ToList();
        }

        public void SubstituteInOverrideSettingsDictionary(ElementId sourceId, ElementId newId)
        {
            // Unknown source ids are ignored; if newId is already a key, Add throws an
            // ArgumentException.
            if (!_elementToViewOverrideSettings.ContainsKey(sourceId))
                return;

            var overrides = _elementToViewOverrideSettings[sourceId];

            _elementToViewOverrideSettings.Remove(sourceId);
            _elementToViewOverrideSettings.Add(newId, overrides);
        }

        public void RestoreOverrideSettings()
        {
            ElementId? viewId = null;
            View? view = null;

            foreach(var elemIdViewOverridesPair in _elementToViewOverrideSettings)
            {
                var elemId = elemIdViewOverridesPair.Key;
                
                foreach(var viewIdOverridePair in elemIdViewOverridesPair.Value)
                {
                    viewId = viewIdOverridePair.Key;
                    // A view that no longer exists in the document comes back null and is skipped.
                    view = _doc.GetElement(viewId) as View;

                    if (view == null)
                        continue;

                    // Overrides are only written to views that currently allow graphic overrides.
                    if (view.AreGraphicsOverridesAllowed())
                    {
                        view.SetElementOverrides(elemId, viewIdOverridePair.Value);
                    }
                }
            }
        }
    }
}

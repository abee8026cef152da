/*
 * Pairs an edit mode with a captured topography snapshot as a named state, and keeps a static
 * holder for the topography element being edited. Each state gets a fresh lowercase GUID string as
 * its Id and a display name derived from its mode. TopoContainer's getters look the element up in
 * GlobalSettings.Document through MarkStorage.StorageFilter, matching by runtime type name. Its
 * setters refresh PluginSettings.ModifyTopographyCommandIsValid, so assigning an element also
 * updates that flag.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;
using ModifyTopography.Storages;

namespace ModifyTopography.Common.Entities.ModifyTopographyEntities
{
    class ModifyTopographyState
    {
        public string Id = string.Empty;
        public EditMode EditMode = EditMode.None;
        public string StateName = string.Empty;
        public TopoElementMT TopoElementMT = null;

        // Ctor
        public ModifyTopographyState(EditMode editMode, TopoElementMT topoElementMT)
        {
            // The name is resolved once here, so later changes to EditMode leave StateName as it
            // was.
            this.StateName = GetEditModeName(editMode);
            this.Id = Guid.NewGuid().ToString().ToLower();
            this.EditMode = editMode;
            this.TopoElementMT = topoElementMT;
        }

        private string GetEditModeName(EditMode editMode)
        {
            string result = string.Empty;
            // None is the only mode with a fixed, untranslated name; Sculpturing uses the
            // shape-by-point message key, and any value not listed yields an empty name.
            switch (editMode)
            {
                case EditMode.None:
                    result = "None";
                    break;
                case EditMode.Smoothing:
                    result = MLService.Translate("msgSmoothing");
                    break;
                case EditMode.Inflation:
                    result = MLService.Translate("msgInflation");
                    break;
                case EditMode.MeshControl:
                    result = MLService.Translate("msgMeshControl");
                    break;
                case EditMode.Sculpturing:
                    result = MLService.Translate("msgShapeByPoint");
                    break;
            }

            return result;
        }
    }

    static class TopoContainer
    {
        public static TopographySurface OriginalTopographySurface;
        private static TopographySurface _topographySurface;

        public static TopographySurface TopographySurface 
        { 
            get 
            {
                // The document is queried again only when nothing is cached or the cached element
                // is no longer valid; comparing with != true treats a null cache as invalid.
                if (_topographySurface?.IsValidObject != true)
                {
                    // Matches by runtime type name rather than by class and takes the first
                    // element that passes the storage filter, giving null when none matches.
                    _topographySurface = new FilteredElementCollector(GlobalSettings.Document)
                                                .WherePasses(MarkStorage.StorageFilter)
                                                .FirstOrDefault(x => x.GetType().Name.Equals("TopographySurface")) as TopographySurface;
                }
                
                return _topographySurface;
            }

            set
            {
                _topographySurface = value;
                // The command is valid only while a primary window exists and the assigned surface
                // is non-null and still valid.
                PluginSettings.ModifyTopographyCommandIsValid = PluginSettings.PrimaryWindow != null && _topographySurface != null && _topographySurface.IsValidObject;
            }
        }




        public static ElementId OriginalTopographySurfaceId;
        public static ElementId OriginalTopoSolidId;
        private static Element _toposolid;
        public static Element Toposolid
        {
            get
            {
                
                // This getter ignores the cached field and queries the document on every read, so
                // a value assigned through the setter is replaced by the lookup result on the next
                // get.
                _toposolid = new FilteredElementCollector(GlobalSettings.Document)
                                                            .WherePasses(MarkStorage.StorageFilter)
                                                            .FirstOrDefault(x => x.GetType().Name.Equals("Toposolid"));
                          
                return _toposolid;
            }

            set
            {
                _toposolid = value;
                // Here validity depends only on the primary window; the assigned value is not
                // checked.
                PluginSettings.ModifyTopographyCommandIsValid = PluginSettings.PrimaryWindow != null;
            }
        }
    }
}

using Autodesk.Revit.DB;
using System.Collections.Generic;
using WalEditorAdvanced.FamilyWork;

namespace WalEditorAdvanced.StorageWork
{
    /// <summary>
    /// Saves a given list of walls or wall to the family instance. 
    /// Or save element id to the wall
    /// </summary>
    internal class WallStorageSaver
    {
        public WallStorageSaver() { }
        /// <summary>
        /// Saves the instance id to the storage of every given wall
        /// </summary>
        public static void SaveInstanceData(List<Wall> lw, ElementId ids, ISolidLocation l)
        {
            lw.ForEach(x => SaveInstanceData(x, ids, l));
        }
        /// <summary>
        /// Saves the instance id to the wall storage
        /// </summary>
        public static void SaveInstanceData(Wall w, ElementId ids, ISolidLocation l)
        {
            // A Wall selects the Wll schema, so the location's InstanceId must name a field in
            // that schema.
            ElementStorage storage = new ElementStorage(w);
            // Stores a single ElementId, so the field's name must carry the iElementId suffix; the
            // Wll instance fields carry the array suffix, so they need the list overload instead.
            storage.Save<ElementId>(l.InstanceId, ids);
        }

        /// <summary>
        /// Array form, for fields with the iArrayElementId suffix such as the Wll top and bottom
        /// instance fields.
        /// </summary>
        public static void SaveInstanceData(Wall w, IList<ElementId> ids, ISolidLocation l)
        {
            ElementStorage storage = new ElementStorage(w);

            storage.Save<IList<ElementId>>(l.InstanceId, ids);
        }



    }
}

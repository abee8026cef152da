using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.FamilyWork;

namespace WalEditorAdvanced.StorageWork
{
    /// <summary>
    /// Saves a given list of walls or wall to the family instance. 
    /// Or save element id to the wall
    /// </summary>
    internal static class InstanceStorageSaver
    {
        /// <summary>
        /// Applies the single-wall overload to each wall in order, so each wall's position in the
        /// stored list depends on the walls saved before it.
        /// </summary>
        public static void SaveWallDataToFilledStorage(List<Wall> walls, FamilyInstance instance, ISolidLocation location)
        {
            walls.ForEach(x => SaveWallDataToFilledStorage(x, instance, location));
        }
        /// <summary>
        /// Saves data to the instance family storage
        /// In this case instance has data and need to manipulate it
        /// </summary>
        public static void SaveWallDataToFilledStorage(Wall w, FamilyInstance instance, ISolidLocation location)
        {
            List<string> list = new List<string>();
            ElementStorage storage = new ElementStorage(instance, location.Name);

            // An instance with no entity for this schema yet gets a fresh list holding only this
            // wall.
            if (storage.noStorageToRead)
            {
                SaveWallDataToEmptyStorage(w, instance);
                return;
            }
            Document doc = w.Document;
            list = new List<string>();
            // The stored ids come back as one "@"-separated string and are split back into
            // strings here; an empty field yields an empty list.
            list = Fn.ToListOfString(storage.Read(SFN.FI.wallIds), '@').Trim();
            if (list.Count == 0)
            {
                SaveWallDataToEmptyStorage(w, instance);
                return;
            }
            // A wall already in the list is not added again; the list is still written back
            // unchanged.
            if (!list.Contains(w.Id.ToString()))
            {
                // Only the first stored wall is compared with the new one, using the tolerance
                // argument 3.
                Fn.TouchPlaceValue s = Fn.TouchPlace(Fn.ToiCurve(Fn.ToWall(Fn.ToElement(list[0], doc))), Fn.ToiCurve(w), 3);
                // A wall that does not touch the first wall is appended at the end.
                if (s == Fn.TouchPlaceValue.non) list.Add(w.Id.ToString());
                else if (list.Count == 1)
                {
                    // With a single stored wall, a wall touching its start or overlapping it goes
                    // in front and any other touch goes after it, so the list follows the wall
                    // chain. With two or more stored walls, any touching wall goes in front.
                    if (s == Fn.TouchPlaceValue.start || s == Fn.TouchPlaceValue.overlap) list.Insert(0, w.Id.ToString());
                    else list.Add(w.Id.ToString());
                }
                else list.Insert(0, w.Id.ToString());
            }
            // The strings are turned back into ElementIds because the field is an array of
            // ElementId.
            var e = list.Select(x => Fn.ToElementId(x)).ToList();
            storage.Save<IList<ElementId>>(SFN.FI.wallIds, e);
        }
        /// <summary>
        /// Saves data to the storages of the given family instances
        /// In this case instances have data and need to manipulate it
        /// </summary>
        public static void SaveWallDataToFilledStorage(Wall w, List<FamilyInstance> instances, ISolidLocation location)
        {
            // An empty instance list writes nothing.
            if (!instances.Any()) return;
            List<string> list = new List<string>();
            // Each instance keeps its own list, so the same wall can end up in a different
            // position in each one.
            for (int i = 0; i < instances.Count; i++)
            {
                ElementStorage storage = new ElementStorage(instances[i], location.Name);

                if (storage.noStorageToRead)
                {
                    SaveWallDataToEmptyStorage(w, instances[i]);
                    continue;
                }
                Document doc = w.Document;
                list = new List<string>();
                list = Fn.ToListOfString(storage.Read(SFN.FI.wallIds), '@').Trim();
                if (list.Count == 0)
                {
                    SaveWallDataToEmptyStorage(w, instances[i]);
                    continue;
                }
                if (!list.Contains(w.Id.ToString()))
                {
                    Fn.TouchPlaceValue s = Fn.TouchPlace(Fn.ToiCurve(Fn.ToWall(Fn.ToElement(list[0], doc))), Fn.ToiCurve(w), 3);
                    if (s == Fn.TouchPlaceValue.non) list.Add(w.Id.ToString());
                    else if (list.Count == 1)
                    {
                        if (s == Fn.TouchPlaceValue.start || s == Fn.TouchPlaceValue.overlap) list.Insert(0, w.Id.ToString());
                        else list.Add(w.Id.ToString());
                    }
                    else list.Insert(0, w.Id.ToString());
                }
                var e = list.Select(x => Fn.ToElementId(x)).ToList();
                storage.Save<IList<ElementId>>(SFN.FI.wallIds, e);
            }
        }

        /// <summary>
        /// Saves data to the instance family storage
        /// In this case instance schema data does not exist and need to create it
        /// </summary>
        public static void SaveWallDataToEmptyStorage(Wall w, FamilyInstance inst)
        {
            // Writing the list replaces any ids already stored in the field.
            ElementStorage storage = new ElementStorage(inst);
            IList<ElementId> list = new List<ElementId> { w.Id };
            storage.Save<IList<ElementId>>(SFN.FI.wallIds, list);
        }

    }
}

/*
 * Finds elements that still carry data in the old plant and spline extensible-storage schemas and
 * hands them to StorageUtils to be moved to the new schemas. The two methods select elements with
 * the same filters, so the substitution acts on exactly the elements the check reports. Plants are
 * planting-category family instances with a non-null "nameId" entry, and splines are line-category
 * elements with a non-null "segmentMark" entry. When a new schema is already registered, elements
 * that already hold a valid entity of it are left out, so they are not migrated a second time.
 */
using Autodesk.Revit.DB.ExtensibleStorage;

using System.Linq;

using Autodesk.Revit.DB;

using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;

using TestTreeApp.Common;

namespace TestTreeApp.Handlers
{
    [ObsoleteStorageManager]
    public class OldStorageUpdater : IObsoleteStorageManager
    {
        /// <summary>
        /// Returns true as soon as one qualifying element is found. Plants are tested before
        /// splines, and false is returned only when neither kind has a candidate.
        /// </summary>
        public bool DoObsoleteStoragesExist(Document doc)
        {
            var oldPlantStorage    = StorageUtils.GetStorageIfExist(doc, false, StorageMode.Plant);
            var newPlantStorage    = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
            var oldSplineStorage   = StorageUtils.GetStorageIfExist(doc, false, StorageMode.Spline);
            var newSplineStorage   = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);

            // GetStorageIfExist returns null for a schema that is not in the document. If neither
            // old schema exists, there is nothing to migrate.
            if (oldPlantStorage != null || oldSplineStorage != null)
            {
                if (oldPlantStorage != null)
                {
                    var nameField = oldPlantStorage.GetField("nameId");
                    // Only family instances in the planting category are examined. Other elements
                    // carrying the old entity are ignored.
                    var collector = new FilteredElementCollector(doc).
                        OfClass(typeof(FamilyInstance)).
                        OfCategory(BuiltInCategory.OST_Planting);
                    // When the new plant schema exists, an element whose new entity is already
                    // valid counts as migrated and is excluded. Without that schema there is no
                    // entity to test for, so the filter is dropped.
                    if (newPlantStorage != null)
                    {
                        var elements = collector.
                            Where(i => i.GetEntity(oldPlantStorage).IsValid()).
                            Where(i => i.GetEntity(oldPlantStorage).Get<ElementId>(nameField) != null).
                            Where(i => !i.GetEntity(newPlantStorage).IsValid()).
                            ToList();
                        if (elements.Any())
                        {
                            return true;
                        }
                    }

                    else
                    {
                        // No new schema means no element can be migrated yet, so every element
                        // with a non-null old "nameId" qualifies.
                        var elements = collector.
                            Where(i => i.GetEntity(oldPlantStorage).IsValid()).
                            Where(i => i.GetEntity(oldPlantStorage).Get<ElementId>(nameField) != null).
                            ToList();
                        if (elements.Any())
                        {
                            return true;
                        }
                    }
                }
                if (oldSplineStorage != null)
                {
                    var segmentField = oldSplineStorage.GetField("segmentMark");
                    // The GetType() test keeps only elements whose runtime type is exactly
                    // CurveElement, so instances of any class derived from it are excluded. The
                    // result is a lazy sequence, so the filters below run against the collector
                    // when ToList is called.
                    var collector    = new FilteredElementCollector(doc).
                        OfCategory(BuiltInCategory.OST_Lines).
                        Where(i => i.GetType() == typeof(CurveElement));
                    if (newSplineStorage != null)
                    {
                        // Same rule as for plants: an element is a candidate when its old
                        // "segmentMark" is non-null and it has no valid entity of the new spline
                        // schema.
                        var elements = collector.
                            Where(i => i.GetEntity(oldSplineStorage).IsValid()).
                            Where(i => i.GetEntity(oldSplineStorage).Get<string>(segmentField) != null).
                            Where(i => !i.GetEntity(newSplineStorage).IsValid()).
                            ToList();
                        if (elements.Any())
                        {
                            return true;
                        }
                    }
                    else
                    {
                        var elements = collector.
                            Where(i => i.GetEntity(oldSplineStorage).IsValid()).
                            Where(i => i.GetEntity(oldSplineStorage).Get<string>(segmentField) != null).
                            ToList();
                        if (elements.Any())
                        {
                            return true;
                        }
                    }
                }
            }
            // Reached when old schemas exist but no element passes the filters. The document is
            // then treated as needing no migration.
            return false;
        }

        /// <summary>
        /// Repeats the selection logic of DoObsoleteStoragesExist but, instead of stopping at the
        /// first match, collects every candidate and passes their UniqueIds to StorageUtils for
        /// conversion.
        /// </summary>
        public void SubstituteObsoleteStoragesWithNewOnes(Document doc)
        {
            var oldPlantStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.Plant);
            var newPlantStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
            var oldSplineStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.Spline);
            var newSplineStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);

            if (oldPlantStorage != null || oldSplineStorage != null)
            {
                if (oldPlantStorage != null)
                {
                    var nameField = oldPlantStorage.GetField("nameId");
                    var collector = new FilteredElementCollector(doc).
                        OfClass(typeof(FamilyInstance)).
                        OfCategory(BuiltInCategory.OST_Planting);
                    if (newPlantStorage != null)
                    {
                        var elements = collector.
                            Where(i => i.GetEntity(oldPlantStorage).IsValid()).
                            Where(i => i.GetEntity(oldPlantStorage).Get<ElementId>(nameField) != null).
                            Where(i => !i.GetEntity(newPlantStorage).IsValid()).
                            ToList();
                        // Candidates are passed by UniqueId, not by element. The update method is
                        // called even when the list is empty.
                        StorageUtils.UpdateSchemasOfPlants(
                            doc,
                            elements.Select(i => i.UniqueId).ToList());
                    }

                    else
                    {
                        var elements = collector.
                            Where(i => i.GetEntity(oldPlantStorage).IsValid()).
                            Where(i => i.GetEntity(oldPlantStorage).Get<ElementId>(nameField) != null).
                            ToList();
                        StorageUtils.UpdateSchemasOfPlants(
                            doc,
                            elements.Select(i => i.UniqueId).ToList());
                    }
                }
                if (oldSplineStorage != null)
                {
                    var segmentField = oldSplineStorage.GetField("segmentMark");
                    var collector = new FilteredElementCollector(doc).
                        OfCategory(BuiltInCategory.OST_Lines).
                        Where(i => i.GetType() == typeof(CurveElement));
                    if (newSplineStorage != null)
                    {
                        var elements = collector.
                            Where(i => i.GetEntity(oldSplineStorage).IsValid()).
                            Where(i => i.GetEntity(oldSplineStorage).Get<string>(segmentField) != null).
                            Where(i => !i.GetEntity(newSplineStorage).IsValid()).
                            ToList();
                        // Spline candidates found in the same way are handed to the spline update.
                        // The plant and spline branches are independent, so a document with only
                        // one old schema migrates only that kind.
                        StorageUtils.UpdateSchemasOfSplines(
                            doc,
                            elements.Select(i => i.UniqueId).ToList());
                    }
                    else
                    {
                        var elements = collector.
                            Where(i => i.GetEntity(oldSplineStorage).IsValid()).
                            Where(i => i.GetEntity(oldSplineStorage).Get<string>(segmentField) != null).
                            ToList();
                        StorageUtils.UpdateSchemasOfSplines(
                            doc,
                            elements.Select(i => i.UniqueId).ToList());
                    }
                }
            }   
        }
    }
}

/*
 * Helpers for finding, checking, ordering, building and taking apart Revit assemblies of plant
 * elements, using extensible-storage schemas looked up through StorageUtils.GetStorageIfExist with
 * a StorageMode. Most queries read one string field from the line-scatter assembly schema and keep
 * assemblies whose value is either string.Empty or "TRANSFORMING", with separate methods for each.
 * CheckIfSplineInOneAssembly reads an ordered plant list from a curve's storage and passes it to
 * CheckIfPlantsInOneAssembly. CreateAssembly creates or re-members an assembly in one transaction,
 * then calls SetAssemblyStorageAndParameter, which opens its own transaction, so the first must be
 * closed before the second starts. A handled creation failure sets the shared
 * ApplicationSettings.TransactionOperationType to Rollback.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using AssemblyContentParameterSettings.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using TestTreeApp.Common;
using TestTreeApp.Handlers;
using TestTreeApp.Messages;

namespace TestTreeApp.TreeConnection
{
    /// <summary>
    /// Methods for assemblies
    /// </summary>
    public static class AssemblyBL
    {
        /// <summary>
        /// Check if it s first picked element in line scatter assembly
        /// </summary>
        public static bool CheckIfItsFirstPickedElementInLineScAssembly(Document doc, string uniqueId,
            List<string> alreadyPickedElements, out List<string> elementsOfLineScatter, out bool isLineScatter)
        {
            // Returns true only when the element's assembly carries the line-scatter schema with
            // an empty name field, has at least one member, and none of its members' UniqueIds is
            // in alreadyPickedElements. Example: members A, B, C with picked {D} gives true;
            // picked {B} gives false, yet isLineScatter is still true and elementsOfLineScatter
            // still holds A, B, C.
            bool retVal = false;
            elementsOfLineScatter = null;
            isLineScatter = false;
            // If the line-scatter schema is not found, the method returns false and leaves both
            // out values at null and false.
            var storage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
            if (storage != null)
            {
                var asmNameField = storage.GetField(Messages.StorageNames.AssemblyStorageField2020Name);
                // The string overload of GetElement looks the element up by UniqueId and yields
                // null when nothing matches.
                var curElement = doc.GetElement(uniqueId);
                if (curElement != null)
                {
                    if (curElement.AssemblyInstanceId != null)
                    {
                        // Elements that are not in an assembly report InvalidElementId, which ends
                        // the check here.
                        if (!curElement.AssemblyInstanceId.Equals(ElementId.InvalidElementId))
                        {
                            if (doc.GetElement(curElement.AssemblyInstanceId) is AssemblyInstance curAssembly)
                            {
                                // An entity whose Schema is null means the assembly stores nothing
                                // under this schema. Checking it first keeps Get from being called
                                // on an empty entity.
                                if (curAssembly.GetEntity(storage).Schema != null)
                                {
                                    if (curAssembly.GetEntity(storage).Get<string>(asmNameField) == string.Empty)
                                    {
                                        elementsOfLineScatter = new List<string>();
                                        // Converts every member id to its UniqueId so the list can
                                        // be compared with alreadyPickedElements, which holds
                                        // UniqueIds.
                                        elementsOfLineScatter
                                            = curAssembly.GetMemberIds().Select(id => doc.GetElement(id).UniqueId).ToList();
                                        if (elementsOfLineScatter.Any())
                                        {
                                            isLineScatter = true;
                                            bool itsFirst = true;
                                            foreach (var item in elementsOfLineScatter)
                                            {
                                                // The first member that was already picked is enough
                                                // to decide, so the loop stops there.
                                                if (alreadyPickedElements.Contains(item))
                                                {
                                                    itsFirst = false;
                                                    break;
                                                }
                                            }

                                            if (itsFirst)
                                                retVal = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Check if it s first picked element in line scatter assembly
        /// </summary>
        public static List<ElementId> CheckIfItsFirstPickedElementInLineScAssembly(Document doc, List<string> selectedElements)
        {
            // Stays null, not empty, when the schema is missing or no selected element belongs to
            // a matching assembly, so callers must test for null.
            List<ElementId> retVal = null;
            var storage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);

            if (storage != null)
            {
                var asmNameField = storage.GetField(Messages.StorageNames.AssemblyStorageField2020Name);
                foreach (string element in selectedElements)
                {
                    var curElement = doc.GetElement(element);
                    if (curElement != null)
                    {
                        if (curElement.AssemblyInstanceId != null)
                        {
                            if (!curElement.AssemblyInstanceId.Equals(ElementId.InvalidElementId))
                            {
                                if (doc.GetElement(curElement.AssemblyInstanceId) is AssemblyInstance curAssembly)
                                {
                                    if (curAssembly.GetEntity(storage).Schema != null)
                                    {
                                        // Only assemblies whose name field equals string.Empty are
                                        // collected here. The transforming variant below differs
                                        // only in comparing against "TRANSFORMING".
                                        if (curAssembly.GetEntity(storage).Get<string>(asmNameField) == string.Empty)
                                        {
                                            if (retVal == null)
                                            {
                                                retVal = new List<ElementId>();
                                            }

                                            // Several selected elements can share one assembly.
                                            // Example: three picked trees in the same assembly add
                                            // its id once.
                                            if (!retVal.Contains(curAssembly.Id))
                                            {
                                                retVal.Add(curAssembly.Id);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Check if it's first picked element in line scatter assembly (for transforming scatters)
        /// </summary>
        public static List<ElementId> CheckIfItsFirstPickedElementInLineScAssemblyTransforming(Document doc, List<string> selectedElements)
        {
            // Same walk as the previous overload, but it collects assemblies whose name field is
            // "TRANSFORMING". It also returns null when nothing matches.
            List<ElementId> retVal = null;
            var storage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);

            if (storage != null)
            {
                var asmNameField = storage.GetField(Messages.StorageNames.AssemblyStorageField2020Name);
                foreach (string element in selectedElements)
                {
                    var curElement = doc.GetElement(element);
                    if (curElement != null)
                    {
                        if (curElement.AssemblyInstanceId != null)
                        {
                            if (!curElement.AssemblyInstanceId.Equals(ElementId.InvalidElementId))
                            {
                                if (doc.GetElement(curElement.AssemblyInstanceId) is AssemblyInstance curAssembly)
                                {
                                    if (curAssembly.GetEntity(storage).Schema != null)
                                    {
                                        if (curAssembly.GetEntity(storage).Get<string>(asmNameField) == "TRANSFORMING")
                                        {
                                            if (retVal == null)
                                            {
                                                retVal = new List<ElementId>();
                                            }

                                            if (!retVal.Contains(curAssembly.Id))
                                            {
                                                retVal.Add(curAssembly.Id);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get all line scatter assemblies elements
        /// </summary>
        internal static List<string> GetAllLinesScattersWithoutTreeconnectionElements(Document doc, ElementId elId)
        {
            // Always returns a list, empty when the schema is missing or no assembly qualifies.
            List<string> retVal = new List<string>();

            var asmbly = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
            if (asmbly != null)
            {
                var asmNameField = asmbly.GetField(Messages.StorageNames.AssemblyStorageField2020Name);

                // The two-argument collector constructor limits the search to elements visible in
                // the view whose id is elId.
                FilteredElementCollector col
                    = new FilteredElementCollector(doc, elId).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));
                // The IsValidObject and schema checks come before reading the field, so Get is
                // never called on an assembly without a line-scatter entity.
                List<AssemblyInstance> allAssemblies
                    = col.Cast<AssemblyInstance>()
                    .Where(obj => obj != null)
                    .Where(obj => obj.IsValidObject)
                    .Where(obj => asmbly.GetEntity(obj).Schema != null)
                    .Where(asmbl => asmbl.GetEntity(asmbly).Get<string>(asmNameField) == string.Empty).ToList();

                if (allAssemblies != null)
                {
                    if (allAssemblies.Any())
                    {
                        foreach (AssemblyInstance asmbl in allAssemblies)
                        {
                            // Starts true and is cleared by the first member that is not a plain
                            // FamilyInstance or not in the Planting category. An assembly whose
                            // members all fail to resolve keeps the flag and is still added.
                            bool goToTheNextAssembly = true;
                            List<Element> allMemberElements
                                = asmbl.GetMemberIds().Where(obj => obj != null).Where(obj => obj != ElementId.InvalidElementId)
                                .Select(id => doc.GetElement(id))
                                .Where(el => el != null).ToList();
                            if (allMemberElements != null)
                            {
                                if (allMemberElements.Any())
                                {
                                    foreach (Element memberElement in allMemberElements)
                                    {
                                        // Compares the exact runtime type name, so only elements
                                        // whose class is named exactly FamilyInstance pass.
                                        if (memberElement.GetType().Name != "FamilyInstance")
                                        {
                                            goToTheNextAssembly = false;
                                            break;
                                        }

                                        // Every member must also belong to the Planting category.
                                        // One member from any other category excludes the whole
                                        // assembly.
                                        if (memberElement.Category.Id
                                            != new ElementId(BuiltInCategory.OST_Planting))
                                        {
                                            goToTheNextAssembly = false;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (goToTheNextAssembly)
                            {
                                retVal.Add(asmbl.UniqueId);
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Check if among plants there are line scatter assemblies
        /// </summary>
        public static List<Element> CheckIfAmongPlantsThereAreLineScatterAssemblies(Document doc, Schema lineScSchema, List<Element> plantsToModify)
        {
            AssemblyInstance assemblyInstance;
            List<Element> assemblies = new List<Element>();

            var plantsIds = plantsToModify.Select(el => el.Id).ToList();

            // Checks each plant's owning assembly against the schema passed in by the caller, not
            // one looked up here, and keeps it only if its name field is "TRANSFORMING".
            foreach (Element plant in plantsToModify)
            {
                if (plant.AssemblyInstanceId == null)
                {
                    continue;
                }

                var asmbLyId = plant.AssemblyInstanceId;
                // Plants outside any assembly carry InvalidElementId and are skipped.
                if (asmbLyId.Equals(ElementId.InvalidElementId) || asmbLyId == null)
                {
                    continue;
                }

                assemblyInstance = doc.GetElement(asmbLyId) as AssemblyInstance;
                if (assemblyInstance is not null)
                {
                    // The field is read only when the assembly has an entity of lineScSchema,
                    // which avoids calling Get on an empty entity.
                    if (assemblyInstance.GetEntity(lineScSchema).Schema is not null)
                    {
                        var nFld = lineScSchema
                            .GetField(TestTreeApp.Messages.StorageNames.AssemblyStorageField2020Name);
                        if (assemblyInstance.GetEntity(lineScSchema).Get<string>(nFld) == "TRANSFORMING")
                        {
                            // Several plants can sit in the same assembly, so the result is
                            // checked by id and each assembly is added once. Example: five plants
                            // from one transforming assembly yield one entry.
                            List<ElementId> alreadyAdded = assemblies.Select(el => el.Id).ToList();
                            if (!alreadyAdded.Contains(assemblyInstance.Id))
                            {
                                assemblies.Add(assemblyInstance);
                            }
                        }
                    }
                }
            }
            return assemblies;
        }

        /// <summary>
        /// Get all transforming line scatters without treeconnection elements
        /// </summary>
        public static List<Element> GetAllTransformingLineScattersWithoutTreeconnectionElements(Document doc)
        {
            // Both the line-scatter schema and the plant schema must exist. Otherwise the result
            // is an empty list.
            List<Element> retVal = new List<Element>();
            var asmbly = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
            var plantsStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
            if (asmbly != null && plantsStorage != null)
            {
                var asmNameField = asmbly.GetField(Messages.StorageNames.AssemblyStorageField2020Name);
                FilteredElementCollector col
                    = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Assemblies)
                        .OfClass(typeof(AssemblyInstance));
                // Keeps only assemblies that carry the line-scatter entity with the name field
                // equal to "TRANSFORMING".
                List<AssemblyInstance> allAssemblies
                    = col.Where(el => el is AssemblyInstance).Cast<AssemblyInstance>()
                        .Where(obj => obj != null)
                        .Where(obj => obj.IsValidObject)
                        .Where(obj => asmbly.GetEntity(obj).Schema != null)
                        .Where(asmbl => asmbl.GetEntity(asmbly).Get<string>(asmNameField) == "TRANSFORMING").ToList();
                if (allAssemblies != null)
                {
                    if (allAssemblies.Any())
                    {
                        foreach (AssemblyInstance asmbl in allAssemblies)
                        {
                            // Becomes true as soon as one member has a plant entity whose
                            // dictionary holds at least one entry. Assemblies with no such member
                            // are returned.
                            bool itsInStuthStorage = false;
                            List<Element> allMemberElements
                                = asmbl.GetMemberIds().Where(obj => obj != null).Where(obj => obj != ElementId.InvalidElementId)
                                    .Select(id => doc.GetElement(id))
                                    .Where(el => el != null).ToList();
                            if (allMemberElements != null)
                            {
                                // Unlike GetAllLinesScattersWithoutTreeconnectionElements, an
                                // assembly whose members all fail to resolve is never added,
                                // because the add sits inside this check.
                                if (allMemberElements.Any())
                                {
                                    var field = plantsStorage.GetField(StorageNames.PlantsAdditionalInfoStorageElementNames);
                                    foreach (Element memberElement in allMemberElements)
                                    {
                                        if (memberElement.GetEntity(plantsStorage).Schema != null)
                                        {
                                            // Reads the dictionary stored under the plant schema's
                                            // element-names field. Only whether it is non-empty
                                            // matters here, not what it contains.
                                            var dict = memberElement.GetEntity(plantsStorage).Get<IDictionary<string, int>>(field);
                                            if (dict != null)
                                            {
                                                if (dict.Any())
                                                {
                                                    itsInStuthStorage = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (!itsInStuthStorage)
                                    {
                                        retVal.Add(asmbl);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Check if spline in this assembly
        /// </summary>
        public static bool CheckIfSplineInOneAssembly(Document doc, string curSpline, out AssemblyInstance curAssembly)
        {
            // Starts true, so a missing spline schema, a curveSpline that is not a CurveElement,
            // or a curve without the entity all return true with curAssembly left null.
            var ret = true;
            var splineStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
            curAssembly = null;
            if (splineStorage != null)
            {
                var doubleToList = splineStorage.GetField(Messages.StorageNames.DoubleToListPlantStorageName);

                ElementId id = null;

                if (doc.GetElement(curSpline) is CurveElement curve)
                {
                    if (curve.GetEntity(splineStorage).Schema != null)
                    {
                        // The dictionary maps UniqueIds to positions. The entries are sorted by
                        // value and resolved to elements, and keys that no longer resolve are
                        // dropped. Example: {"b":1,"a":0} yields the elements for a, then b.
                        var indexOfListOfDouble
                            = curve.GetEntity(splineStorage).Get<IDictionary<string, int>>(doubleToList);
                        var refs = indexOfListOfDouble.OrderBy(el => el.Value).Select(x => x.Key)
                            .Select(xyz => doc.GetElement(xyz)).Where(el => el != null).ToList();
                        // Only this branch can make ret false. It also supplies the shared
                        // assembly id through id.
                        ret = CheckIfPlantsInOneAssembly(doc, refs, out id);
                    }
                }

                // curAssembly is set only when the plants share one assembly. A false result
                // leaves it null even if id was filled in.
                if (ret && id != null)
                {
                    curAssembly = doc.GetElement(id) as AssemblyInstance;
                }
            }
            return ret;
        }

        /// <summary>
        /// Check If Plants In One Assembly
        /// </summary>
        public static bool CheckIfPlantsInOneAssembly(Document doc, List<Element> plnts, out ElementId asmblId)
        {
            // Every failed precondition below sets retVal to false. True needs all of them: the
            // plant schema, at least one assembly schema, a non-empty list, the first plant in a
            // valid assembly carrying one of those schemas, equal counts, and every plant sharing
            // one assembly id.
            var retVal = true;
            asmblId = null;
            var plantStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
            var asmbScheme = StorageUtils.GetStorageIfExist(doc, false, StorageMode.Assembly);
            var asmbLScheme = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
            // Missing schemas come back as null and are dropped, so an assembly can qualify
            // through either the general assembly schema or the line-scatter one.
            var listOfschemes
                = new List<Schema>() { asmbScheme, asmbLScheme }.Where(el => el != null).ToList();
            if (plantStorage != null && listOfschemes.Any())
            {
                if (plnts.Any())
                {
                    if (plnts.First().AssemblyInstanceId != null)
                    {
                        var id = plnts.First().AssemblyInstanceId;
                        if (id != null && !id.Equals(ElementId.InvalidElementId))
                        {
                            var curAssembly = doc.GetElement(plnts.First().AssemblyInstanceId) as AssemblyInstance;
                            // Collects the schemas for which the first plant's assembly has an
                            // entity. At least one must be present.
                            var curSchema
                                = listOfschemes.Where(el => curAssembly.GetEntity(el).Schema != null).ToList();
                            if (curSchema.Any())
                            {
                                // Counts only members that carry a plant entity, so other members
                                // do not affect the comparison with plnts.
                                var asmAllEls = curAssembly
                                        .GetMemberIds()
                                        .Select(e => doc.GetElement(e))
                                        .Where(e => e.GetEntity(plantStorage).Schema != null)
                                        .ToList();
                                // Only the counts are compared, not the identities. Example: an
                                // assembly with four plant-tagged members and three plants passed
                                // in gives false.
                                if (asmAllEls.Count == plnts.Count)
                                {
                                    foreach (Element tree in plnts)
                                    {
                                        if (tree.AssemblyInstanceId == null)
                                        {
                                            retVal = false;
                                            break;
                                        }

                                        var tAsmbLyId = tree.AssemblyInstanceId;
                                        if (tAsmbLyId.Equals(ElementId.InvalidElementId) || tAsmbLyId == null)
                                        {
                                            retVal = false;
                                            break;
                                        }

                                        // The first plant fixes asmblId and each later plant must
                                        // match it. On a mismatch, asmblId keeps the first id even
                                        // though the result is false.
                                        if (asmblId == null)
                                        {
                                            asmblId = tAsmbLyId;
                                        }
                                        else
                                        {
                                            if (!asmblId.Equals(tAsmbLyId))
                                            {
                                                retVal = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    retVal = false;
                                }
                            }
                            else
                            {
                                retVal = false;
                            }
                        }
                        else
                        {
                            retVal = false;
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
                else
                {
                    retVal = false;
                }
            }
            else
            {
                retVal = false;
            }

            return retVal;
        }
        /// <summary>
        /// Get the right order of line scatter elements
        /// </summary>
        public static List<string> GetTheRightOrderOfLineScatterElements(Document doc, List<string> elementsOfLineScatter)
        {
            // An empty input returns a new empty list.
            var treesOrder = new List<string>();
            if (!elementsOfLineScatter.Any())
            {
                return treesOrder;
            }

            // ToList copies the input, so the removals below never change the caller's list.
            var treesToAdd = elementsOfLineScatter.ToList();
            // With fewer than three elements there is nothing to insert, so the copy is returned
            // in input order.
            if (treesToAdd.Count < 3)
            {
                return treesToAdd;
            }

            // The first two elements seed the order. Each remaining one is handed, in input order,
            // to Main.AddNewTreeToTheRightPosition, whose returned list replaces treesOrder.
            // Example: A, B, C, D seeds A, B, then places C, then D.
            treesOrder = treesToAdd.Take(2).ToList();
            treesToAdd.RemoveRange(0, 2);
            while (treesToAdd.Any())
            {
                string currentTree = treesToAdd.First();
                treesOrder = Main.AddNewTreeToTheRightPosition(doc, treesOrder, currentTree);
                treesToAdd.RemoveAt(0);
            }

            return treesOrder;
        }

        /// <summary>
        /// Get the nearest point from assembly
        /// </summary>
        public static XYZ GetNearestPointFromAssembly(Document doc, AssemblyInstance asmbl, XYZ pickedPnt)
        {
            // Stays null when no member has a point or curve location.
            var retVal = (XYZ)null;

            var members = asmbl.GetMemberIds().Select(id => doc.GetElement(id)).Where(el => el != null);
            var minDistance = double.MaxValue;
            // Point locations are compared directly, and for curves both end points are tested.
            // The strict less-than keeps the earlier candidate on a tie. Example: picked (0,0,0),
            // a point member at (3,0,0) and a line member from (5,0,0) to (1,0,0) give (1,0,0) at
            // distance 1.
            foreach (Element member in members)
            {
                if (member.Location is LocationPoint lcP)
                {
                    var distance = pickedPnt.DistanceTo(lcP.Point);
                    if (distance < minDistance)
                    {
                        retVal = lcP.Point;
                        minDistance = distance;
                    }
                }
                else if (member.Location is LocationCurve lcC)
                {
                    var startPnt = lcC.Curve.GetEndPoint(0);
                    var distance0 = pickedPnt.DistanceTo(startPnt);
                    if (distance0 < minDistance)
                    {
                        retVal = startPnt;
                        minDistance = distance0;
                    }

                    var endPnt = lcC.Curve.GetEndPoint(1);
                    var distance1 = pickedPnt.DistanceTo(endPnt);
                    if (distance1 < minDistance)
                    {
                        retVal = endPnt;
                        minDistance = distance1;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Create assembly for line scatter
        /// </summary>
        public static AssemblyInstance CreateAssembly(Document doc, TreeGroup treesElmnts, AssemblyInstance existingAssembly, bool skipAsmblDialog)
        {
            AssemblyInstance asmbl = null;

            // The tree strings are resolved through the UniqueId overload of GetElement, and the
            // ids of the found elements become the member list.
            var listIds = treesElmnts.Trees.Select(el => doc.GetElement(el).Id).ToList();
            if (existingAssembly != null)
            {
                // An existing assembly has its whole member set replaced by listIds in one
                // transaction and is returned as the result.
                using var transAsm = new Transaction(doc);
                transAsm.Start("Modify assembly");
                existingAssembly.SetMemberIds(listIds);
                asmbl = existingAssembly;
                transAsm.Commit();
            }
            else
            {
                using var transAsm = new Transaction(doc);
                transAsm.Start("Create assembly");
                try
                {
                    // New assemblies are created with the Planting category as their naming
                    // category.
                    asmbl = AssemblyInstance.Create(doc, listIds, new ElementId(BuiltInCategory.OST_Planting));
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException e)
                {
                    // Only an ArgumentException carrying this message text is handled. With any
                    // other message the catch does nothing, asmbl stays null, and the still-open
                    // transaction is committed below.
                    if (e.Message.Contains("Trees element Ids should not be included into the input collection"))
                    {
                        ElementId outid = null;

                        // The creation transaction is rolled back before
                        // CannotAddTreeToAssembly.Post runs, so the later delete can start a
                        // transaction of its own.
                        transAsm.RollBack();

                        asmbl = null;

                        if (!CannotAddTreeToAssembly.Post(doc, out outid))
                        {
                            // When Post returns false, the shared setting is set to Rollback for
                            // code that reads ApplicationSettings.TransactionOperationType.
                            ApplicationSettings.TransactionOperationType = TransactionOperationType.Rollback;
                        }
                        else
                        {
                            // When Post returns true with an id, that element is deleted in a
                            // separate transaction. A failed delete is rolled back and ignored.
                            if (outid != null)
                            {
                                using var transDel = new Transaction(doc);
                                transDel.Start("Delete definition");
                                try
                                {
                                    doc.Delete(outid);
                                    transDel.Commit();
                                }
                                catch (Exception)
                                {
                                    transDel.RollBack();
                                }
                            }
                        }
                    }
                }

                // After the rollback path the status is no longer Started, so only the success
                // path or an unhandled message reaches this commit.
                if (transAsm.GetStatus() == TransactionStatus.Started)
                {
                    transAsm.Commit();
                }
            }

            // Storage and the parameter are written only after the creation transaction has
            // closed, since SetAssemblyStorageAndParameter starts its own transaction.
            if (asmbl != null)
            {
                SetAssemblyStorageAndParameter(doc, asmbl, false, skipAsmblDialog);
            }

            return asmbl;
        }

        /// <summary>
        /// Set assembly storage and parameter
        /// </summary>
        public static void SetAssemblyStorageAndParameter(Document doc, AssemblyInstance assemblyInstance, bool isUpdater, bool skipAsmblDialog)
        {
            // With isUpdater true no transaction is opened here, and !isUpdater is passed as the
            // second argument of GetStorageIfExist, so any document changes rely on the caller's
            // context.
            Transaction transAsm = null;
            if (!isUpdater)
            {
                transAsm = new Transaction(doc);
                transAsm.Start("Set assembly storage and parameter");
            }

            var asmbScheme = StorageUtils.GetStorageIfExist(doc, !isUpdater, StorageMode.LineScatterAsmbl);
            if (asmbScheme != null)
            {
                // With skipAsmblDialog true, StorageShapes is skipped entirely, but the parameter
                // is still set below.
                if (!skipAsmblDialog)
                {
                    StorageUtils.StorageShapes(doc, asmbScheme, assemblyInstance, StorageNames.AssemblyStorageField2020Name, false);    
                }
            }

            if (!isUpdater)
            {
                transAsm.Commit();
            }
            // Runs after the commit, outside this method's transaction, and receives isUpdater
            // unchanged.
            ParameterUtils.SetParameterValue(doc, assemblyInstance.Id, isUpdater);
        }

        /// <summary>
        /// Run disassemble
        /// </summary>
        public static void RunDisassemble(Document doc, AssemblyInstance existingAssembly)
        {
            using Transaction trans = new Transaction(doc);
            // The failure handler is attached before the transaction starts and removed after the
            // commit, so it is active for failures raised during Disassemble and during Commit.
            doc.Application.FailuresProcessing += AssemblyDeleteTypeWarning.FailureProcessor; 
            trans.Start("Disassembly");
            existingAssembly.Disassemble();
            trans.Commit();
            doc.Application.FailuresProcessing -= AssemblyDeleteTypeWarning.FailureProcessor; 
        }

        /// <summary>
        /// Check if it is possible to add trees to assembly from other assemblies (not yours)
        /// </summary>
        public static bool CheckIfElementsInOtherAssemblies(Document doc, List<string> trees, AssemblyInstance existingAssembly)  
        {
            // With an assembly given, this is true when any tree belongs to another assembly;
            // without one, it is true when any tree belongs to any assembly at all.
            if (existingAssembly != null)
            {
                // Example: with existingAssembly X, trees all in X or in no assembly give false,
                // and one tree in Y gives true. Trees that do not resolve are ignored.
                return trees.Select(doc.GetElement).Where(el => el != null).Where(el => el.AssemblyInstanceId != null).Any(
                    el => !el.AssemblyInstanceId.Equals(ElementId.InvalidElementId)
                    && !el.AssemblyInstanceId.Equals(existingAssembly.Id));
            }
            else
            {
                // Example: trees that all resolve outside any assembly give false, and any
                // resolved tree in some assembly gives true.
                return trees.Select(doc.GetElement).Where(el => el != null)
                    .Where(el => el.AssemblyInstanceId != null && !el.AssemblyInstanceId.Equals(ElementId.InvalidElementId))
                    .Any();    
            }
        }
    }
}

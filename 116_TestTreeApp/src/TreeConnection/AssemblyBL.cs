/*
 * Finds, checks, builds and takes apart Revit assembly instances made of planting elements, whose
 * kind is read from the "catsID" string field of the LineScatterAsmbl extensible-storage schema.
 * Tag values used here are an empty string, "TransformingAssembly" and "LineScatter". Each schema
 * is looked up per call through StorageUtils.GetStorageIfExist, and most queries return nothing
 * useful when it is absent. CreateAssembly commits its create-or-update transaction first and then
 * calls SetAssemblyStorageAndParameter, which opens a second transaction for the tag unless it
 * runs as an updater. The order of a line scatter's members is rebuilt incrementally through
 * Main.AddNewTreeToTheRightPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using TestTreeApp.Common;
using TestTreeApp.Handlers;
using TestTreeApp.Messages;

namespace TestTreeApp.TreeConnection
{
  public static class AssemblyBL
  {
    /// <summary>
    /// Returns true only when the element's assembly carries a LineScatterAsmbl entity with an
    /// empty "catsID", has at least one member, and none of its members is already in
    /// alreadyPickedElements. isLineScatter becomes true whenever such an assembly has members,
    /// even if the result is false because a member was already picked. elementsOfLineScatter stays
    /// null unless the empty-tag branch is reached.
    /// </summary>
    public static bool CheckIfItsFirstPickedElementInLineScAssembly(Document doc, string uniqueId, List<string> alreadyPickedElements, out List<string> elementsOfLineScatter, out bool isLineScatter)
    {
      bool result = false;
      elementsOfLineScatter = null;
      isLineScatter = false;
      var schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
      if (schema != null)
      {
        var field = schema.GetField("catsID");
        var plant = doc.GetElement(uniqueId);
        if (plant != null)
        {
          if (plant.AssemblyInstanceId != null && !plant.AssemblyInstanceId.Equals(ElementId.InvalidElementId))
          {
            var existingObjectAssembly = doc.GetElement(plant.AssemblyInstanceId) as AssemblyInstance;

            if (existingObjectAssembly != null)
            {
              // An entity whose Schema is null means the assembly has no data stored under this
              // schema, so it is skipped.
              if (existingObjectAssembly.GetEntity(schema).Schema != null)
                if (existingObjectAssembly.GetEntity(schema).Get<string>(field) == string.Empty)
                {
                  elementsOfLineScatter = new List<string>();
                  // Members are turned into integer id strings, so the Contains check below only
                  // matches if alreadyPickedElements holds ids in that same integer-string form.
                  elementsOfLineScatter = existingObjectAssembly.GetMemberIds().Select(a => a.IntegerValue.ToString()).ToList();
                  if (elementsOfLineScatter.Any())
                  {
                    isLineScatter = true;
                    var continueCheck = true;
                    foreach (var treeConnectedPlant in elementsOfLineScatter)
                    {                     
                      if (alreadyPickedElements.Contains(treeConnectedPlant))
                      {
                        continueCheck = false;
                        break; 
                      }
                    }

                    if (continueCheck)
                    {
                      result = true;
                    }
                  }                 
                }
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Collects the distinct assemblies with an empty "catsID" tag that contain any of the selected
    /// elements, looked up by unique id. Returns null, not an empty list, when the schema is
    /// missing or nothing matches, so callers must check for null.
    /// </summary>
    public static List<ElementId> CheckIfItsFirstPickedElementInLineScAssembly(Document doc,
      List<string>  selectedElements)
    {
      List<ElementId> listOfAssemblyIds = null;
      var schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
      if (schema != null)
      {
        var field = schema.GetField("catsID");
        foreach (var element in selectedElements)
        {
          var el = doc.GetElement(element);
          if (el !=null)
          {
            if (el.AssemblyInstanceId != null)
              if (!el.AssemblyInstanceId.Equals(ElementId.InvalidElementId))
              {
                var existingObjectAssembly = doc.GetElement(el.AssemblyInstanceId) as AssemblyInstance;
                if (existingObjectAssembly != null)
                {
                  if (existingObjectAssembly.GetEntity(schema).Schema != null)
                    if (existingObjectAssembly.GetEntity(schema).Get<string>(field) == string.Empty)
                    {
                      if (listOfAssemblyIds == null)
                      {
                        listOfAssemblyIds = new List<ElementId>();
                      }

                      // Several selected elements can share one assembly; this check keeps each
                      // assembly id once.
                      if (!listOfAssemblyIds.Contains(existingObjectAssembly.Id))
                      {
                        listOfAssemblyIds.Add(existingObjectAssembly.Id);
                      }
                    }
                }
              }
          }
        }
      }

      return listOfAssemblyIds;
    }

    /// <summary>
    /// Same walk as the overload above, but matches assemblies tagged "TransformingAssembly". It
    /// also returns null when nothing is found.
    /// </summary>
    public static List<ElementId> CheckIfItsFirstPickedElementInLineScAssemblyTransforming(Document doc,
      List<string>  selectedElements)
    {
      List<ElementId> listOfAssemblyIds = null;
      var schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
      if (schema != null)
      {
        var field = schema.GetField("catsID");
        foreach (var element in selectedElements)
        {
          var el = doc.GetElement(element);
          if (el !=null)
          {
            if (el.AssemblyInstanceId != null)
              if (!el.AssemblyInstanceId.Equals(ElementId.InvalidElementId))
              {
                var existingObjectAssembly = doc.GetElement(el.AssemblyInstanceId) as AssemblyInstance;
                if (existingObjectAssembly != null)
                {
                  if (existingObjectAssembly.GetEntity(schema).Schema != null)
                    if (existingObjectAssembly.GetEntity(schema).Get<string>(field) == "TransformingAssembly")
                    {
                      if (listOfAssemblyIds == null)
                      {
                        listOfAssemblyIds = new List<ElementId>();
                      }

                      if (!listOfAssemblyIds.Contains(existingObjectAssembly.Id))
                      {
                        listOfAssemblyIds.Add(existingObjectAssembly.Id);
                      }
                    }
                }
              }
          }
        }
      }

      return listOfAssemblyIds;
    }

    /// <summary>
    /// Returns the unique ids of "LineScatter"-tagged assemblies, taken from the collector built
    /// with the given id, whose members are all planting family instances. An assembly whose
    /// members cannot be resolved keeps allTrees at true and is still included.
    /// </summary>
    internal static List<string> GetLineScatterAssemblyUniqueIds(Document doc, ElementId assemblyId)
    {
      var result = new List<string>();
      var schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
      if (schema != null)
      {
        var field = schema.GetField("catsID");
        var collector = new FilteredElementCollector(doc, assemblyId).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));
        var assemblies = collector.Cast<AssemblyInstance>().Where(a => a != null).Where(b => b.GetEntity(schema).Schema != null).Where(c => c.GetEntity(schema).Get<string>(field) == "LineScatter").ToList();
        if (assemblies != null)
        {
          if (assemblies.Any())
          {

            foreach (var assembl in assemblies)
            {
              var allTrees = true;
              var elementsInAssembly = assembl.GetMemberIds().Where(c=>c != null).Select(d => doc.GetElement(d)).Where(e => e != null).ToList();
              if (elementsInAssembly != null)
              {
                if (elementsInAssembly.Any())
                {
                  foreach (var element in elementsInAssembly)
                  {
                    // Compares the exact runtime type name, so only elements whose type is exactly
                    // FamilyInstance pass this test.
                    if (element.GetType().Name != "FamilyInstance")
                    {
                      allTrees = false;
                      break;
                    }
                    if (element.Category.Id !=new ElementId(BuiltInCategory.OST_Planting))
                    {
                      allTrees = false;
                      break;
                    }
                  }
                }
              }
              
              if (allTrees)
              {
                result.Add(assembl.UniqueId);
              }
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Returns each "TransformingAssembly" that contains at least one of the given plants, once per
    /// assembly, as Element objects. Plants with no assembly are skipped.
    /// </summary>
    public static List<Element> CheckIfAmongPlantsThereAreLineScatterAssemblies(Document doc, Schema lineScSchema,
      List<Element> plantsToModify)
    {
      AssemblyInstance assemblyInstance;
      var result = new List<Element>();
      foreach (var element in plantsToModify)
      {
        if (element.AssemblyInstanceId == null)
        {
          continue;
        }
        var alreadyUsedAssemblyInstanceId = element.AssemblyInstanceId;
        if (alreadyUsedAssemblyInstanceId.Equals(ElementId.InvalidElementId) || alreadyUsedAssemblyInstanceId == null)
        {
          continue;
        }
        assemblyInstance = doc.GetElement(alreadyUsedAssemblyInstanceId) as AssemblyInstance;
        if (assemblyInstance != null)
        {
          if (assemblyInstance.GetEntity(lineScSchema).Schema != null)
          {
            var field = lineScSchema.GetField("catsID");
            if (assemblyInstance.GetEntity(lineScSchema).Get<string>(field) == "TransformingAssembly")
            {
              // Duplicates are detected by projecting the ids of the assemblies gathered so far,
              // so two plants in one assembly add it only once.
              var elementIds = result.Select(a => a.Id).ToList();
              if (!elementIds.Contains(assemblyInstance.Id))
              {
                result.Add(assemblyInstance);
              }
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Returns every "TransformingAssembly" in the document in which no member has a non-empty
    /// "plantIdAndSplIds" dictionary in the NewPlant schema. It returns an empty list if either
    /// schema is missing.
    /// </summary>
    public static List<Element> GetAllTransformingLineScattersWithoutTreeconnectionElements(Document doc)
    {
      var result = new List<Element>();
      var lineScSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
      var newPlantSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);

      if(lineScSchema != null && newPlantSchema != null)
      {
        var field = lineScSchema.GetField("catsID");
        var collector = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));
        var assemblies = collector.Where(a => a != null).Cast<AssemblyInstance>().Where(b => b.GetEntity(lineScSchema).Schema != null).Where(c => c.GetEntity(lineScSchema).Get<string>(field) == "TransformingAssembly").ToList();
        if (assemblies != null)
        {
          if (assemblies.Any())
          {

            foreach (var assembly in assemblies)
            {
              var result2 = false;
              var elementsInAssembly = assembly.GetMemberIds().Where(k => k != null).Select(d => doc.GetElement(d)).Where(e => e != null).ToList();
              if (elementsInAssembly != null)
              {
                // Assemblies without resolvable members never reach the add below, so they are
                // excluded here. GetLineScatterAssemblyUniqueIds instead includes such assemblies.
                if (elementsInAssembly.Any())
                {
                  var field2 = newPlantSchema.GetField("plantIdAndSplIds");
                  foreach (var element in elementsInAssembly)
                  {
                    if (element.GetEntity(newPlantSchema).Schema != null)
                    {
                      var dict = element.GetEntity(newPlantSchema).Get<IDictionary<string, int>>(field2);
                      if (dict != null)
                      {
                        var str = dict.Any();
                        if (str)
                        {
                          result2 = true;
                          break;
                        }
                      }
                    }
                  }

                  var cut = !result2;
                  if (cut)
                  {
                    result.Add(assembly);
                  }
                }
              }
            }
          }
        }
      }

      return result;
    }



    /// <summary>
    /// Reads the spline's "treesIdsAndOrdInds" map of tree id to order index and checks whether the
    /// resulting trees form exactly one assembly. If the NewSpline schema is absent, it returns
    /// true with curAssembly null. If the spline exists but has no entity, it returns false.
    /// </summary>
    public static bool CheckIfSplineInOneAssembly(Document doc, string curSpline, out AssemblyInstance curAssembly)
    {
      var result = true;
      var newSplineSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
      curAssembly = null;

      if (newSplineSchema != null)
      {
        var field = newSplineSchema.GetField("treesIdsAndOrdInds");

        ElementId assemblyId = null;
        result = false;
        var curveElement = doc.GetElement(curSpline) as CurveElement;
        if (curveElement != null)
        {
          if (curveElement.GetEntity(newSplineSchema).Schema != null)
          {
            var curveEntity = curveElement.GetEntity(newSplineSchema);
            // Sorts the trees by their stored order index, resolves each id to an element and
            // drops ids that no longer resolve before the check.
            var checkList = curveEntity.Get<IDictionary<string, int>>(field).OrderBy(a => a.Value).Select(b => b.Key)
              .Select(c => doc.GetElement(c)).Where(d => d != null).ToList();
            result = CheckIfPlantsInOneAssembly(doc, checkList, out assemblyId);
          }
        }

        if (result)
        {
          curAssembly = doc.GetElement(assemblyId) as AssemblyInstance;
        }

       
      }
      return result;
    }

    /// <summary>
    /// Needs the NewPlant schema and at least one of the Assembly or LineScatterAsmbl schemas. The
    /// first plant's assembly must carry one of those assembly schemas. Its count of members with
    /// NewPlant data must equal plnts.Count, and every plant must share one assembly id. Example:
    /// an assembly has 3 plant-tagged members and plnts holds those 3, so the result is true and
    /// asmblId is that assembly; with only 2 of them in plnts, the counts differ and the result is
    /// false.
    /// </summary>
    public static bool CheckIfPlantsInOneAssembly(Document doc, List<Element> plnts, out ElementId asmblId)
    {
      var result = true;
      asmblId = null;
      var plantSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
      var oldAssmblSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.Assembly);

      var newAssmblSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
      // Either assembly schema may be missing, so only the ones that exist are kept. An assembly
      // tagged under either schema is accepted.
      var assmblSchemas = new List<Schema> { oldAssmblSchema, newAssmblSchema }.Where(a => a != null).ToList();


      if (plantSchema != null && assmblSchemas.Any())
      {
        if (plnts.Any())
        {
          if (plnts.First().AssemblyInstanceId != null)
          {
            var firAssmblInstId = plnts.First().AssemblyInstanceId;
            if (firAssmblInstId != null && !firAssmblInstId.Equals(ElementId.InvalidElementId))
            {
              var firstAssemblyInstance = doc.GetElement(firAssmblInstId) as AssemblyInstance;
              var firstAssemblySchema = assmblSchemas.Where(a => firstAssemblyInstance.GetEntity(a).Schema != null).ToList();
              if (firstAssemblySchema.Any())
              {
                var plantElements = firstAssemblyInstance.GetMemberIds().Select(a => doc.GetElement(a)).Where(b => b.GetEntity(plantSchema).Schema != null).ToList();
                if (plantElements.Count == plnts.Count)
                {
                  foreach (var pl in plnts)
                  {
                    if (pl.AssemblyInstanceId == null)
                    {
                      result = false;
                      break;
                    }
                    var assmblyId = pl.AssemblyInstanceId;
                    if (assmblyId.Equals(ElementId.InvalidElementId) || assmblyId == null)
                    {
                      result = false;
                      break;
                    }
                    // The first plant sets asmblId. If a later plant differs, the result is false
                    // but asmblId keeps that first value.
                    if (asmblId == null)
                    {
                      asmblId = assmblyId;
                      continue;
                    }

                    if (!asmblId.Equals(assmblyId))
                    {
                      result = false;
                      break;
                    }
                  }
                }
                else
                {
                  result = false;
                }
              }
              else
              {
                result = false;
              }
            }
            else
            {
              result = false;
            }
          }
          else
          {
            result = false;
          }
        }
        else
        {
          result = false;
        }

        
      }
      else
      {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Returns the ids in line order. Lists of zero to two ids come back unchanged as a copy.
    /// Longer lists start from the first two ids, and each remaining id is placed through
    /// Main.AddNewTreeToTheRightPosition, which returns the new list. Example: [a,b,c,d] starts as
    /// [a,b], then c is placed, then d.
    /// </summary>
    public static List<string> GetTheRightOrderOfLineScatterElements(Document doc, List<string>  elementsOfLineScatter)
    {
      var resultList = new List<string>();
      if (!elementsOfLineScatter.Any())
      {
        return resultList;
      }

      var resElementsOfLineScatter = elementsOfLineScatter.ToList();
      if (resElementsOfLineScatter.Count < 3)
      {
        return resElementsOfLineScatter;
      }

      resultList = resElementsOfLineScatter.Take(2).ToList();
      resElementsOfLineScatter.RemoveRange(0, 2);
      while (resElementsOfLineScatter.Any())
      {
        var planted = resElementsOfLineScatter.First();
        resultList = Main.AddNewTreeToTheRightPosition(doc, resultList, planted);
        resElementsOfLineScatter.RemoveAt(0);
      }

      return resultList;
    }
    
    /// <summary>
    /// Returns the member location closest to pickedPnt, considering only FamilyInstance members. A
    /// point location counts as itself, and a curve location offers both end points. It returns
    /// null when no member has either kind of location. Because the test is strictly less-than, the
    /// first candidate found wins a tie.
    /// </summary>
    public static XYZ GetNearestPointFromAssembly(Document doc, AssemblyInstance asmbl, XYZ pickedPnt)
    {
      var distance = Double.MaxValue;
      XYZ result = null;

      var plants = asmbl.GetMemberIds().Select(a => doc.GetElement(a)).Where(b=>b is FamilyInstance).ToList();
      foreach (var plnt in plants)
      {
        var pnt = plnt.Location as LocationPoint;
        if (pnt != null)
        {
          var planetDistance = pickedPnt.DistanceTo(pnt.Point);
          if (planetDistance < distance)
          {
            result = pnt.Point;
            distance = planetDistance;
          }
        }
        else
        {
          var spl = plnt.Location as LocationCurve;
          if (spl != null)
          {
            var pnt1 = spl.Curve.GetEndPoint(0);
            var distance1 = pickedPnt.DistanceTo(pnt1);
            if (distance1 < distance)
            {
              result = pnt1;
              distance = distance1;
            }
            var pnt2 = spl.Curve.GetEndPoint(1);
            var distance2 = pickedPnt.DistanceTo(pnt2);
            if (distance2 < distance)
            {
              result = pnt2;
              distance = distance2;
            }
          }
        }
      }

      return result;
    }

    public static AssemblyInstance CreateAssembly(Document doc, TreeGroup treesElmnts,
      AssemblyInstance existingAssembly, bool skipAsmblDialog)
    {

      AssemblyInstance asmblyInstance = null;

      // Tree ids are parsed as 32-bit integers, so Trees must hold integer id strings, not unique
      // ids.
      var elementIds = treesElmnts.Trees.Select(a => new ElementId(Convert.ToInt32(a))).ToList();
      // With an existing assembly, its member set is replaced by the given trees instead of
      // creating a new assembly.
      if (existingAssembly != null)
      {
        using (var transaction = new Transaction(doc))
        {
          transaction.Start("SetAssemblyMembers");
          existingAssembly.SetMemberIds(elementIds);
          asmblyInstance = existingAssembly;
          transaction.Commit();
        }
      }
      else
      {
        using (var transaction = new Transaction(doc))
        {
          
            transaction.Start("CreateAssembly");

            try
            {
              // The new assembly is named under the planting category.
              asmblyInstance = AssemblyInstance.Create(doc, elementIds, new ElementId(BuiltInCategory.OST_Planting));
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException ex)
            {
              // This specific Revit error causes a rollback and posts a CannotAddTreeToAssembly
              // message. If posting fails, the global transaction operation type is set to
              // Rollback. If posting succeeds, the created message element is deleted in its own
              // transaction. Any other ArgumentException is caught without further action, so the
              // transaction is committed and null is returned.
              if (ex.Message.Contains("Only top-level put-in-place assemblies can be created in the project."))
              {
                ElementId messageId = null;
                transaction.RollBack();
                asmblyInstance = null;

                if (!CannotAddTreeToAssembly.Post(doc, out messageId))
                {
                  ApplicationSettings.TransactionOperationType = TransactionOperationType.Rollback;
                }
                else
                {
                  if (messageId != null)
                  {
                    using (var tr = new Transaction(doc))
                    {
                      tr.Start("DeleteMessage");
                      try
                      {
                        doc.Delete(messageId);
                        tr.Commit();
                      }
                      catch (Exception)
                      {
                        tr.RollBack();
                      }
                    }                    
                  }
                }                          
              }
            }

            // After the rollback path the transaction is no longer started, and committing it
            // there would throw, so the commit happens only while it is still open.
            if (transaction.GetStatus() == TransactionStatus.Started)
            {
              transaction.Commit();
            }
          
          
        }
      }

      // The tag and parameter are written only for a created or updated assembly, after the first
      // transaction has been committed.
      if (asmblyInstance != null)
      {
        SetAssemblyStorageAndParameter(doc, asmblyInstance, false, skipAsmblDialog);
      }

      return asmblyInstance;
    }

    /// <summary>
    /// Outside an updater, this opens its own transaction for the schema work and passes true as
    /// the second lookup flag. Inside an updater, no transaction is opened and false is passed. The
    /// "LineScatter" tag is written only when skipAsmblDialog is false. The parameter value is set
    /// afterward, outside this method's transaction.
    /// </summary>
    public static void SetAssemblyStorageAndParameter(Document doc, AssemblyInstance assemblyInstance, bool isUpdater, bool skipAsmblDialog)
    {
      Transaction t = null;
      if (!isUpdater)
      {
        t = new Transaction(doc);
        t.Start("SetAssemblySchemaAndParam");
      }
      var schema = StorageUtils.GetStorageIfExist(doc, !isUpdater, StorageMode.LineScatterAsmbl);
      if (schema != null)
      {
        if (!skipAsmblDialog)
        {
          StorageUtils.StorageShapes(doc, schema, assemblyInstance, "LineScatter",false);
        }
      }

      if (!isUpdater)
      {
        t.Commit();
      }

      AssemblyContentParameterSettings.Common.ParameterUtils.SetParameterValue(doc, assemblyInstance.Id, isUpdater);
    }
 

    public static void RunDisassemble(Document doc, AssemblyInstance existingAssembly)
    {
      using (var transaction = new Transaction(doc))
      {
        // The failure handler is attached before the transaction starts and detached after the
        // commit, so it is in place while the commit processes failures.
        doc.Application.FailuresProcessing += AssemblyDeleteTypeWarning.FailureProcessor;
        transaction.Start("DisassembleAssembly");
        existingAssembly.Disassemble();
        transaction.Commit();
        doc.Application.FailuresProcessing -= AssemblyDeleteTypeWarning.FailureProcessor;
      }
    }

    /// <summary>
    /// Without an existing assembly, returns true if any resolvable tree belongs to any assembly.
    /// With one, returns true only if some tree belongs to a different assembly. Trees with no
    /// assembly never count.
    /// </summary>
    public static bool CheckIfElementsInOtherAssemblies(Document doc, List<string>  trees, AssemblyInstance existingAssembly)
    {
      bool result;
      if (existingAssembly == null)
      {
        result = trees.Select(a => doc.GetElement(a)).Where(b => b != null).Where(c => c.AssemblyInstanceId != null).Any(d => d.AssemblyInstanceId != ElementId.InvalidElementId);
      }
      else
      {
        result = trees.Select(a => doc.GetElement(a)).Where(b => b != null).Where(c => c.AssemblyInstanceId != null).Where(d=> d.AssemblyInstanceId != ElementId.InvalidElementId).Any(e => e.AssemblyInstanceId != existingAssembly.Id);
      }
      return result;
    }
  }
}

/*
 * Static helpers that read and write assembly-content settings in a Revit document and push a
 * shared parameter value onto assembly instances. Candidate tags are found by opening each
 * assembly tag family and looking for the shared parameter whose GUID ParameterUtils supplies. A
 * default tag family can be loaded from the folder of the running add-in. Settings (chosen
 * attributes, separator, tag, apply-to-all flag) are written through StorageUtils inside
 * transactions, and SilentCreatingDefaultSettings seeds them when the parameter or tag is missing.
 * The apply methods call SetParameterValue per assembly inside a TransactionGroup assimilated into
 * one undo entry, and ApplyValue then copies values into Comments of elements linked through
 * extensible storage.
 */
using AssemblyContentParameterSettings.Common;
using AssemblyContentParameterSettings.Common.AppEnums;
using AssemblyContentParameterSettings.ParametersBL;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace AssemblyContentParameterSettings.MainBL
{
  /// <summary>
  /// Holds no state of its own; every method takes the document it works on and reads or writes
  /// only through it and the ParameterUtils/StorageUtils helpers.
  /// </summary>
  public static class Main
  {
    /// <summary>
    /// Returns one entry per assembly tag type whose family defines the assembly-content shared
    /// parameter; an empty list means no loaded tag family carries it.
    /// </summary>
    public static List<FamilySymb> GetAllAssemblyTags(Document doc)
    {
      List<FamilySymb> AsmblFamilyNamesLst = new List<FamilySymb>();

      // Element types are the tag family symbols, so a family with two types yields two items
      // here.
      var tagTypes = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_AssemblyTags).WhereElementIsElementType();

      var familyList = tagTypes.Cast<FamilySymbol>().ToList();

      foreach (var f in familyList)
      {

        // Opens a separate family document for this type's family; a family with several types is
        // therefore opened and scanned once per type.
        var fDoc = doc.EditFamily(f.Family);

        var q = new FilteredElementCollector(fDoc).OfClass(typeof(SharedParameterElement));

        var sharedParameters = q.Cast<SharedParameterElement>();

        bool HasSharedParam = false;
        Guid sharedPrmtrGUIB;

        foreach(var sp in sharedParameters)
        {
          // GUIDs are compared through their string forms, and the loop stops at the first shared
          // parameter that matches.
          sharedPrmtrGUIB = sp.GuidValue;

          string shrParUID = sharedPrmtrGUIB.ToString();

          sharedPrmtrGUIB = ParameterUtils.GetAsmblContParameterGUID();

          bool isGbindValEqual = (shrParUID == sharedPrmtrGUIB.ToString());

          if (isGbindValEqual == true)
          {
            HasSharedParam = true;
            break;
          }
        }//foreach end

        // Closed without saving before the result is recorded, since only the flag found above is
        // kept from the family document.
        fDoc.Close(false);

        if (HasSharedParam == true)
        {
          FamilySymb addFamSymb = new FamilySymb();

          addFamSymb.FamilyName = f.FamilyName;
          addFamSymb.FamilySymbol = f.Name;
          // Display label joins family and type, e.g. family "Tag A" with type "Standard" gives
          // "Tag A: Standard".
          addFamSymb.Name = $"{addFamSymb.FamilyName}: {addFamSymb.FamilySymbol}";
          addFamSymb.Id = f.Id;
          // UniqueId is taken from the family, not from the symbol whose Id is stored on the line
          // above.
          addFamSymb.UniqueId = f.Family.UniqueId;
          AsmblFamilyNamesLst.Add(addFamSymb);
        }
      }

      return AsmblFamilyNamesLst;
    }//GetAllAssemblyTags end

    /// <summary>
    /// Loads the tag family file shipped beside the add-in DLL; returns true only when the file
    /// exists, LoadFamily reports success and the transaction commits, and in that case loadedFaml
    /// holds the family.
    /// </summary>
    public static bool LoadDefaultTagFamily(Document doc, out Family loadedFaml)
    {
      bool isLoaded = false;

      loadedFaml = null;

      string assemblyFilePath;

      string uiAppLocation = Assembly.GetExecutingAssembly().Location;

      string loadDirectory = Path.GetDirectoryName(uiAppLocation);

      // File name comes from InfoSection and is joined to the folder of the executing assembly,
      // not to the document's folder.
      assemblyFilePath = Path.Combine(loadDirectory, InfoSection.TagFamilyFileName);

      bool isFamFileExist = File.Exists(assemblyFilePath);

      if (isFamFileExist == true)
      {
        using (Transaction tr = new Transaction(doc))
        {
          try
          {
            tr.Start("Loading Default Tag Family");

            bool isLoadedSucc = doc.LoadFamily(assemblyFilePath, out loadedFaml);

            tr.Commit();

            // Set only after Commit, so an exception from LoadFamily or Commit leaves the result
            // false.
            isLoaded = isLoadedSucc;
          }
          catch (Exception)
          {
          }
        }
      }
      return isLoaded;

    }//LoadDefaultTagFamily end

    /// <summary>
    /// Sets the parameter to false on every assembly tied to the line scatter, girder or area
    /// scatter storage, and also on the plain assemblies left over, which then get Comments
    /// propagated through ApplyValue.
    /// </summary>
    public static void ApplyToExistingAssemblies(Document activeDoc)
    {
      var AsmblSchemaGUID = ParameterUtils.GetAsmblContParameterGUID();

      var asmblySchema = StorageUtils.GetStorageIfExist(activeDoc, false, StorageMode.Assembly);

      var lnAsmblyShmea = StorageUtils.GetStorageIfExist(activeDoc, false, StorageMode.LineScatterAsmbl);

      var areaAsmblyShma = StorageUtils.GetStorageIfExist(activeDoc, false, StorageMode.AreaScatterAsmbl);

      var col = new FilteredElementCollector(activeDoc).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));

      // Keeps only instances whose category has a parent category equal to OST_Assemblies; this
      // list becomes the leftover set once the storage-tagged assemblies are subtracted below.
      var assemblyIds = col
             .Where(x => x.Category != null)
             .Where(x => x.Category.Parent != null)
             .Where(x => x.Category.Parent.Id != null)
             .Where(x => x.Category.Parent.Id.IntegerValue == (int)BuiltInCategory.OST_Assemblies)
             .Select(x => x.Id).ToList();

      using (TransactionGroup tg = new TransactionGroup(activeDoc))
      {
        tg.Start(Localizer.Translate("Assembly parameter settings"));

        //If match then we unbind parameter and set it false all
        if (asmblySchema != null || lnAsmblyShmea != null || areaAsmblyShma != null)
        {
          List<AssemblyInstance> girders = null;
          List<AssemblyInstance> lines = null;
          List<AssemblyInstance> areas = null;

          //Line scatter control
          if (lnAsmblyShmea != null)
          {
            // An instance counts as line scatter when GetEntity for that schema returns a valid
            // entity.
            lines = col.Where(x => x.GetEntity(lnAsmblyShmea).IsValid()).Cast<AssemblyInstance>().ToList();

            assemblyIds = assemblyIds.Except(lines.Select(x => x.Id)).ToList();
          }

          //Girders Control
          if (asmblySchema != null)
          {
            if (lnAsmblyShmea != null)
            {
              // Assemblies that also carry line-scatter data are excluded here, so such an
              // assembly is handled once, as a line, not again as a girder.
              girders = col.Where(x => x.GetEntity(asmblySchema).IsValid() && !x.GetEntity(lnAsmblyShmea).IsValid()).Cast<AssemblyInstance>().ToList();

              assemblyIds = assemblyIds.Except(girders.Select(x => x.Id)).ToList();
            }
            else
            {
              girders = col.Where(x => x.GetEntity(asmblySchema).IsValid()).Cast<AssemblyInstance>().ToList();

              assemblyIds = assemblyIds.Except(girders.Select(x => x.Id)).ToList();
            }
          }

          //Area Scatter Control
          if (areaAsmblyShma != null)
          {
            areas = col.Where(x => x.GetEntity(areaAsmblyShma).IsValid()).Cast<AssemblyInstance>().ToList();

            assemblyIds = assemblyIds.Except(areas.Select(x => x.Id)).ToList();
          }

          // All three storage-tagged groups get the same false value; the groups differ only in
          // how they were selected and removed from assemblyIds.
          if (girders != null)
          {
            if (ListHelper.IsAny(girders))
            {
              foreach (var g in girders)
              {
                ParameterUtils.SetParameterValue(activeDoc, g.Id, false);
              }
            }
          }

          if (lines != null)
          {
            if (ListHelper.IsAny(lines))
            {
              foreach (var li in lines)
              {
                ParameterUtils.SetParameterValue(activeDoc, li.Id, false);
              }
            }
          }

          if (areas != null)
          {
            if (ListHelper.IsAny(areas))
            {
              foreach (var ar in areas)
              {
                ParameterUtils.SetParameterValue(activeDoc, ar.Id, false);
              }
            }
          }
        }//End of girderOrlineMatch if

        //Set parameter on remaining existing assemblies
        if (assemblyIds != null)
        {
          // Only the leftover assemblies reach ApplyValue; the storage-tagged ones above are set
          // to false without any Comments propagation.
          if (ListHelper.IsAny(assemblyIds))
          {
            foreach (var inst in assemblyIds)
            {
              ParameterUtils.SetParameterValue(activeDoc, inst, false);
            }

            // ApplyValue writes parameters directly, so it needs this open transaction; it runs
            // after the per-assembly calls so the assembly parameter values it reads are already
            // set.
            using (Transaction tr = new Transaction(activeDoc))
            {
              tr.Start("Setting existing Assemblies");

              ApplyValue(activeDoc, assemblyIds);

              tr.Commit();
            }
          }
        }

        // Merges the inner transactions into a single undo step named by the group.
        tg.Assimilate();
      }

    }//ApplyToExistingAssemblies end

    /// <summary>
    /// For HVAC Systems or Ductwork assemblies that store a PipeNets dictionary, writes into each
    /// linked element's Comments either the assembly name or the assembly's content parameter,
    /// depending on that element's WhoDominates value; it must run inside an open transaction.
    /// </summary>
    static void ApplyValue(Document doc, List<ElementId> assemblyIds)
    {
      var schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.PlantingRegionAssemblyRead);

      var plntgRgionSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.PlantingRegionRead);

      var paramUID = ParameterUtils.GetAsmblContParameterGUID();

      // Both schemas are needed: one holds the assembly-to-element links, the other holds each
      // element's WhoDominates choice; if either is missing nothing is written.
      if (schema != null && plntgRgionSchema != null)
      {
        // Type names are matched exactly, so any other assembly type name is skipped even if it
        // has the storage.
        var assembliesWithData = assemblyIds.Select(x => doc.GetElement(x)).Cast<AssemblyInstance>().Where(x => x.AssemblyTypeName == "HVAC Systems" || x.AssemblyTypeName == "Ductwork").Where(x => x.HasExtensibleStorage(schema)).ToList();

        if (ListHelper.IsAny(assembliesWithData))
        {
          Field field = schema.GetField(FieldName.PipeNets);

          foreach (AssemblyInstance assembly in assembliesWithData)
          {
            Entity entity = assembly.GetEntity(schema);

            List<ElementId> ids = null;

            // Only the keys (linked element ids) are used; the string values of the dictionary are
            // ignored here.
            var dictionary = entity.Get<IDictionary<ElementId, string>>(field);

            if (dictionary != null)
            {
              if (dictionary.Any())
              {
                ids = dictionary.Keys.ToList();
              }
            }

            if (ids != null)
            {
              if (ListHelper.IsAny(ids))
              {
                foreach (var id in ids)
                {
                  var el = doc.GetElement(id);
                  // Ids whose elements no longer exist in the document are skipped.
                  if (el == null)
                  {
                    continue;
                  }

                  var plntRgnschFld = plntgRgionSchema.GetField(FieldName.WhoDominates);

                  if(plntRgnschFld != null)
                  {
                    // Elements without data under the planting-region schema are skipped.
                    if(el.GetEntity(plntgRgionSchema).Schema != null)
                    {
                      var ent = el.GetEntity(plntgRgionSchema);

                      string whoDominates = null;

                      whoDominates = ent.Get<string>(plntRgnschFld);

                      if (whoDominates != null)
                      {
                        if (whoDominates != string.Empty)
                        {
                          // "Assembly" dominance puts the assembly's name into the element's
                          // Comments.
                          if(whoDominates == DominatedParameter.Assembly.ToString())
                          {
                            var DefParam = el.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                            if(DefParam != null)
                            {
                              DefParam.Set(assembly.Name);
                            }
                          }
                          else if (whoDominates == DominatedParameter.Element.ToString())
                          {
                            // "Element" dominance copies the assembly's content parameter string
                            // into Comments, but only when it is non-null and non-empty, so an
                            // empty value leaves Comments untouched; any other WhoDominates value
                            // changes nothing.
                            var DefParam = el.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                            if (DefParam != null)
                            {
                              if(assembly.get_Parameter(paramUID) != null)
                              {
                                if(assembly.get_Parameter(paramUID).HasValue)
                                {
                                  if(assembly.get_Parameter(paramUID).AsString() != null)
                                  {
                                    if(assembly.get_Parameter(paramUID).AsString() != string.Empty)
                                    {
                                      var paramVal = assembly.get_Parameter(paramUID).AsString();
                                      DefParam.Set(paramVal);
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }//For each id end
              }
            }//if ids != null end
          }//For each assembly with data end
        }//Of assembliesWithData null or not
      }

    }

    /// <summary>
    /// Records the chosen tag's family and type names in document storage within its own
    /// transaction.
    /// </summary>
    public static void UpdateAssemblyTagOption(Document activeDoc, FamilySymb selectedTag)
    {
      using (Transaction tr = new Transaction(activeDoc))
      {
        tr.Start(Localizer.Translate("Setting Assembly tag"));

        StorageUtils.SetCurrentAsmblTag(activeDoc, selectedTag.FamilyName, selectedTag.FamilySymbol);

        tr.Commit();
      }
    }//UpdateAssemblyTagOption

    /// <summary>
    /// Stores the selected attribute names together with a parallel list of class strings, the
    /// separator and the apply-to-all value.
    /// </summary>
    public static void UpdateAssemblyParameterAttributes(Document activeDoc, List<FamlParameter> selectedAttributes, string sepr, string applyToAllValue)
    {
      List<string> attrClass = new List<string>();

      foreach (var attr in selectedAttributes)
      {
        bool isIstncParam = false;
        // The class is the GlobalType name, suffixed with FieldName.False only when
        // IsIntanceParameterForFamily is explicitly false; null or true gives the bare name, e.g.
        // General with false gives "General" followed by FieldName.False.
        if (attr.IsIntanceParameterForFamily.HasValue)
        {
          if (attr.IsIntanceParameterForFamily.Value == false)
          {
            isIstncParam = true;

            attrClass.Add($"{attr.GlobalType.ToString()}{FieldName.False}");
          }
        }

        if (isIstncParam == false)
        {
          attrClass.Add(attr.GlobalType.ToString());
        }
      }

      using (Transaction tr = new Transaction(activeDoc))
      {
        tr.Start(Localizer.Translate("Updating selected attributes"));

        // Names and class strings are built from the same list in the same order, so index i of
        // one matches index i of the other.
        StorageUtils.SetCurrentAsmblContSettings(activeDoc, selectedAttributes.Select(x => x.Name).ToList(), attrClass, sepr, applyToAllValue);

        tr.Commit();
      }
    }//UpdateAssemblyParameterAttributes

    /// <summary>
    /// Seeds default settings when the content parameter or the tag choice is missing, leaving
    /// existing ones in place; all changes form a single undo step.
    /// </summary>
    public static void SilentCreatingDefaultSettings(Document doc)
    {
      bool? isMty = false;
      // A false bool? formats as "False", which becomes the stored apply-to-all value.
      string isMtyString = isMty.ToString();

      using (TransactionGroup tg = new TransactionGroup(doc))
      {
        tg.Start(Localizer.Translate("Default assembly settings"));

        bool isPrmtrForCrtnExist = ParameterUtils.CheckIfParameterExist(doc);

        if (isPrmtrForCrtnExist == false)
        {
          // Any leftover parameter definition without a binding is removed first, so creating the
          // read-only parameter does not collide with it.
          ParameterUtils.DeleteExistingParameterIfExistsButWithoutBinding(doc);
          ParameterUtils.CreateReadOnlyParameter(doc);

          List<FamlParameter> selectedParameters = new List<FamlParameter>()
                    {
                      new FamlParameter()
                      {
                        Name = Localizer.Translate("Default Parameter"),
                        GlobalType = GlobalType.General,
                        GeneralParametersName = GeneralParameters.Amount
                      },
                      new FamlParameter()
                      {
                        Name = Localizer.Translate("Element Type"),
                        GlobalType = GlobalType.General,
                        GeneralParametersName = GeneralParameters.Type,
                        BuiltInName = BuiltInParameter.SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM
                      }
                    };

          // The two default attributes are stored with InfoSection.RemoveElement as the separator
          // and apply-to-all off.
          UpdateAssemblyParameterAttributes(doc, selectedParameters, InfoSection.RemoveElement, isMtyString);
        }

        // Only the returned flag is used; the tag from a previous session is not read here.
        var tag = ParameterUtils.CheckIfAssemblyTagExist(doc, out var prevSessnTag);

        if (tag == false)
        {
          Family loadedFaml = null;
          var loadingCondition = LoadDefaultTagFamily(doc, out loadedFaml);

          if (loadingCondition == true)
          {
            // The first type of the loaded family becomes the default tag.
            FamilySymbol firstFamSymbol = doc.GetElement(loadedFaml.GetFamilySymbolIds().First()) as FamilySymbol;

            FamilySymb selectedTag = new FamilySymb()
            {
              FamilyName = firstFamSymbol.FamilyName,
              FamilySymbol = firstFamSymbol.Name,
              Name = $"{firstFamSymbol.FamilyName}: {firstFamSymbol.Name}",
              Id = firstFamSymbol.Id
            };

            UpdateAssemblyTagOption(doc, selectedTag);
          }
        }

        tg.Assimilate();

      }
    }//SilentCreatingDefaultSettings end

    /// <summary>
    /// Same attribute-class encoding as UpdateAssemblyParameterAttributes, but also stores the
    /// tag's family and type names and the checkbox value in one write.
    /// </summary>
    public static void SaveCurrentState(Document activeDoc, List<FamlParameter> selectedAttributes, string sepr, FamilySymb selectedTag, string applyToAllCheckBoxValue)
    {
      List<string> attrClass = new List<string>();

      foreach (var attr in selectedAttributes)
      {
        bool isIstncParam = false;
        if (attr.IsIntanceParameterForFamily.HasValue)
        {
          if (attr.IsIntanceParameterForFamily.Value == false)
          {
            isIstncParam = true;

            attrClass.Add($"{attr.GlobalType.ToString()}{FieldName.False}");
          }
        }

        if (isIstncParam == false)
        {
          attrClass.Add(attr.GlobalType.ToString());
        }
      }

      using (Transaction tr = new Transaction(activeDoc))
      {
        tr.Start(Localizer.Translate("Saving current state"));

        StorageUtils.SaveCurrentAsmblContSettingsState(activeDoc, selectedAttributes.Select(x => $"{x.Name}").ToList(), attrClass, sepr, selectedTag.FamilyName, selectedTag.FamilySymbol, applyToAllCheckBoxValue);

        tr.Commit();
      }
    }

    /// <summary>
    /// Unlike ApplyToExistingAssemblies, takes every assembly instance without the parent-category
    /// filter or storage grouping, sets each to false and runs ApplyValue on all of them.
    /// </summary>
    public static void ApplyToAllAssemblies(Document activeDoc)
    {
      var col = new FilteredElementCollector(activeDoc).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));

      if (col != null)
      {
        if (col.Any())
        {
          using (TransactionGroup tg = new TransactionGroup(activeDoc))
          {
            tg.Start(Localizer.Translate("Assembly parameter settings"));

            foreach (var asmbl in col)
            {
              ParameterUtils.SetParameterValue(activeDoc, asmbl.Id, false);
            }

            using (Transaction tr = new Transaction(activeDoc))
            {
              tr.Start("Setting existing Assemblies");

              // The id list is built from the collector before ApplyValue resolves each id back to
              // an element.
              ApplyValue(activeDoc, col.Select(x => x.Id).ToList());

              tr.Commit();
            }

            tg.Assimilate();
          }
        }//Of any assembly exist control
      }//Null control

    }//ApplyToAllAssemblies end

    /// <summary>
    /// Targets assemblies where the content parameter exists but has no value yet, sets it to
    /// false, and does not run ApplyValue.
    /// </summary>
    public static void ApplyToNewAssembliesWithoutParameters(Document activeDoc)
    {
      var guidValue = ParameterUtils.GetAsmblContParameterGUID();

      var col = new FilteredElementCollector(activeDoc).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));

      // Assemblies without the parameter are dropped by the first filter, which also keeps the
      // HasValue check from running on null.
      var assemblyIds = col.Where(x => x.get_Parameter(guidValue) != null)
                                        .Where(x => !x.get_Parameter(guidValue).HasValue)
                                        .Select(x => x.Id).ToList();

      if(assemblyIds != null)
      {
        if (ListHelper.IsAny(assemblyIds))
        {
          using (TransactionGroup tg = new TransactionGroup(activeDoc))
          {
            tg.Start(Localizer.Translate("Assembly parameter settings"));

            foreach (var id in assemblyIds)
            {
              ParameterUtils.SetParameterValue(activeDoc, id, false);
            }

            tg.Assimilate();
          }//transaction group
        }
      }
    }//ApplyToNewAssembliesWithoutParameters end

    /// <summary>
    /// Uses the same query as ApplyToNewAssembliesWithoutParameters and returns true when at least
    /// one assembly has the parameter but no value.
    /// </summary>
    public static bool CheckIfAssembliesWithoutParameterValueExist(Document activeDoc)
    {
      bool result = false;

      var guidValue = ParameterUtils.GetAsmblContParameterGUID();
      var col = new FilteredElementCollector(activeDoc).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));

      var assemblyIds = col.Where(x => x.get_Parameter(guidValue) != null)
                                        .Where(x => !x.get_Parameter(guidValue).HasValue)
                                        .Select(x => x.Id).ToList();

      if(assemblyIds != null)
      {
        if (ListHelper.IsAny(assemblyIds))
        {
          result = true;
        }
      }

      return result;
    }//CheckIfAssembliesWithoutParameterValueExist end
  }//Class end
}//Namespace end

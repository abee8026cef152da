/*
 * Rebuilds the scattered elements that belong to one planting group. It first collects candidate
 * elements whose stored family data matches the requested group, has a scatter profile and allows
 * automatic updates. It then replays each one inside a single transaction group: load its
 * settings, reload its data, run the preview and apply the group changes. Failure suppression is
 * switched off for the batch and back on afterwards. Every path ends by resetting the shared
 * ScatterState set up at the start, because all exceptions are caught.
 */
using Autodesk.Revit.DB;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DisperseElementsNew.Common.Entities.ScatterBuild
{
  public static class AreaScatterBuilder
  {
    
    public static void RebuildScatterElements(Document doc, string plantingGroupGuid)
    {
      try
      {
        
        ScatterState.Initialize(doc, false);
        LogicalOrFilter logicalOrFilter = new LogicalOrFilter( new ElementClassFilter(typeof(AssemblyInstance)), new ElementClassFilter(typeof(Autodesk.Revit.DB.Group)));

        List<Element> list = new FilteredElementCollector(doc).WherePasses(logicalOrFilter).Where(e => e != null && e is FamilyInstance || e is AssemblyInstance).ToList();
        // No candidates: the shared state is reset before returning, so every Initialize is
        // matched by a Reset.
        if (!list.IsNotEmpty())
        {
          ScatterState.Reset();
          return;
        }

        // An element is kept only if it passes four checks in order: stored data with a non-blank
        // group guid, an exact ordinal match with plantingGroupGuid, a scatter profile for that
        // guid in the document, and the automatic-update flag.
        List<Element> list1 = new List<Element>();
        foreach (Element element in list)
        {
          MultipleFamiliesCollection multipleFamiliesCollection = ExtensibleStorageSchemaHolder.GetFromElement(element);
          if (string.IsNullOrWhiteSpace(multipleFamiliesCollection?.PlantingGroupGuid))
            continue;
          
          if (!multipleFamiliesCollection.PlantingGroupGuid.Equals(plantingGroupGuid))
            continue;
          
          ScatterProfile scatterProfile = ElementDataHelper.FindEntry(doc, multipleFamiliesCollection.PlantingGroupGuid);
          if (scatterProfile == null)
            continue;
          
          if (!multipleFamiliesCollection.AutomaticallyUpdateByPlantingGroup)
            continue;

          list1.Add(element);
        }

        // This stays off for the whole batch and is restored at the end even if the group fails,
        // because the surrounding exceptions are swallowed.
        FailureSuppressor.IsEnabled = false;
        try
        {
          using (TransactionGroup transactionGroup = new TransactionGroup(doc))
          {
              // The group gathers each element's transactions, and Assimilate merges them into one
              // undo entry.
              transactionGroup.Start(LocalizationHelper.Translate(ConstantPool.adp(469155661)));
            foreach (Element categoryId in list1)
            {
              try
              {
                DisperseSettings dataEntity;
                // Elements without stored settings are skipped; the loaded settings are then
                // replaced by the out value of the reload call.
                if ((dataEntity = PlacementSettingsStore.LoadSettingsFromElement(categoryId)) == null)
                  continue;
               
                ScatterViewModel scatterBuilder = new ScatterViewModel(doc, dataEntity) { isToolReady = false };
                // Restricting the related ids to this one element makes the later apply step act
                // on it alone.
                scatterBuilder.RelatedElementsIds = new List<ElementId>(){ categoryId.Id };

                if (!scatterBuilder.ReLoadDataByAssemblyInstance(doc, categoryId, out dataEntity))
                  continue;
                System.Nullable<bool> nullable;
                if (scatterBuilder == null)
                {
                  
                  nullable = new System.Nullable<bool>();
                }
                else
                {
                  ScatterViewModel scatterBuilder1 = scatterBuilder;
                  DisperseSettings dataEntity1 = dataEntity;
                  
                  nullable = scatterBuilder1.previewService?.Execute(dataEntity1, false);
                }
                
                nullable.GetValueOrDefault();
                if (scatterBuilder == null)
                  continue;
                scatterBuilder.ApplyEditGroupChanges();
              }
              catch (Exception ex)
              {
              }
            }
            // This is reached only if no exception escapes the loop; each element's own errors are
            // caught inside it.
            transactionGroup.Assimilate();
          }
        }
        catch
        {
        }
        FailureSuppressor.IsEnabled = true;
      }
      catch (Exception ex)
      {
      }
      // This runs on every path that does not return early.
      ScatterState.Reset();
    }
  }
}

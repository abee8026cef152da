/*
 * Reapplies scatter settings to each group or assembly that is linked to a given planting group
 * and set to update automatically. Matching elements are gathered first, then each is rebuilt
 * inside one transaction group through a ProfileSettingsViewModel and its preview controller. The
 * work runs between SharedState.BeginSession and EndSession, with RuntimeFlags.IsFeatureEnabled
 * held false during the rebuild. Errors are swallowed, both per element and for the whole call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;

namespace DisperseElementsNew.Common.Entities.ScatterBuild;

public static class AreaScatterBuilder
{
    public static void RebuildScatterElements(Document doc, string plantingGroupGuid)
    {
        try
        {
            SharedState.BeginSession(doc, false);

            // This filter checks no storage, so an element without a readable
            // MultipleFamiliesCollection is skipped in the loop below.
            var filter = new LogicalOrFilter(new ElementClassFilter(typeof(AssemblyInstance)),
                new ElementClassFilter(typeof(Group)));
            var scatterElements = new FilteredElementCollector(doc).WherePasses(filter)
                .Where(element => element?.IsValidObject == true)
                .ToList();
            if (!scatterElements.Any())
            {
                // The session is ended here because this return skips the EndSession call at the
                // end of the method.
                SharedState.EndSession();
                return;
            }

            var elementsToRebuild = new List<Element>();
            foreach (var element in scatterElements)
            {
                MultipleFamiliesCollection collection = AdvancedScatterStorage.ReadMultipleFamilies(element);
                if (string.IsNullOrWhiteSpace(collection?.PlantingGroupGuid))
                {
                    continue;
                }

                // The comparison is exact and case-sensitive.
                if (!collection.PlantingGroupGuid.Equals(plantingGroupGuid))
                {
                    continue;
                }

                var placementSettings = MiscHelpers.GetPlacementSettings(doc, collection.PlantingGroupGuid);
                if (placementSettings == null)
                {
                    continue;
                }

                if (!collection.AutomaticallyUpdateByPlantingGroup)
                {
                    continue;
                }

                elementsToRebuild.Add(element);
            }

            RuntimeFlags.IsFeatureEnabled = false;
            try
            {
                // Assimilate merges the transactions committed inside into one undo step. If an
                // error escapes before that, disposing the started group rolls all of them back.
                using (var transactionGroup = new TransactionGroup(doc))
                {
                    transactionGroup.Start(LocalizationStrings.Get(nameof(RebuildScatterElements)));
                    foreach (var element in elementsToRebuild)
                    {
                        // A failure on one element skips only that element.
                        try
                        {
                            var options = ResourceKeys.ReadPlacementOptions(element);
                            if (options == null)
                            {
                                continue;
                            }

                            // Each element gets its own view model, limited to that element
                            // through RelatedElementsIds and released after its scatter is
                            // applied.
                            var viewModel = new ProfileSettingsViewModel(doc, options) { isInitialized = false };
                            viewModel.RelatedElementsIds = new List<ElementId> { element.Id };
                            if (!viewModel.TryUpdateOptions(doc, element, out options))
                            {
                                continue;
                            }

                            viewModel.previewController?.ApplyScatter(options, false);
                            viewModel.Release();
                        }
                        catch (Exception)
                        {
                        }
                    }

                    transactionGroup.Assimilate();
                }
            }
            catch
            {
            }

            // This runs after the inner catch, so the flag is set back to true even when the
            // rebuild fails, whatever its earlier value was.
            RuntimeFlags.IsFeatureEnabled = true;
        }
        catch (Exception)
        {
        }

        SharedState.EndSession();
    }
}

/*
 * Unpacks a zipped planting group into a temp folder and reads its JSON description. It loads the
 * packed .rfa families and copies the floor type in from the remaining file. It then rebuilds the
 * group against the current document and hands it to the view model. The floor type and the family
 * types are matched by name after loading, so rows whose family and type names match nothing are
 * dropped silently. The temp folder is removed before and after, even when the import throws.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;

internal static class GroupExportHelpers {
    /// <summary>
    /// Returns the first match of the looked-up pattern as an int, or 0 when nothing matches.
    /// int.Parse throws on a match it cannot read as an int.
    /// </summary>
    private static int ExtractNumber(string text) {
        var match = Regex.Match(text, StringLookup.ke(726363458));
        return match.Success ? int.Parse(match.Value) : 0;
    }

    /// <summary>
    /// Reads a group that GroupExporter packed: loads its families, brings its floor type in from
    /// the template project beside them, finds each row's type by family and type name, and hands
    /// the group (a new one: new id, a name not yet taken) to the view model, which saves it.
    /// </summary>
    internal static void ImportGroup(string fileName, PlantingGroupsViewModel viewModel) {
        var doc = viewModel.Doc;
        // The folder is named after the archive, so two archives with the same file name share,
        // and wipe, the same folder.
        var tempFolder = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(fileName));
        if (Directory.Exists(tempFolder)) {
            Directory.Delete(tempFolder, true);
        }
        try {
            ZipFile.ExtractToDirectory(fileName, tempFolder);
            var jsonGroup = JsonConvert.DeserializeObject<JsonGroupWithVersion>(
                File.ReadAllText(Directory.GetFiles(tempFolder, "*.json").First()));
            using (var transaction = new Transaction(doc, "Import group")) {
                transaction.Start();
                foreach (var familyFile in Directory.GetFiles(tempFolder, "*.rfa")) {
                    doc.LoadFamily(familyFile, new FamilyLoadOptions(), out _);
                }
                transaction.Commit();
            }
            // The floor type travels in a project file of its own (the exporter's template).
            var template = Directory.GetFiles(tempFolder).FirstOrDefault(f => !f.EndsWith(".json") && !f.EndsWith(".rfa"));
            if (!string.IsNullOrEmpty(jsonGroup.FloorId) && template != null) {
                PlantingAreaSchedule.ServiceLocator.GetService<PlantingAreaSchedule.IElementTypeCopier>()
                    .CopyTypesFromFile(template, new List<string> { jsonGroup.FloorId }, doc);
            }
            var floorType = new FilteredElementCollector(doc).OfClass(typeof(FloorType))
                .FirstOrDefault(f => f.Name == jsonGroup.FloorName);
            var names = viewModel.ListOfGroups.Select(g => g.Name).ToList();
            var name = jsonGroup.Name;
            if (names.Contains(name)) {
                // The suffix is one above the highest number over all group names, not only those
                // sharing this name. For example, if ExtractNumber reads 2 from one existing name
                // and 0 from the rest, an import named "Beds" that collides becomes "Beds (3)".
                name = $"{jsonGroup.Name} ({names.Select(ExtractNumber).DefaultIfEmpty(0).Max() + 1})";
            }
            var group = new EnvPlantingGroup(doc, viewModel) {
                GuidValue = Guid.NewGuid().ToString(),
                Name = name,
                GridSize = jsonGroup.GridSize,
                FloorRepresentation = FloorRelationalConstants.GetFloorFromHelper(floorType?.UniqueId, doc),
                AlignWithOption = viewModel.ListForAlignWith.FirstOrDefault(x => x.RealName == jsonGroup.AlignWith),
                PlacingMethod = viewModel.ListForPlacingMethod.FirstOrDefault(x => x.RealName == jsonGroup.PlacingMethod),
                CreateTypeSchedule = jsonGroup.CreateTypeSchedule
            };
            var symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
            foreach (var jsonType in jsonGroup.Types) {
                var symbol = symbols.FirstOrDefault(s => s.Name == jsonType.TypeName && s.Family?.Name == jsonType.FamilyName);
                if (symbol == null) { continue; }
                group.Types.Add(new EnvTypeRatio(group, doc) {
                    Type = new EnvPlantingFamilySymbol(symbol),
                    RatioPercent = jsonType.RatioPercent * 100.0,
                    RatioAmount = jsonType.RatioAmount,
                    Spacing = jsonType.NoOverlap,
                    Density = jsonType.Density
                });
            }
            viewModel.AddImportedGroupAndSaveChanges(group);
        }
        finally {
            if (Directory.Exists(tempFolder)) {
                Directory.Delete(tempFolder, true);
            }
        }
    }
}

/*
 * Packs a planting group into one archive: a JSON description, an .rfa per family used by its rows
 * and, when the floor type copies out, a project file holding that type. Everything is staged in a
 * temp folder named after the sanitized group name. The folder is zipped beside itself and the
 * archive is moved onto fileName, replacing any existing file. The folder is deleted in all cases.
 * GroupExportHelpers.ImportGroup reads this layout back.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;

internal static class GroupExporter {
    internal static void ExportGroup(EnvPlantingGroup group, string fileName, Document doc) {
        var folderName = FileSystemBL.SanitizeFileName(group.Name);
        var tempFolder = Path.Combine(Path.GetTempPath(), folderName);
        var zipRoute = Path.Combine(tempFolder, folderName + ".zip");
        try {
            if (Directory.Exists(tempFolder)) {
                Directory.Delete(tempFolder, true);
            }
            Directory.CreateDirectory(tempFolder);
            // Stays empty unless the copier reports the floor type as copied, and an empty value
            // makes the importer skip the template.
            var floorId = string.Empty;
            if (group.FloorRepresentation != null && 
                !group.FloorRepresentation.IsNone &&
                group.FloorRepresentation.Id != ElementId.InvalidElementId)
            {
                var uniqueId = doc.GetElement(group.FloorRepresentation.Id)?.UniqueId;
                if (!string.IsNullOrEmpty(uniqueId)) {
                    var copier = PlantingAreaSchedule.ServiceLocator.GetService<PlantingAreaSchedule.IElementTypeCopier>();
                    var uniqueIds = new List<string> { uniqueId };
                    // zipRoute is a path inside the staging folder at this point. The importer
                    // reads the floor type from the file there that is neither JSON nor .rfa.
                    var copyResult = copier.CopyTypesToNewDocument(
                        doc,
                        uniqueIds,
                        zipRoute);
                    if (copyResult != null && copyResult.GetCopiedUniqueIds().Any()) {
                        floorId = uniqueId;
                    }
                }
            }
            var groupObject = new JsonGroupWithVersion {
                GuidValue = group.GuidValue,
                Name = group.Name,
                GridSize = group.GridSize,
                FloorId = floorId,
                FloorName = group.FloorRepresentation?.Name,
                AlignWith = group.AlignWithOption?.RealName ??
                    GroupNameLogicType.FinishBot,
                PlacingMethod = group.PlacingMethod?.RealName ??
                    PlacingMethod.Dense,
                CreateTypeSchedule = group.CreateTypeSchedule,
                RevitVersion = doc.Application.VersionNumber,
                Types = group.Types
                    .Where(myType => myType.Type != null)
                    .Select(PlantingGroupsVM_Extentions.ToJsonType)
                    .ToList()
            };
            string jsonGroup = JsonConvert.SerializeObject(
                groupObject, 
                Formatting.Indented);
            // This file name uses the sanitized folder name.
            File.WriteAllText(Path.Combine(tempFolder, folderName + ".json"), jsonGroup);
            var typeRelations = group.Types
                .Where(myType => myType.Type != null)
                .GroupBy(myType => myType.Type.Id)
                .Select(groupByElementId => groupByElementId.First());
            foreach (var pair in typeRelations) {
                var typeAsFamilySymbol = doc.GetElement(pair.Type.Id) as FamilySymbol;
                var familyForEditing = typeAsFamilySymbol?.Family;
                if (familyForEditing == null) { continue; }
                if (familyForEditing.IsEditable) {
                    // EditFamily opens the family as a separate document, which is closed without
                    // further saving once SaveAs has written it.
                    Document famDoc = doc.EditFamily(familyForEditing);
                    if (famDoc != null) {
                        var folderFamEditName = FileSystemBL.SanitizeFileName(familyForEditing.Name) + ".rfa";
                        var path = Path.Combine(tempFolder, folderFamEditName);
                        if (!Directory.Exists(path)) {
                            famDoc.SaveAs(path, new SaveAsOptions() {
                                OverwriteExistingFile = true
                            });
                            famDoc.Close(false);
                        }
                    }
                }
            }
            FileSystemBL.DeleteFilesMatchingPattern(tempFolder);
            // The archive is built beside the staging folder rather than in it, so it does not
            // pack itself. For example, a folder Temp\Beds gives Temp\Beds.zip.
            zipRoute = tempFolder + ".zip";
            if (File.Exists(zipRoute)) {
                File.Delete(zipRoute);
            }
            ZipFile.CreateFromDirectory(tempFolder, zipRoute);
            if (File.Exists(fileName)) {
                File.Delete(fileName);
            }
            File.Move(zipRoute, fileName);
        }
        catch (Exception) {
            throw;
        }
        finally {
            // Runs on success and on failure, so no staging folder is left behind.
            if (Directory.Exists(tempFolder)) {
                Directory.Delete(tempFolder, true);
            }
        }
    }
}

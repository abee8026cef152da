/*
 * Static helpers that turn chosen planting geometry into Revit family files and into lists for the
 * UI. One path reads the geometry of a selected family and writes it into a new temporary .rfa.
 * That file is named from hash codes of the selection, and a preview image is then built from it.
 * Another path collects the chosen geometries per view type and detail level. Each default entry's
 * file is opened and saved again, packed, and its matching files deleted, before the collection
 * goes to the family update routine. Two list builders return ListCollectionViews that start with
 * a "none" entry.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Helpers;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.Views;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Data;
using Document = Autodesk.Revit.DB.Document;

namespace PlantingFamilyManager.Main
{
    public static class ModifyGraphicBL
    {
        /// <summary>
        /// Returns true only when geometry was found and SettingPreviewImage reports success; with
        /// no geometry, no file is written and false is returned.
        /// </summary>
        public static bool ConfigureCurrentSelectedFamily(Document doc, FamilyGraphicSelectorViewModel familyGraphicSelectorViewModel,
            EnvPlantingGeometry envPlantingGeometry, PlantingFamilyViewModel ownerViewModel)
        {
            bool ready = false;
            // Fills envPlantingGeometry.Geometries from the current selection; the Any() check
            // below depends on this running first.
            RevitGeometryBL.GettingGeometryFromFamily(familyGraphicSelectorViewModel, envPlantingGeometry);
            // then if not null, we recreate family in the temp folder
            if (envPlantingGeometry.Geometries.Any())
            {
                var temppath = Path.GetTempPath();
                // prepare the family document for save as a temp rfa
                var newDoc = doc.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);
                // Material parameters are added to the new family document before the geometry is
                // copied into it.
                ParametersBL.CreateMaterialFamilyParameters(newDoc, envPlantingGeometry);
                RevitGeometryBL.SettingGeometryToNewFamily(newDoc, envPlantingGeometry,
                    familyGraphicSelectorViewModel.SelectedViewType);
                // update the document preview settings
                var preview = newDoc.GetDocumentPreviewSettings();
                // Makes Revit refresh the preview view when the document is saved, so the saved
                // file carries a current thumbnail.
                preview.ForceViewUpdate(true);
                // for saving :
                var newfamilysaveAsOption = new SaveAsOptions();
                // The same selection always produces the same path, so without overwrite a second
                // SaveAs for that selection would hit an existing file.
                newfamilysaveAsOption.OverwriteExistingFile = true;
                newfamilysaveAsOption.MaximumBackups = 1;
                // Hash codes of family name, view type, family type name and detail level are
                // joined with no separator; hashes 12, 3, 45 and 1 give "123451.rfa" in the temp
                // folder.
                var path =
                    $"{temppath}{familyGraphicSelectorViewModel.FamilyName.GetHashCode()}{familyGraphicSelectorViewModel.SelectedViewType.GetHashCode()}{familyGraphicSelectorViewModel.SelectedFamilyType.Name.GetHashCode()}{familyGraphicSelectorViewModel.SelectedDetailLevel.GetHashCode()}.rfa";
                // The temp path is stored on the cached preview item so later steps can find this
                // file.
                familyGraphicSelectorViewModel.SelectedCachedPreviewItem.FilePathInTemp = path;
                newDoc.SaveAs(path, newfamilysaveAsOption);
                // The family document is closed before its saved file is passed to
                // SettingPreviewImage by path.
                newDoc.Close();
                ready = CommonRevitBL.SettingPreviewImage(doc, envPlantingGeometry, path,
                    familyGraphicSelectorViewModel.SelectedViewType, ownerViewModel);
                // Copies the image that SettingPreviewImage placed on envPlantingGeometry into the
                // cached preview item.
                familyGraphicSelectorViewModel.SelectedCachedPreviewItem.PreviewImage =
                    envPlantingGeometry.GeometryImage;
            }

            return ready;
        }

        /// <summary>
        /// With NeedDetails the collection gets six entries, 2D and 3D at coarse, medium and fine;
        /// otherwise two entries, with Undefined detail level, taken from the coarse selections.
        /// </summary>
        public static void CombineSelectedGeometriesToOneFamily(ModifyGraphRepresentationViewModel modifyGraphRepresentationViewModel,
            EnvPlantingFamilySymbol currentSymbol, List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            var familyGeometriesForCombine =
                new EnvFamilyGeometriesForCombineCollection(currentSymbol, modifyGraphRepresentationViewModel);
            var needDetails = modifyGraphRepresentationViewModel.NeedDetails;
            if (needDetails)
            {
                familyGeometriesForCombine.UpdateOrCreateFamilyGeometry(
                    modifyGraphRepresentationViewModel.SelectedPlantingGeometry2dCoarse,
                    ViewDetailLevel.Coarse, ViewType.FloorPlan);
                familyGeometriesForCombine.UpdateOrCreateFamilyGeometry(
                    modifyGraphRepresentationViewModel.SelectedPlantingGeometry2dMedium,
                    ViewDetailLevel.Medium, ViewType.FloorPlan);
                familyGeometriesForCombine.UpdateOrCreateFamilyGeometry(
                    modifyGraphRepresentationViewModel.SelectedPlantingGeometry2dFine,
                    ViewDetailLevel.Fine, ViewType.FloorPlan);
                familyGeometriesForCombine.UpdateOrCreateFamilyGeometry(
                    modifyGraphRepresentationViewModel.SelectedPlantingGeometry3dCoarse,
                    ViewDetailLevel.Coarse, ViewType.ThreeD);
                familyGeometriesForCombine.UpdateOrCreateFamilyGeometry(
                    modifyGraphRepresentationViewModel.SelectedPlantingGeometry3dMedium,
                    ViewDetailLevel.Medium, ViewType.ThreeD);
                familyGeometriesForCombine.UpdateOrCreateFamilyGeometry(
                    modifyGraphRepresentationViewModel.SelectedPlantingGeometry3dFine, ViewDetailLevel.Fine,
                    ViewType.ThreeD);
            }
            else
            {
                familyGeometriesForCombine.UpdateOrCreateFamilyGeometry(
                    modifyGraphRepresentationViewModel.SelectedPlantingGeometry2dCoarse,
                    ViewDetailLevel.Undefined, ViewType.FloorPlan);
                familyGeometriesForCombine.UpdateOrCreateFamilyGeometry(
                    modifyGraphRepresentationViewModel.SelectedPlantingGeometry3dCoarse,
                    ViewDetailLevel.Undefined, ViewType.ThreeD);
            }

            // Files are processed before UpdateFamilyGeometry receives the same collection.
            ContinueCombineSelectedGeometriesToOneFamily(modifyGraphRepresentationViewModel.Doc,
                familyGeometriesForCombine);
            FamilesBL.UpdateFamilyGeometry(modifyGraphRepresentationViewModel.Doc, currentSymbol.RecoveryStorage,
                familyGeometriesForCombine, addedGraphicsFamilies);
        }

        /// <summary>
        /// setted2D holds the result of the last preview built in the loop, and stays false when
        /// every geometry already has an image.
        /// </summary>
        public static ListCollectionView GetAllExistingGeometriesFromDirectory(Autodesk.Revit.DB.Document doc,
            string customCollectionFolderPath, ViewType viewType,
            PlantingFamilyViewModel ownerPlantingFamilyViewModel, string libType, out bool setted2D, bool isDefaultLibrary = false)
        {
            setted2D = false;
            var existingGeometries =
                FileSystemBL.GetAllPathsOfExistingGeometries(customCollectionFolderPath, viewType,
                    libType, isDefaultLibrary);
            foreach (var existingGeometrie in existingGeometries)
            {
                // Previews are built only for entries that have no image yet.
                if (existingGeometrie.GeometryImage==null)
                {
                    setted2D = CommonRevitBL.SettingPreviewImage(doc,
                        existingGeometrie, existingGeometrie.Path, viewType, ownerPlantingFamilyViewModel);
                }
            }

            // The "none" entry is inserted after the preview loop, so it is never passed to
            // SettingPreviewImage; it sits at index 0 with SortIndexList 0.
            existingGeometries.Insert(0, new EnvPlantingGeometry {NoneListItem = true, SortIndexList = 0});
            // Casting to the shared base type lets the view hold geometry entries and the "none"
            // entry in one list.
            var listCollection = existingGeometries.Cast<EnvViewGeometryEntity>().ToList();
            ListCollectionView lcv =
                new ListCollectionView(listCollection);
            return lcv;
        }

        public static ListCollectionView GetAllExistingRpcFamilies(Document doc,
            ModifyGraphRepresentationView _modifyGraphRepresentationView)
        {
            var existingRpcs = RPWelsavoBL.GetAllRPCGeometries(doc, _modifyGraphRepresentationView);
            // Same pattern as the geometry list: a "none" entry at index 0, then a cast to the
            // base type.
            existingRpcs.Insert(0, new EnvRPCGeometry {NoneListItem = true, SortIndexList = 0});
            var listCollection = existingRpcs.Cast<EnvViewGeometryEntity>().ToList();
            ListCollectionView lcv =
                new ListCollectionView(listCollection);
            return lcv;
        }
        private static void ContinueCombineSelectedGeometriesToOneFamily(Document doc,
            EnvFamilyGeometriesForCombineCollection familyGeometries)
        {
            // Entries are processed only if they are flagged DefaultGeometry and
            // IsFamilyPathMissing returns true; all others are skipped.
            foreach (var familyGeometry in familyGeometries.ToCombineList)
            {
                if (familyGeometry.DefaultGeometry)
                {
                    var success = FileSystemBL.IsFamilyPathMissing(familyGeometry);
                    if (success)
                        ContinueCombineSelectedGeometriesToOneFamily(doc, familyGeometry);
                }
            }
        }

        private static void ContinueCombineSelectedGeometriesToOneFamily(Document doc,
            EnvFamilyGeometriesForCombine familyGeometry)
        {
            // The order is fixed: the file is opened and saved first, then packed and placed, and
            // only after that are files matching RfaPath deleted.
            reloadNestedFamiliesInFamilyAndSaveFamily(doc, familyGeometry);
            FileSystemBL.PackAndPlaceFamily(familyGeometry);
            FileSystemBL.DeleteMatchingFiles(familyGeometry.RfaPath);
        }
        
        private static void reloadNestedFamiliesInFamilyAndSaveFamily(Document doc,
            EnvFamilyGeometriesForCombine familyGeometry)

        {
            // Opens the family at RfaPath and closes it with saving of modifications enabled, then
            // disposes the document object.
            var familyDocument = doc.Application.OpenDocumentFile(familyGeometry.RfaPath);
            familyDocument.Close(true);
            familyDocument.Dispose();
        }
    }
}

/*
 * Helpers that build Revit family files from selected planting geometry and list the geometries a
 * user can pick from. ConfigureCurrentSelectedFamily copies a family's geometry into a new family
 * document, saves it to the temp folder and sets a preview image.
 * CombineSelectedGeometriesToOneFamily gathers the selected geometry for each view type and detail
 * level. It then loads default-geometry family files whose paths are unresolved and passes
 * everything to FamilesBL.UpdateFamilyGeometry. The two Get methods return ListCollectionViews
 * whose first item, at index 0, is a "none" entry.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlantingFamilyManager.Constants;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using System.Windows.Data;

namespace PlantingFamilyManager.Main
{
    public static class ModifyGraphicBL
    {
        /// <summary>
        /// Returns false when no geometry is extracted, and in that case nothing is created or
        /// saved. Otherwise the result is whatever SettingPreviewImage returns.
        /// </summary>
        public static bool ConfigureCurrentSelectedFamily(Document doc, FamilyGraphicSelectorViewModel familyGraphicSelectorViewModel, 
            EnvPlantingGeometry envPlantingGeometry, PlantingFamilyViewModel ownerViewModel)
        {
            var result = false;

            // Fills envPlantingGeometry.Geometries, which the check below reads.
            RevitGeometryBL.GettingGeometryFromFamily(familyGraphicSelectorViewModel, envPlantingGeometry);

            if(CollectionHelper.IsNotNullOrEmpty(envPlantingGeometry.Geometries))
            {
                var tempPath = Path.GetTempPath();
                var newFamDocument = doc.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);

                // Material parameters are added to the new family before the geometry is placed
                // into it for the selected view type.
                ParametersBL.CreateMaterialFamilyParameters(newFamDocument, envPlantingGeometry);
                RevitGeometryBL.SettingGeometryToNewFamily(newFamDocument, envPlantingGeometry, familyGraphicSelectorViewModel.SelectedViewType);

                var previewSettings = newFamDocument.GetDocumentPreviewSettings();
                // Makes Revit regenerate the preview view when the document is saved, so the saved
                // file carries a current preview.
                previewSettings.ForceViewUpdate(true);

                var saveAsOptions = new SaveAsOptions();
                // With overwrite on, saving the same selection again replaces the earlier temp
                // file instead of failing.
                saveAsOptions.OverwriteExistingFile = true;
                saveAsOptions.MaximumBackups = 1;

                // The name joins hash codes of family name, view type, family type name and detail
                // level with underscores, plus the rfa extension. Equal values give equal hash
                // codes, so repeating a selection reuses the same path.
                var fileName = $@"{tempPath}" +
                               $"{familyGraphicSelectorViewModel.FamilyName.GetHashCode()}_{familyGraphicSelectorViewModel.SelectedViewType.GetHashCode()}_{familyGraphicSelectorViewModel.SelectedFamilyType.Name.GetHashCode()}_{familyGraphicSelectorViewModel.SelectedDetailLevel.GetHashCode()}" + $@".{RevitConstants.Main.FileExt.Rfa}";

                // The path is stored on the cached preview item so that item can find its temp
                // file later.
                familyGraphicSelectorViewModel.SelectedCachedPreviewItem.FilePathInTemp = fileName;

                newFamDocument.SaveAs(fileName, saveAsOptions);
                // The family must be saved and closed before SettingPreviewImage below works from
                // fileName.
                newFamDocument.Close();

                result = CommonRevitBL.SettingPreviewImage(doc, envPlantingGeometry, fileName, familyGraphicSelectorViewModel.SelectedViewType, ownerViewModel);
                // Copies the GeometryImage as it stands after the preview call into the cached
                // item.
                familyGraphicSelectorViewModel.SelectedCachedPreviewItem.PreviewImage = envPlantingGeometry.GeometryImage;
            }

            return result;
        }
        
        public static void CombineSelectedGeometriesToOneFamily(ModifyGraphRepresentationViewModel modifyGraphRepresentationViewModel, 
            EnvPlantingFamilySymbol currentSymbol, List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            var envFamilyGeometriesForCombineCollection = new EnvFamilyGeometriesForCombineCollection(currentSymbol, modifyGraphRepresentationViewModel);
            
            // With details, six slots are filled: floor plan and 3D for each of Coarse, Medium and
            // Fine. Without details, only the two Coarse selections are used, and they are stored
            // under ViewDetailLevel.Undefined.
            if(modifyGraphRepresentationViewModel.NeedDetails)
            {
                envFamilyGeometriesForCombineCollection.UpdateOrCreateFamilyGeometry(modifyGraphRepresentationViewModel.SelectedPlantingGeometry2dCoarse, ViewDetailLevel.Coarse, ViewType.FloorPlan);
                envFamilyGeometriesForCombineCollection.UpdateOrCreateFamilyGeometry(modifyGraphRepresentationViewModel.SelectedPlantingGeometry2dMedium, ViewDetailLevel.Medium, ViewType.FloorPlan);
                envFamilyGeometriesForCombineCollection.UpdateOrCreateFamilyGeometry(modifyGraphRepresentationViewModel.SelectedPlantingGeometry2dFine, ViewDetailLevel.Fine, ViewType.FloorPlan);
                envFamilyGeometriesForCombineCollection.UpdateOrCreateFamilyGeometry(modifyGraphRepresentationViewModel.SelectedPlantingGeometry3dCoarse, ViewDetailLevel.Coarse, ViewType.ThreeD);
                envFamilyGeometriesForCombineCollection.UpdateOrCreateFamilyGeometry(modifyGraphRepresentationViewModel.SelectedPlantingGeometry3dMedium, ViewDetailLevel.Medium, ViewType.ThreeD);
                envFamilyGeometriesForCombineCollection.UpdateOrCreateFamilyGeometry(modifyGraphRepresentationViewModel.SelectedPlantingGeometry3dFine, ViewDetailLevel.Fine, ViewType.ThreeD);
            }
            else
            {
                envFamilyGeometriesForCombineCollection.UpdateOrCreateFamilyGeometry(modifyGraphRepresentationViewModel.SelectedPlantingGeometry2dCoarse, ViewDetailLevel.Undefined, ViewType.FloorPlan);
                envFamilyGeometriesForCombineCollection.UpdateOrCreateFamilyGeometry(modifyGraphRepresentationViewModel.SelectedPlantingGeometry3dCoarse, ViewDetailLevel.Undefined, ViewType.ThreeD);
            }
            
            // Runs before UpdateFamilyGeometry, so any default family files it prepares are in
            // place when the geometry is combined.
            LoadNeededRfaFiles(modifyGraphRepresentationViewModel.Doc, envFamilyGeometriesForCombineCollection);

            FamilesBL.UpdateFamilyGeometry(modifyGraphRepresentationViewModel.Doc, currentSymbol.RecoveryStorage, envFamilyGeometriesForCombineCollection, addedGraphicsFamilies);
        }

        public static ListCollectionView GetAllExistingGeometriesFromDirectory(Document doc, string customCollectionFolderPath, ViewType viewType, 
            PlantingFamilyViewModel ownerPlantingFamilyViewModel, string libType, out bool setted2D, bool isDefaultLibrary)
        {
            // Stays false when every geometry already has an image. Each SettingPreviewImage call
            // overwrites it, so the last call made decides the value.
            setted2D = false;

            var listOfDetailLvlFromFolder = FileSystemBL.GetAllPathsOfExistingGeometries(customCollectionFolderPath, viewType, libType, isDefaultLibrary);

            foreach (EnvPlantingGeometry plantingGeometries in listOfDetailLvlFromFolder)
            {
                if(plantingGeometries.GeometryImage == null)
                {
                    setted2D = CommonRevitBL.SettingPreviewImage(doc, plantingGeometries, plantingGeometries.Path, viewType, ownerPlantingFamilyViewModel);
                }
            }

            // The "none" entry is inserted after the preview loop, so it never gets a preview
            // call. SortIndexList 0 pairs it with index 0.
            listOfDetailLvlFromFolder.Insert(0, new EnvPlantingGeometry() { NoneListItem = true, SortIndexList = 0 });

            // The list is cast to the base entity type so the view holds EnvViewGeometryEntity
            // items.
            ListCollectionView observableCollection = new ListCollectionView((listOfDetailLvlFromFolder.Cast<EnvViewGeometryEntity>().ToList()));

            return observableCollection;
        }

        public static ListCollectionView GetAllExistingRpcFamilies(Document doc, ModifyGraphRepresentationView _modifyGraphRepresentationView)
        {
            var listOfRpcFamilies = RPWelsavoBL.GetAllRPCGeometries(doc, _modifyGraphRepresentationView);
            // Same leading "none" entry as for folder geometries, here for RPC geometries.
            listOfRpcFamilies.Insert(0, new EnvRPCGeometry() { NoneListItem = true, SortIndexList = 0 });
            var rpcFamilies = listOfRpcFamilies.Cast<EnvViewGeometryEntity>().ToList();
            ListCollectionView observableCollection = new ListCollectionView(rpcFamilies);

            return observableCollection;
        }
        
        /// <summary>
        /// Only entries marked DefaultGeometry for which IsFamilyPathUnresolved returns true are
        /// processed. Other entries are left as they are.
        /// </summary>
        private static void LoadNeededRfaFiles(Document doc, EnvFamilyGeometriesForCombineCollection envFamilyGeometriesForCombineCollection)
        {
            foreach (var envFamilyGeometriesForCombine in envFamilyGeometriesForCombineCollection.ToCombineList)
            {
                if(envFamilyGeometriesForCombine.DefaultGeometry)
                {
                    var exists = FileSystemBL.IsFamilyPathUnresolved(envFamilyGeometriesForCombine);

                    if (exists)
                    {
                        LoadNeededRfaFiles(doc, envFamilyGeometriesForCombine);
                    }
                }

            }
        }

        /// <summary>
        /// For one entry, in order: the rfa is opened and saved, FileSystemBL.PackAndPlaceFamily
        /// runs, and then files matching the RfaPath pattern are deleted. The deletion comes last
        /// because the first two steps still use that file.
        /// </summary>
        private static void LoadNeededRfaFiles(Document doc, EnvFamilyGeometriesForCombine envFamilyGeometriesForCombine)
        {
            OpenAndCloseNeededFileWithEvents(doc, envFamilyGeometriesForCombine);
            FileSystemBL.PackAndPlaceFamily(envFamilyGeometriesForCombine);
            FileSystemBL.DeleteFilesMatchingPattern(envFamilyGeometriesForCombine.RfaPath);
        }
        
        private static void OpenAndCloseNeededFileWithEvents(Document doc, EnvFamilyGeometriesForCombine envFamilyGeometriesForCombine)
        {
            var famDoc = doc.Application.OpenDocumentFile(envFamilyGeometriesForCombine.RfaPath);
            // Close(true) saves the family before closing. Dispose then releases the document
            // object.
            famDoc.Close(true);
            famDoc.Dispose();
        }
    }
}

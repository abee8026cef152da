/*
 * Manages the files behind planting geometries and related assets: each geometry is stored on disk
 * as an archive with a custom extension that holds a family file and a preview image. Loading
 * copies an archive into the temp folder, renames it to .zip and extracts it there. Saving or
 * renaming extracts the archive, renames the files inside it, re-zips it and moves it back into a
 * collection folder, updating the geometry's path properties along the way. Revit documents are
 * saved into the temp folder and then closed, so a Document passed in can't be used afterwards.
 * Other helpers read and write RPC preview images, store a language setting in the current user's
 * registry and clean up temp files.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Interfaces;
using PlantingFamilyManager.LanguageManager;
using PlantingFamilyManager.Models;
using PlantingFamilyManager.Models.Settings;
using PlantingFamilyManager.Views;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Interfaces;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using static PlantingFamilyManager.Models.Commons;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Stateless helpers. Working folders are built under Path.GetTempPath(), which ends with a
    /// directory separator, so several paths are formed by plain string concatenation instead of
    /// Path.Combine.
    /// </summary>
    public static class FileSystemBL
    {
        /// <summary>
        /// Save newly created family in custom collection path. Save as .zip aswell as .fammodel.
        /// </summary>
        /// <param name="customCollectionPath"></param>
        /// <param name="envPlantingGeometry"></param>
        /// <param name="familyGraphicSelectorViewModel"></param>
        /// <param name="fileExtension"></param>
        public static void SaveNewlyCreatedFamily(string customCollectionPath,
            EnvPlantingGeometry envPlantingGeometry,
            FamilyGraphicSelectorViewModel familyGraphicSelectorViewModel,
            string fileExtension)
        {
            // The final destination is the collection folder's subfolder for the running major
            // Revit version; it is created further down only if it is missing.
            var tempDirectoryPath = Path.Combine(customCollectionPath, ApplicationSettings.MajorRevitVersion);
            string fileExtensionFolderFormat = string.Empty;

            // Only the Schedule and Detail extensions add a folder suffix; any other extension
            // leaves the suffix empty, so the working folder is named after the geometry alone.
            switch (fileExtension)
            {
                case FileExtensions.Schedule:
                    fileExtensionFolderFormat = ApplicationSettings.SchedulesAndSchematicsFolderFormat;
                    break;
                case FileExtensions.Detail:
                    fileExtensionFolderFormat = ApplicationSettings.DetailsFolderFormat;
                    break;
            }

            var tempFolderForNewFiles = Path.GetTempPath();

            // With Name 'Oak', the working folder is the temp path followed by 'Oak' and the
            // suffix; an earlier folder of that name is deleted with its contents, so old files
            // don't end up in the new archive.
            var tempGeometryFolderPath = tempFolderForNewFiles + envPlantingGeometry.Name + fileExtensionFolderFormat;

            if (Directory.Exists(tempGeometryFolderPath))
                Directory.Delete(tempGeometryFolderPath, true);
            Directory.CreateDirectory(tempGeometryFolderPath);

            var newImagePath = Path.Combine(tempGeometryFolderPath, Path.GetFileName(familyGraphicSelectorViewModel.SelectedCachedPreviewItem.FilePathInTemp));

            if (File.Exists(newImagePath)) File.Delete(newImagePath);
            // The selected cached preview file is moved, not copied, so afterwards that item's
            // FilePathInTemp no longer points at a file.
            File.Move(familyGraphicSelectorViewModel.SelectedCachedPreviewItem.FilePathInTemp, newImagePath);

            var newRfaFilePath = Path.Combine(tempGeometryFolderPath, envPlantingGeometry.FullName);

            if (File.Exists(newRfaFilePath)) File.Delete(newRfaFilePath);
            // The moved file is renamed again to the family's FullName, so the working folder
            // holds it only under that name.
            File.Move(newImagePath, newRfaFilePath);

            // Path points into the temp working folder, which is left in place after the archive
            // is built.
            envPlantingGeometry.Path = newRfaFilePath;

            //Save envPlantingGeometry image file
            SaveEnvPlantingGeometryImageFile(tempGeometryFolderPath, envPlantingGeometry);

            //Save as zip
            var tempZipFilePath = tempGeometryFolderPath + ".zip";
            if (File.Exists(tempZipFilePath)) File.Delete(tempZipFilePath);
            // includeBaseDirectory false puts the files at the archive root, which is where the
            // loaders in this class look for Name plus an extension after extracting.
            ZipFile.CreateFromDirectory(tempGeometryFolderPath, tempZipFilePath, CompressionLevel.Optimal, false);

            if (!Directory.Exists(tempDirectoryPath))
                Directory.CreateDirectory(tempDirectoryPath);

            // The archive is stored under NewExtensionFullName, so the .zip name is only a temp
            // step; an existing archive with that name is replaced.
            var newZipFilePath = Path.Combine(tempDirectoryPath, envPlantingGeometry.NewExtensionFullName);

            if (File.Exists(newZipFilePath)) File.Delete(newZipFilePath);
            File.Move(tempZipFilePath, newZipFilePath);

            envPlantingGeometry.EnvironmentGeometryPath = newZipFilePath;
        }

        /// <summary>
        /// Writes GeometryImage into the folder as Name plus PNGFormat using a JPEG encoder. The
        /// old file is deleted first, so when GeometryImage is not a BitmapSource the folder ends
        /// up with no image at all.
        /// </summary>
        private static void SaveEnvPlantingGeometryImageFile(string tempGeometryFolderPath, EnvPlantingGeometry envPlantingGeometry)
        {
            var imagePath = Path.Combine(tempGeometryFolderPath, envPlantingGeometry.Name + PNGFormat);

            if (File.Exists(imagePath))
                File.Delete(imagePath);

            var pngImage = envPlantingGeometry.GeometryImage as BitmapSource;

            if (pngImage != null)
            {
                var encoder = new JpegBitmapEncoder();
                var frame = BitmapFrame.Create(pngImage);
                encoder.Frames.Add(frame);
                // The using declaration closes the stream at the end of the if block, after Save
                // has written the frame.
                using var fileStream = new FileStream(imagePath, FileMode.Create);
                encoder.Save(fileStream);
            }
        }



        /// <summary>
        /// Returns a list of environment geometries. If it's default geometry just sets one parameter to true.
        /// </summary>
        /// <param name="customCollectionFolderPath"></param>
        /// <param name="viewType"></param>
        /// <param name="libType"></param>
        /// <param name="isDefaultLibrary"></param>
        /// <returns></returns>
        public static List<EnvPlantingGeometry> GetAllPathsOfExistingGeometries(string customCollectionFolderPath,
            ViewType viewType, string libType, bool isDefaultLibrary)
        {
            var geometryPaths = new List<EnvPlantingGeometry>();
            // Names left out of the result when libType is PlanMix; they are compared with file
            // names without extension, using case-sensitive string equality.
            List<string> notAvailableGeometryNames = new List<string>() { ApplicationSettings.PlantAreaKey, ApplicationSettings.TreeAndShrubZoneKey, ApplicationSettings.GrasAndPlantsLines, ApplicationSettings.ShrubLine, ApplicationSettings.TreeTrunk, ApplicationSettings.ArialHeight };
            // A null or empty collection path gives an empty list instead of an exception.
            if (!string.IsNullOrEmpty(customCollectionFolderPath))
            {
                string collectionPath = string.Empty;

                // The default library is read from the base-version folder; a user collection is
                // read from the current major version folder.
                if (isDefaultLibrary)
                    collectionPath = System.IO.Path.Combine(customCollectionFolderPath, ApplicationSettings.LibraryBaseRevitVersion);
                else
                    collectionPath = System.IO.Path.Combine(customCollectionFolderPath, ApplicationSettings.MajorRevitVersion);

                if (!string.IsNullOrEmpty(libType))
                {
                    // Only PlanZone narrows the search to a subfolder. PlanMix and other values
                    // search the version folder itself, and PlanMix is used again below for
                    // filtering.
                    if (libType.Equals(ApplicationSettings.PlanZone))
                    {
                        collectionPath = System.IO.Path.Combine(collectionPath, ApplicationSettings.PlanZone);
                    }
                }

                var tempFolderPath = System.IO.Path.GetTempPath();

                if (System.IO.Directory.Exists(collectionPath))
                {
                    var pattern = string.Empty;
                    var folderPattern = string.Empty;

                    // ThreeD and FloorPlan each set both the file filter and the temp folder
                    // suffix; any other view type leaves both empty.
                    switch (viewType)
                    {
                        case ViewType.ThreeD:
                            pattern = ApplicationSettings.SchFamilyFilesFilter;
                            folderPattern = ApplicationSettings.SchedulesAndSchematicsFolderFormat;
                            break;
                        case ViewType.FloorPlan:
                            pattern = ApplicationSettings.LibraryFamilyFilesFilter;
                            folderPattern = ApplicationSettings.DetailsFolderFormat;
                            break;
                    }

                    var filePaths = System.IO.Directory.GetFiles(collectionPath, pattern);

                    // For the default library, each base-version file is replaced by the file at
                    // the same path with the version folder swapped for the current major version,
                    // but only where that file exists; for example Lib\Base\Oak becomes
                    // Lib\Current\Oak.
                    if (isDefaultLibrary)
                    {
                        for (int i = 0; i < filePaths.Length; i++)
                        {
                            var resultPath = OverwriteFolderName(filePaths[i], ApplicationSettings.LibraryBaseRevitVersion, ApplicationSettings.MajorRevitVersion);
                            if (File.Exists(resultPath))
                                filePaths[i] = resultPath;
                        }
                    }

                    foreach (var filePath in filePaths)
                    {

                        if (!string.IsNullOrEmpty(libType))
                        {
                            if (libType.Equals(ApplicationSettings.PlanMix))
                            {
                                if (notAvailableGeometryNames.Contains(Path.GetFileNameWithoutExtension(filePath)))
                                    continue;
                            }
                        }

                        // Every name field comes from the archive file name. An archive named Oak
                        // plus the archive extension gives Name 'Oak', FullName 'Oak' plus the
                        // family extension, and an image name of 'Oak' plus PNGFormat.
                        EnvPlantingGeometry envPlantingGeometry = new EnvPlantingGeometry();
                        envPlantingGeometry.EnvironmentGeometryPath = filePath;
                        envPlantingGeometry.NewExtensionFullName = System.IO.Path.GetFileName(filePath);
                        envPlantingGeometry.Name = System.IO.Path.GetFileNameWithoutExtension(filePath);
                        envPlantingGeometry.FullName = envPlantingGeometry.Name + FileExtensions.Paremeter;
                        envPlantingGeometry.GeometryImageName = envPlantingGeometry.Name + PNGFormat;
                        envPlantingGeometry.IsDefaultGeometry = isDefaultLibrary;

                        // The library archive is copied, not moved, so it stays in place. The copy
                        // is given a .zip extension and extracted to a temp folder for this
                        // geometry. A leftover copy, .zip or folder with the same name is removed
                        // first so that Copy, Move and ExtractToDirectory don't fail on an
                        // existing target.
                        var tempZippedFilePath = tempFolderPath + envPlantingGeometry.NewExtensionFullName;
                        if (System.IO.File.Exists(tempZippedFilePath))
                        {
                            System.IO.File.Delete(tempZippedFilePath);
                        }

                        System.IO.File.Copy(envPlantingGeometry.EnvironmentGeometryPath, tempZippedFilePath);

                        var tempZipPath = System.IO.Path.ChangeExtension(tempZippedFilePath, FileExtensions.Zip);
                        if (System.IO.File.Exists(tempZipPath))
                        {
                            System.IO.File.Delete(tempZipPath);
                        }

                        System.IO.File.Move(tempZippedFilePath, tempZipPath);

                        var tempGeometryFolderPath = tempFolderPath + envPlantingGeometry.Name + folderPattern;

                        if (Directory.Exists(tempGeometryFolderPath))
                            System.IO.Directory.Delete(tempGeometryFolderPath, true);

                        System.IO.Compression.ZipFile.ExtractToDirectory(tempZipPath, tempGeometryFolderPath);

                        // The image is null if the folder has no readable image under the expected
                        // name; RepairPlantingGeometry may then rename another image into place.
                        envPlantingGeometry.GeometryImage = GetImageFromFile(tempGeometryFolderPath, envPlantingGeometry.Name);
                        envPlantingGeometry.GeometryImagePath = System.IO.Path.Combine(tempGeometryFolderPath, envPlantingGeometry.GeometryImageName);
                        envPlantingGeometry.Path = System.IO.Path.Combine(tempGeometryFolderPath, envPlantingGeometry.FullName);
                        // Repair runs after Path and GeometryImagePath point into the extracted
                        // folder, because it checks those exact paths and may rewrite the archive
                        // at EnvironmentGeometryPath, including a default-library file.
                        RepairPlantingGeometry(envPlantingGeometry);

                        geometryPaths.Add(envPlantingGeometry);
                    }
                }
            }

            return geometryPaths;
        }

        /// <summary>
        /// Looks for Name plus PNGFormat directly inside the folder; gives null if that file is
        /// missing or can't be read.
        /// </summary>
        private static ImageSource GetImageFromFile(string tempGeometryFolderPath, string name)
        {
            var imagePath = Path.Combine(tempGeometryFolderPath, name + PNGFormat);
            ImageSource resultImage = GetImageFromFile(imagePath);

            return resultImage;
        }

        public static ImageSource GetImageFromFile(string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    // Returns null both when the file is missing and when decoding throws, so
                    // callers can't tell the two cases apart.
                    var src = new BitmapImage();
                    using (var stream = File.OpenRead(path))
                    {
                        src.BeginInit();
                        // OnLoad makes EndInit read the whole stream at once, so the image stays
                        // usable after the using block closes the file, and the file isn't held
                        // open.
                        src.CacheOption = BitmapCacheOption.OnLoad;
                        src.StreamSource = stream;
                        src.EndInit();
                    }
                    return src;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Save a filled region created family to file system.
        /// </summary>
        /// <param name="newFilledRegionDocument"></param>
        /// <param name="familyName"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string SaveFilledRegion(Document newFilledRegionDocument, string familyName, int index)
        {
            var tempFolderPath = Path.GetTempPath();
            var saveAsOptions = new SaveAsOptions();
            // OverwriteExistingFile lets repeated saves to the same temp name succeed instead of
            // throwing.
            saveAsOptions.OverwriteExistingFile = true;
            saveAsOptions.MaximumBackups = 1;
            // For example, familyName 'Hedge' with index 3 gives the temp path, then 'Hedge3',
            // then the family extension. Different indexes give different files for the same
            // family name.
            var path = $"{tempFolderPath}{familyName}{index}{FileExtensions.Paremeter}";
            newFilledRegionDocument.SaveAs(path, saveAsOptions);
            // The document is closed after saving, so the caller must work only with the returned
            // path, not with the Document.
            newFilledRegionDocument.Close();
            return path;
        }

        /// <summary>
        /// Save a filled region created family to file system.
        /// </summary>
        /// <param name="newFilledRegionDocument"></param>
        /// <param name="isCenterMark"></param>
        /// <returns></returns>
        public static string SaveFilledRegionCustom(Document newFilledRegionDocument, bool isCenterMark)
        {
            var tempFolderPath = Path.GetTempPath();
            var saveAsOptions = new SaveAsOptions();
            saveAsOptions.OverwriteExistingFile = true;
            saveAsOptions.MaximumBackups = 1;
            string customPathName = string.Empty;

            // The file name is one of two fixed names chosen by isCenterMark, so a later call with
            // the same flag overwrites the earlier file.
            if (isCenterMark)
            {
                customPathName = tempFolderPath + @"Planting_04 - 15" + FileExtensions.Paremeter;
            }
            else
            {
                customPathName = tempFolderPath + @"Planting_04 - 16" + FileExtensions.Paremeter;
            }

            newFilledRegionDocument.SaveAs(customPathName, saveAsOptions);
            newFilledRegionDocument.Close();
            return customPathName;
        }

        /// <summary>
        /// Save a newly created family as a new rfa file.
        /// </summary>
        /// <param name="newFamily"></param>
        /// <param name="familyName"></param>
        /// <returns></returns>
        public static string SaveNewlyCreatedFamily(Document newFamily, string familyName)
        {
            var tempFolderPath = Path.GetTempPath();

            var saveAsOptions = new SaveAsOptions();
            saveAsOptions.OverwriteExistingFile = true;
            saveAsOptions.MaximumBackups = 1;

            // Saving another family under the same name overwrites this temp file.
            var path = tempFolderPath + familyName + FileExtensions.Paremeter;
            newFamily.SaveAs(path, saveAsOptions);
            newFamily.Close();

            return path;
        }

        /// <summary>
        /// Renames a geometry: unpacks its archive, renames the image and family file inside it to
        /// newName, repacks it and writes it to newFilePath. The archive is moved out of
        /// EnvironmentGeometryPath at the start, so if a later step throws, the original location
        /// no longer holds it.
        /// </summary>
        public static void UpdateCurrentPlantingGeometryPaths(EnvPlantingGeometry envPlantingGeometry, string newName,
            string newFilePath, ViewType selectedViewType)
        {
            string folderPattern = string.Empty;

            // Uses the same folder suffixes as the loader, so the extracted folder follows the
            // same naming scheme.
            switch (selectedViewType)
            {
                case ViewType.ThreeD:
                    {
                        folderPattern = ApplicationSettings.SchedulesAndSchematicsFolderFormat;
                        break;
                    }
                case ViewType.FloorPlan:
                    {
                        folderPattern = ApplicationSettings.DetailsFolderFormat;
                        break;
                    }
            }
            var tempFolderPath = System.IO.Path.GetTempPath();

            var currentFilePath = tempFolderPath + envPlantingGeometry.NewExtensionFullName;

            if (File.Exists(currentFilePath)) File.Delete(currentFilePath);
            File.Move(envPlantingGeometry.EnvironmentGeometryPath, currentFilePath);

            var currentFileAsZipped = Path.ChangeExtension(currentFilePath, FileExtensions.Zip);
            if (File.Exists(currentFileAsZipped)) File.Delete(currentFileAsZipped);
            File.Move(currentFilePath, currentFileAsZipped);

            //new folder path
            var newFolderPath = tempFolderPath + newName + folderPattern;
            if (Directory.Exists(newFolderPath))
                Directory.Delete(newFolderPath, true);
            ZipFile.ExtractToDirectory(currentFileAsZipped, newFolderPath);

            // The old file names come from Name and FullName as they were before the rename; those
            // properties are only updated at the end.
            var currentImageName = Path.Combine(newFolderPath, envPlantingGeometry.Name + PNGFormat);
            var currentFullName = Path.Combine(newFolderPath, envPlantingGeometry.FullName);

            var newImage = Path.Combine(newFolderPath, newName + PNGFormat);
            // The case-insensitive check skips the rename when the name is unchanged or differs
            // only in letter case. Otherwise the existing-file check would delete the source
            // itself and the Move would then fail.
            if (!string.Equals(currentImageName, newImage, StringComparison.OrdinalIgnoreCase))
            {
                if (File.Exists(newImage)) File.Delete(newImage);
                File.Move(currentImageName, newImage);
            }

            var newFullName = Path.Combine(newFolderPath, newName + FileExtensions.Paremeter);
            if (!string.Equals(currentFullName, newFullName, StringComparison.OrdinalIgnoreCase))
            {
                if (File.Exists(newFullName)) File.Delete(newFullName);
                File.Move(currentFullName, newFullName);
            }

            //Zip a new path
            var currentZipFilePath = newFolderPath + ".zip";
            if (File.Exists(currentZipFilePath)) File.Delete(currentZipFilePath);
            ZipFile.CreateFromDirectory(newFolderPath, currentZipFilePath, CompressionLevel.Optimal, false);

            // Any file already at newFilePath is replaced, so renaming onto an existing geometry's
            // archive overwrites it.
            if (File.Exists(newFilePath)) File.Delete(newFilePath);

            File.Move(currentZipFilePath, newFilePath);

            // Path stays inside the extracted temp folder; EnvironmentGeometryPath and the name
            // fields now follow newFilePath and newName.
            envPlantingGeometry.Path = newFullName;
            envPlantingGeometry.EnvironmentGeometryPath = newFilePath;
            envPlantingGeometry.NewExtensionFullName = System.IO.Path.GetFileName(newFilePath);
            envPlantingGeometry.Name = System.IO.Path.GetFileNameWithoutExtension(newFullName);
            envPlantingGeometry.FullName = System.IO.Path.GetFileName(newFullName);
        }

        public static void WriteRegistryValue(string valueData)
        {
            string valueName = ApplicationSettings.SelectedLanguageCultureInfoKey;
            // CreateSubKey opens the key under HKEY_CURRENT_USER or creates it, so the first write
            // works without any prior setup.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ApplicationSettings.CompoundSubkey))
            {
                if (key != null)
                    key.SetValue(valueName, valueData);
            }
        }

        public static string ReadRegistryValue()
        {
            string valueName = ApplicationSettings.SelectedLanguageCultureInfoKey;

            // OpenSubKey returns null when the key doesn't exist; that case and a missing value
            // both give a null result.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ApplicationSettings.CompoundSubkey))
            {
                if (key != null)
                {
                    object result = key.GetValue(valueName);
                    if (result != null)
                        return result.ToString();
                }
            }

            return null;
        }

        public static string CreateTempFamilyForPreview(Document newFamilyDocument, string fileName)
        {
            var tempFolderPath = System.IO.Path.GetTempPath();

            DocumentPreviewSettings settings = newFamilyDocument.GetDocumentPreviewSettings();
            // Asks Revit to refresh the preview view before the save, so the saved file carries an
            // up-to-date preview.
            settings.ForceViewUpdate(true);

            var saveAsOptions = new SaveAsOptions();
            saveAsOptions.OverwriteExistingFile = true;
            saveAsOptions.MaximumBackups = 1;
            var path = tempFolderPath + fileName + FileExtensions.Paremeter;

            newFamilyDocument.SaveAs(path, saveAsOptions);
            newFamilyDocument.Close();

            return path;
        }

        public static void DeleteAllImagesFromDirectory()
        {
            var imagesPath = ApplicationSettings.RPCLibrary;
            string fileExtension = PNGExtensionFilter;

            if (Directory.Exists(imagesPath))
            {
                // Deletes only the images directly inside the RPC library folder; unlike
                // ClearDirectoryFiles, it leaves subfolders alone.
                var files = Directory.GetFiles(imagesPath, fileExtension);

                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
        }

        internal static void ClearDirectoryFiles(string path)
        {
            if (Directory.Exists(path))
            {
                // SearchOption.AllDirectories also removes matching images in every subfolder, but
                // the folders themselves remain.
                var files = Directory.GetFiles(path, PNGExtensionFilter, SearchOption.AllDirectories);

                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Writes the item's image as NewExtensionFullName plus PNGFormat, replacing any existing
        /// file. When GeometryImage is not a BitmapSource, the old file is still deleted and
        /// nothing is written.
        /// </summary>
        public static void SaveImageToRPCFolder(EnvRPCGeometry rpcItem)
        {
            var imagesPath = ApplicationSettings.RPCLibrary;

            if (!Directory.Exists(imagesPath))
            {
                Directory.CreateDirectory(imagesPath);
            }

            if (Directory.Exists(imagesPath))
            {
                var currentName = Path.Combine(imagesPath, rpcItem.NewExtensionFullName + PNGFormat);

                if (File.Exists(currentName)) File.Delete(currentName);

                var pngImage = rpcItem.GeometryImage as BitmapSource;

                if (pngImage != null)
                {
                    var encoder = new JpegBitmapEncoder();
                    var frame = BitmapFrame.Create(pngImage);
                    encoder.Frames.Add(frame);
                    using var fileStream = new FileStream(currentName, FileMode.Create);
                    encoder.Save(fileStream);
                }
            }
        }

        public static int GetCountOfImagesFromRPCImagesFolder()
        {
            var imagesPath = ApplicationSettings.RPCLibrary;
            int totalFilesCount = 0;

            if (Directory.Exists(imagesPath))
            {
                // Counts only matching files directly inside the folder, not in subfolders; a
                // missing folder counts as zero.
                var imagePaths = Directory.GetFiles(imagesPath, PNGExtensionFilter);

                totalFilesCount = imagePaths.Length;
            }

            return totalFilesCount;
        }

        public static ImageSource GetImageFromRPCWithCurrentName(string name)
        {
            var newPath = ApplicationSettings.RPCLibrary;

            // Matching is exact and case-sensitive against file names without extension. The first
            // match in GetFiles order wins, and no match gives null.
            var paths = Directory.GetFiles(newPath, PNGExtensionFilter);

            string imagePath = string.Empty;

            foreach (var path in paths)
            {
                string nameFileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
                bool isMatch = string.Equals(name, nameFileNameWithoutExtension);
                if (isMatch)
                {
                    imagePath = path;
                    break;
                }

            }

            ImageSource resultImage = null;

            if (!string.IsNullOrEmpty(imagePath))
            {
                resultImage = FileSystemBL.GetImageFromFile(imagePath);
            }

            return resultImage;
        }

        /// <summary>
        /// Copies the file into an RPCFolder subfolder of the temp path, replacing an earlier copy,
        /// and returns the copy's path. For example, a source named plants.xlsx becomes temp path,
        /// then RPCFolder, then plants.xlsx.
        /// </summary>
        public static string CopyExcelFileToTemp(string srcFilePath)
        {

            var result = srcFilePath;

            var tempFolderPath = Path.GetTempPath();

            var fileName = Path.GetFileName(srcFilePath);

            var tempProjectFolder = Path.Combine(tempFolderPath, ApplicationSettings.RPCFolder);

            if (!Directory.Exists(tempProjectFolder))
            {
                Directory.CreateDirectory(tempProjectFolder);
            }

            var rcpTempDoc = Path.Combine(tempProjectFolder, fileName);

            if (System.IO.File.Exists(rcpTempDoc)) File.Delete(rcpTempDoc);

            File.Copy(srcFilePath, rcpTempDoc);

            result = rcpTempDoc;

            return result;
        }

        internal static bool IsFamilyPathMissing(EnvFamilyGeometriesForCombine geometry)
        {
            // FamilyPath is rewritten to its current-version form even when the result is then
            // reported as missing, so the caller always sees the rewritten path.
            geometry.FamilyPath = OverwriteFolderName(geometry.FamilyPath, ApplicationSettings.LibraryBaseRevitVersion, ApplicationSettings.MajorRevitVersion);

            if (File.Exists(geometry.FamilyPath))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Only the first segment that matches separatorName, ignoring case, is replaced. The path
        /// is joined again with the primary separator, so alternate separators are converted; on
        /// Windows, 'Lib/Base/Oak' with 'base' and 'Current' gives 'Lib\Current\Oak'. If no segment
        /// matches, only the separators change.
        /// </summary>
        private static string OverwriteFolderName(string path, string separatorName, string newSeparatorName)
        {
            var segments = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

            for (int i = 0; i < segments.Length; i++)
            {
                if (segments[i].Equals(separatorName, StringComparison.OrdinalIgnoreCase))
                {
                    segments[i] = newSeparatorName;
                    break;
                }
            }

            string result = string.Join(Path.DirectorySeparatorChar.ToString(), segments);

            return result;
        }

        /// <summary>
        /// Returns true when any path segment equals PlanZone, ignoring case; PackAndPlaceFamily
        /// uses it to decide whether the PlanZone subfolder is needed.
        /// </summary>
        private static bool IsValidDirectory(string path)
        {
            var segments = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

            for (int i = 0; i < segments.Length; i++)
            {
                if (segments[i].Equals(ApplicationSettings.PlanZone, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the loader, this extracts into a temp folder named after Name alone, with no view
        /// suffix. It sets only Path and GeometryImagePath and does not load GeometryImage.
        /// </summary>
        internal static void ExtractPlantingGeometry(EnvPlantingGeometry item)
        {
            var tempFolderPath = Path.GetTempPath();

            var currentFilePath = tempFolderPath + item.NewExtensionFullName;

            if (File.Exists(currentFilePath)) File.Delete(currentFilePath);
            // The archive is copied, so the source at EnvironmentGeometryPath stays in place.
            File.Copy(item.EnvironmentGeometryPath, currentFilePath);

            var currentFileAsZipped = Path.ChangeExtension(currentFilePath, FileExtensions.Zip);
            if (File.Exists(currentFileAsZipped)) File.Delete(currentFileAsZipped);
            File.Move(currentFilePath, currentFileAsZipped);

            var newFolderPath = tempFolderPath + item.Name;

            if (Directory.Exists(newFolderPath))
                Directory.Delete(newFolderPath, true);
            ZipFile.ExtractToDirectory(currentFileAsZipped, newFolderPath);

            item.Path = Path.Combine(newFolderPath, item.FullName);
            item.GeometryImagePath = Path.Combine(newFolderPath, item.GeometryImageName);
        }

        internal static void PackAndPlaceFamily(EnvFamilyGeometriesForCombine item)
        {
            // The whole folder that contains RfaPath is zipped; a folder ending in Oak produces
            // Oak.zip beside it.
            var directoryPath = Path.GetDirectoryName(item.RfaPath);
            var resultPath = directoryPath + ".zip";

            if (File.Exists(resultPath)) File.Delete(resultPath);
            ZipFile.CreateFromDirectory(directoryPath, resultPath, CompressionLevel.Optimal, false);

            // Creates the current-version folder of the default library, plus its PlanZone
            // subfolder when FamilyPath has a PlanZone segment; the archive then replaces whatever
            // is at FamilyPath.
            var patternWithFolder = Path.Combine(ApplicationSettings.GeometryDefaultLibrary, ApplicationSettings.MajorRevitVersion);

            if (!Directory.Exists(patternWithFolder))
                Directory.CreateDirectory(patternWithFolder);

            var isPlanChoice = IsValidDirectory(item.FamilyPath);

            if (isPlanChoice)
            {
                patternWithFolder = Path.Combine(patternWithFolder, ApplicationSettings.PlanZone);

                if (!Directory.Exists(patternWithFolder))
                    Directory.CreateDirectory(patternWithFolder);
            }

            if (File.Exists(item.FamilyPath)) File.Delete(item.FamilyPath);
            File.Move(resultPath, item.FamilyPath);
        }

        /// <summary>
        /// If the family file or image isn't found under its expected name, the first file of that
        /// type in the same folder is renamed to it. If anything was renamed, the folder is zipped
        /// again over EnvironmentGeometryPath, so the stored archive carries the corrected names.
        /// </summary>
        internal static void RepairPlantingGeometry(EnvPlantingGeometry item)
        {
            string key;

            bool isStaleEntry = false;

            if (!File.Exists(item.Path))
            {
                key = FindFirstFile(Path.GetDirectoryName(item.Path), FileExtensions.Paremeter);
                File.Move(key, item.Path);
                isStaleEntry = true;
            }

            if (!File.Exists(item.GeometryImagePath))
            {
                key = FindFirstFile(Path.GetDirectoryName(item.GeometryImagePath), PNGExtensionFilter);
                if (key != null)
                {
                    File.Move(key, item.GeometryImagePath);
                    // The image is reloaded because the loader's earlier attempt looked for the
                    // expected name and found nothing.
                    item.GeometryImage = GetImageFromFile(item.GeometryImagePath);
                    isStaleEntry = true;
                }
            }

            if (isStaleEntry)
            {
                // The zip is built beside the extracted folder, named after the folder plus .zip,
                // and then replaces the archive at EnvironmentGeometryPath.
                key = Path.GetDirectoryName(item.Path) + ".zip";

                if (File.Exists(key)) File.Delete(key);

                ZipFile.CreateFromDirectory(Path.GetDirectoryName(item.Path), key, CompressionLevel.Optimal, false);

                if (File.Exists(item.EnvironmentGeometryPath)) File.Delete(item.EnvironmentGeometryPath);
                File.Move(key, item.EnvironmentGeometryPath);
            }
        }

        /// <summary>
        /// Returns the first match in the order GetFiles gives, or null when nothing matches.
        /// </summary>
        internal static string FindFirstFile(string path, string pattern)
        {
            var paths = Directory.GetFiles(path, pattern);
            string result = paths.Length > 0 ? paths[0] : null;

            return result;
        }

        internal static void DeleteMatchingFiles(string tempPath)
        {
            if (!Directory.Exists(tempPath))
                return;

            // The pattern accepts UNTITLED, optional digits, and a .rfa or .pdf extension,
            // ignoring case; it is tested against each full path that GetFiles returns.
            Regex invalidNameRegex = new Regex(@"^UNTITLED\d*\.(rfa|pdf)$", RegexOptions.IgnoreCase);

            foreach (var filePath in Directory.GetFiles(tempPath))
            {
                if (invalidNameRegex.IsMatch(filePath))
                {
                    // A file that can't be deleted, for example one that is still open, is skipped
                    // silently so the remaining files are still tried.
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Each invalid character becomes exactly one underscore, so the length doesn't change;
        /// 'Oak/Red' becomes 'Oak_Red' because '/' is among the invalid file name characters.
        /// </summary>
        internal static string RemoveInvalidFileNameChars(string name)
        {
            // Remove invalid characters from the item name
            string validName = System.IO.Path.GetInvalidFileNameChars().Aggregate(name, (current, c) => current.Replace(c, '_'));

            return validName;
        }
    }
}

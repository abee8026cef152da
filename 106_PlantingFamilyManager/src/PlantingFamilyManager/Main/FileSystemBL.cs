/*
 * Stores and loads planting geometries as zip archives that carry a library file extension instead
 * of .zip. Saving stages a family file and its preview image in a temp folder, zips that folder
 * and moves the archive into a library folder for the current Revit version. Loading copies each
 * archive to temp, renames the copy to .zip, extracts it and points the EnvPlantingGeometry paths
 * at the extracted files; RepairGeometryPaths, UpdateCurrentPlantingGeometryPaths and
 * PackAndPlaceFamily later re-zip such a temp folder back over a library archive. Temp folders are
 * named from the temp path plus the geometry name and an optional "3D"/"2D" suffix, so geometries
 * with the same name and view share one temp folder and overwrite it. The remaining helpers save
 * Revit documents to temp and close them, keep one registry value, and manage TIFF images in the
 * RPC library folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Static helper class with no fields; every method works only through its arguments,
    /// ApplicationSettings, the file system, the registry or the Revit API.
    /// </summary>
    public static class FileSystemBL
    {
        #region File operations

        /// <summary>
        /// Builds a library archive for a newly made geometry from the preview file cached in temp.
        /// It needs SelectedCachedPreviewItem and its FilePathInTemp to exist, and it moves that
        /// file rather than copying it, so the cached preview is gone afterwards. When it returns,
        /// envPlantingGeometry.Path points at the family file in the temp folder and
        /// EnvironmentGeometryPath at the archive in the library.
        /// </summary>
        public static void SaveNewlyCreatedFamily
            (string customCollectionPath, EnvPlantingGeometry envPlantingGeometry,
                FamilyGraphicSelectorViewModel familyGraphicSelectorViewModel, string fileExtension)
        {
            // New archives always go under the MajorRevitVersion folder, never under
            // LibraryBaseRevitVersion, even when the geometry came from the default library.
            string libraryPath = Path.Combine(customCollectionPath, ApplicationSettings.MajorRevitVersion);
            string selectedViewTypeFolder = string.Empty;

            // Only ".rfa" and ".rfae" set a suffix; any other extension leaves it empty, so the
            // temp folder is just the geometry name.
            switch (fileExtension)
            {
                case ".rfa":
                    {
                        selectedViewTypeFolder = "3D";
                        break;
                    }
                case ".rfae":
                    {
                        selectedViewTypeFolder = "2D";
                        break;
                    }
            }


            //Svi novi directorioi za kopiranje pogleda porodice i geometrije se kreiraju u temp-u prvo uz pretragu postojanja istih
            var basePath = Path.GetTempPath();
            // Plain concatenation works because GetTempPath ends with a separator; a geometry
            // named "Oak" saved as ".rfa" gives "<temp>Oak3D", the same folder name that
            // GetAllPathsOfExistingGeometries uses for a 3D view.
            var tempDirectoryPath = basePath + envPlantingGeometry.Name + selectedViewTypeFolder;

            // The folder is removed with all its content so that the archive built below holds
            // only the files staged in this call.
            if (Directory.Exists(tempDirectoryPath))
            {
                Directory.Delete(tempDirectoryPath, true);
            }
            Directory.CreateDirectory(tempDirectoryPath);


            //Premesta se predviđeni pogled porodice u vec pripremljeni temp direktorij
            string temporaryGraphicRepresentationPath = Path.Combine(tempDirectoryPath, Path.GetFileName(familyGraphicSelectorViewModel.SelectedCachedPreviewItem.FilePathInTemp));
            // File.Move throws when the destination already exists, so any earlier file with that
            // name is deleted first; the same pattern repeats before every move and zip in this
            // class.
            if (File.Exists(temporaryGraphicRepresentationPath))
            {
                File.Delete(temporaryGraphicRepresentationPath);
            }
            // After this move the preview's FilePathInTemp no longer exists.
            File.Move(familyGraphicSelectorViewModel.SelectedCachedPreviewItem.FilePathInTemp, temporaryGraphicRepresentationPath);


            //Premesteni pogled se preimenuje u naziv geometrije unutar temp direktorija
            string temporaryGeometryRepresentationPath = Path.Combine(tempDirectoryPath, envPlantingGeometry.FullName);
            // The preview is renamed to FullName because the loader expects the family entry
            // inside the archive to be named Name plus RFA_EXTENSION.
            if (File.Exists(temporaryGeometryRepresentationPath))
            {
                File.Delete(temporaryGeometryRepresentationPath);
            }
            File.Move(temporaryGraphicRepresentationPath, temporaryGeometryRepresentationPath);

            
            //Azurira se originalna putanja, jer je geometrija iz directorija gde se nalazi porodica premestena u temp direktorij
            envPlantingGeometry.Path = temporaryGeometryRepresentationPath;


            //U temp direktorij se snima slika geometrije
            SaveGeometryImageSource(tempDirectoryPath, envPlantingGeometry);


            //Presuje se temp direktorij u zip file
            string combinedZipFile = tempDirectoryPath + ApplicationSettings.ZIP_EXTENSION;
            // The archive is made beside the folder, e.g. "<temp>Oak3D" plus ZIP_EXTENSION, and
            // only after the image was written so that both files end up in it.
            if (File.Exists(combinedZipFile))
            {
                File.Delete(combinedZipFile);
            }
            // Passing false keeps the entries at the archive root, which the loader relies on when
            // it looks for the files directly inside the extracted folder.
            ZipFile.CreateFromDirectory(tempDirectoryPath, combinedZipFile, CompressionLevel.Optimal, false);


            //Pravi se novi direktorij ukoliko ne postoji za smestanje novog zip fajla
            if (!Directory.Exists(libraryPath))
            {
                // The version folder is created on first save into a new collection.
                Directory.CreateDirectory(libraryPath);
            }

            //Zip fajl se smesta u biblioteku, a postojeci fajl istog naziva se brise
            string familyEnvPath = Path.Combine(libraryPath, envPlantingGeometry.NewExtensionFullName);
            // An archive with the same name in the library is replaced without prompting.
            if (File.Exists(familyEnvPath))
            {
                File.Delete(familyEnvPath);
            }
            // The move also renames the archive from ZIP_EXTENSION to NewExtensionFullName, so the
            // library file carries the library extension.
            File.Move(combinedZipFile, familyEnvPath);

            // From here on the geometry refers to the library archive, not to the temp zip.
            envPlantingGeometry.EnvironmentGeometryPath = familyEnvPath;
        }


        /// <summary>
        /// Writes GeometryImage into the temp folder as Name plus IMAGE_EXTENSION, always encoded
        /// as JPEG. If GeometryImage is not a BitmapSource (for example null), nothing is written,
        /// but an older file of that name has already been deleted, so the archive then has no
        /// image.
        /// </summary>
        private static void SaveGeometryImageSource(string tempDirectoryPath, EnvPlantingGeometry envPlantingGeometry)
        {
            string originalGeometryImageTemp = Path.Combine(tempDirectoryPath, envPlantingGeometry.Name + ApplicationSettings.IMAGE_EXTENSION);

            if (File.Exists(originalGeometryImageTemp))
            {
                File.Delete(originalGeometryImageTemp);
            }
            
            BitmapEncoder encoder = null;

            if (envPlantingGeometry.GeometryImage is BitmapSource bitmapSource)
            {
                encoder = new JpegBitmapEncoder();
                var frame = BitmapFrame.Create(bitmapSource);
                encoder.Frames.Add(frame);
                // FileMode.Create overwrites any file that still exists at this path.
                using (var stream = new FileStream(originalGeometryImageTemp, FileMode.Create))
                {
                    encoder.Save(stream);
                }
            }
        }


        /// <summary>
        /// Returns one EnvPlantingGeometry per archive found in the chosen library folder; a null
        /// or empty collection path or a missing folder gives an empty list. Each archive is copied
        /// to temp and extracted, the image is loaded, and RepairGeometryPaths may rename extracted
        /// files and rewrite the library archive, so this call has side effects on both temp and
        /// the library.
        /// </summary>
        public static List<EnvPlantingGeometry> GetAllPathsOfExistingGeometries(string customCollectionFolderPath, ViewType viewType, string libType, bool isDefaultLibrary)
        {
            EnvPlantingGeometry familyGeometry;
            string libraryFolderPath = string.Empty;

            List<EnvPlantingGeometry> avaliableGeometries = new List<EnvPlantingGeometry>();

            // These base names are skipped only when libType is "Vertikalne forme"; the match is
            // exact and case-sensitive against the file name without extension.
            List<string> rejectFromVertikalGeometries = new List<string>()
            {
                "image_comp_03",
                "image_comp_04",
                "image_comp_05",
                "image_comp_09",
                "image_comp_10",
                "image_comp_11"
            };

            if (!string.IsNullOrEmpty(customCollectionFolderPath))
            {
                // The default library is read from the LibraryBaseRevitVersion folder; a custom
                // collection is read from the MajorRevitVersion folder.
                if (isDefaultLibrary)
                {
                    libraryFolderPath = Path.Combine(customCollectionFolderPath, ApplicationSettings.LibraryBaseRevitVersion);
                }
                else
                {
                    libraryFolderPath = Path.Combine(customCollectionFolderPath, ApplicationSettings.MajorRevitVersion);
                }

                if (!string.IsNullOrEmpty(libType))
                {
                    // Only the exact, case-sensitive "Drvo" adds that subfolder; every other
                    // libType reads the root of the version folder.
                    if (libType.Equals("Drvo"))
                    {
                        libraryFolderPath = Path.Combine(libraryFolderPath, "Drvo");
                    }
                }

                var basePath = Path.GetTempPath();


                if (Directory.Exists(libraryFolderPath))
                {
                    string familySelector = string.Empty;
                    string selectedViewTypeFolder = string.Empty;
                    // A view type other than ThreeD or FloorPlan leaves both the search pattern
                    // and the folder suffix empty.
                    switch (viewType)
                    {
                        case (ViewType.ThreeD):
                            familySelector = ApplicationSettings.ENVIRONMENT_FAMILY_EXTENSION;
                            selectedViewTypeFolder = "3D";
                            break;
                        case (ViewType.FloorPlan):
                            familySelector = ApplicationSettings.FILTERING_FAMILY_EXTENSION;
                            selectedViewTypeFolder = "2D";
                            break;
                    }
                    // The extension constant is used directly as the GetFiles search pattern, and
                    // the search does not descend into subfolders such as Drvo.
                    var filteredFiles = Directory.GetFiles(libraryFolderPath, familySelector);

                    if (isDefaultLibrary)
                    {
                        // For the default library each base-version file is replaced by the same
                        // path under the major-version folder when that file exists, e.g.
                        // "...\<base>\Oak.x" becomes "...\<major>\Oak.x", so an archive saved for
                        // the current version takes precedence over the shipped one.
                        for (int index = 0; index < filteredFiles.Length; index++)
                        {
                            string pathAfter = ReplaceLibraryPath(filteredFiles[index], ApplicationSettings.LibraryBaseRevitVersion, ApplicationSettings.MajorRevitVersion);

                            if (File.Exists(pathAfter))
                            {
                                filteredFiles[index] = pathAfter;
                            }
                        }
                    }

                    foreach (string filteredFile in filteredFiles)
                    {
                        if (!string.IsNullOrEmpty(libType))
                        {
                            if (libType.Equals("Vertikalne forme"))
                            {
                                if (rejectFromVertikalGeometries.Contains(Path.GetFileNameWithoutExtension(filteredFile)))
                                {
                                    continue;
                                }
                            }
                        }

                        familyGeometry = new EnvPlantingGeometry();
                        familyGeometry.EnvironmentGeometryPath = filteredFile;
                        familyGeometry.NewExtensionFullName = Path.GetFileName(filteredFile);
                        familyGeometry.Name = Path.GetFileNameWithoutExtension(filteredFile);
                        // The family inside the archive is assumed to share the archive's base
                        // name, e.g. "Oak.x" gives "Oak" plus RFA_EXTENSION.
                        familyGeometry.FullName = familyGeometry.Name + ApplicationSettings.RFA_EXTENSION;
                        familyGeometry.GeometryImageName = familyGeometry.Name + ApplicationSettings.IMAGE_EXTENSION;
                        familyGeometry.IsDefaultGeometry = isDefaultLibrary;

                        // The archive is copied, not moved, so the library file stays in place
                        // while the copy in temp is renamed to ZIP_EXTENSION and extracted.
                        string tempZipPath = basePath + familyGeometry.NewExtensionFullName;
                        if (File.Exists(tempZipPath))
                        {
                            File.Delete(tempZipPath);
                        }
                        File.Copy(familyGeometry.EnvironmentGeometryPath, tempZipPath);

                        string changedExtensionPath = Path.ChangeExtension(tempZipPath, ApplicationSettings.ZIP_EXTENSION);
                        if (File.Exists(changedExtensionPath))
                        {
                            File.Delete(changedExtensionPath);
                        }
                        File.Move(tempZipPath, changedExtensionPath);

                        // The same naming as the save path, e.g. "Oak" in a 3D view extracts into
                        // "<temp>Oak3D".
                        string tempFolderPath = basePath + familyGeometry.Name + selectedViewTypeFolder;
                        if (Directory.Exists(tempFolderPath))
                        {
                            // ExtractToDirectory throws when a file it would write already exists,
                            // so an old extraction is removed first.
                            Directory.Delete(tempFolderPath, true);
                        }

                        ZipFile.ExtractToDirectory(changedExtensionPath, tempFolderPath);

                        // GeometryImage stays null when the archive has no image of the expected
                        // name or it cannot be decoded.
                        familyGeometry.GeometryImage = GetImageSourceFromDirectory(tempFolderPath, familyGeometry.Name);

                        familyGeometry.GeometryImagePath = Path.Combine(tempFolderPath, familyGeometry.GeometryImageName);
                        // Path is set to the expected family file even if the archive holds it
                        // under another name; RepairGeometryPaths handles that case next.
                        familyGeometry.Path = Path.Combine(tempFolderPath, familyGeometry.FullName);

                        RepairGeometryPaths(familyGeometry);

                        avaliableGeometries.Add(familyGeometry);
                    }
                }
            }

            return avaliableGeometries;
        }



        /// <summary>
        /// Looks for Name plus IMAGE_EXTENSION directly in the extracted folder and returns null if
        /// it is not there.
        /// </summary>
        private static ImageSource GetImageSourceFromDirectory(string tempFolderPath, string name)
        {
            string imageName = Path.Combine(tempFolderPath, name + ApplicationSettings.IMAGE_EXTENSION);
            ImageSource imageSource = GetImageFromFile(imageName);

            return imageSource;
        }


        /// <summary>
        /// Loads an image file fully into memory and returns null when the file is missing or
        /// cannot be decoded.
        /// </summary>
        public static ImageSource GetImageFromFile(string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    var bitmap = new BitmapImage();
                    using (var stream = File.OpenRead(path))
                    {
                        bitmap.BeginInit();
                        // With OnLoad the whole image is read during EndInit, so the stream can be
                        // closed at the end of the using block and the file is not left locked;
                        // later deletes and moves of the image therefore still work.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.StreamSource = stream;
                        bitmap.EndInit();
                    }
                    return bitmap;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Saves a filled-region document into temp and closes it, so the caller gets back only a
        /// path and must not use the Document again. Family "Oak" with index 2 gives
        /// "&lt;temp&gt;Oak_UcnaPovrsina2.rfa"; a file of that name is overwritten.
        /// </summary>
        public static string SaveFilledRegion(Document newFilledRegionDocument, string familyName, int index)
        {
            var basePath = Path.GetTempPath();
            SaveAsOptions opt = new SaveAsOptions();
            opt.OverwriteExistingFile = true;
            // MaximumBackups of 1 limits how many numbered backups Revit keeps beside the saved
            // file.
            opt.MaximumBackups = 1;
            //prosledjuje se temp folder za sluzbene smestaje
            string ucApTemporary = string.Format("{0}{1}_UcnaPovrsina{2}.rfa", basePath, familyName, index);

            //Novi file se snima u TEMP fasciklu
            newFilledRegionDocument.SaveAs(ucApTemporary, opt);
            newFilledRegionDocument.Close();
            string resultPath = ucApTemporary;

            return resultPath;
        }

        /// <summary>
        /// Same save-and-close as above, but with one of two fixed names chosen by isCenterMark, so
        /// each call overwrites the previous file of the same kind.
        /// </summary>
        public static string SaveFilledRegionCustom(Document newFilledRegionDocument, bool isCenterMark)
        {
            var basePath = Path.GetTempPath();
            SaveAsOptions opt = new SaveAsOptions();
            opt.OverwriteExistingFile = true;
            opt.MaximumBackups = 1;
            string ucApTemporary = string.Empty;

            if (isCenterMark)
            {
                ucApTemporary = basePath + @"CenterMark.rfa";
            }
            else
            {
                ucApTemporary = basePath + @"SizeElement.rfa";
            }

            //Novi file se snima u TEMP fasciklu
            newFilledRegionDocument.SaveAs(ucApTemporary, opt);
            newFilledRegionDocument.Close();
            string resultPath = ucApTemporary;

            return resultPath;
        }

        /// <summary>
        /// Saves a new family document as "&lt;temp&gt;" plus familyName plus RFA_EXTENSION,
        /// overwriting an older file, closes it and returns that path.
        /// </summary>
        public static string SaveNewlyCreatedFamily(Document newFamily, string familyName)
        {
            var basePath = Path.GetTempPath();
            SaveAsOptions opt = new SaveAsOptions();
            opt.OverwriteExistingFile = true;
            opt.MaximumBackups = 1;
            string familyTemporary = basePath + familyName + ApplicationSettings.RFA_EXTENSION;
            newFamily.SaveAs(familyTemporary, opt);
            newFamily.Close();
            string resultPath = familyTemporary;

            return resultPath;
        }

        /// <summary>
        /// Renames a geometry and/or moves its archive to newFilePath. The archive is moved, not
        /// copied, out of EnvironmentGeometryPath into temp, so until the final move it exists only
        /// there. Example: Name "Oak", newName "Birch", 3D view: it extracts into
        /// "&lt;temp&gt;Birch3D", renames the image and family to "Birch", zips the folder and
        /// moves the zip to newFilePath. On return Path points at the renamed family in temp, and
        /// the archive fields and names follow the new files.
        /// </summary>
        public static void UpdateCurrentPlantingGeometryPaths(EnvPlantingGeometry envPlantingGeometry, string newName, string newFilePath, ViewType selectedViewType)
        {
            string tempDirectoryPath;
            string existingZipPathInTemp;
            string viewSelectorForDirectory = string.Empty;
            // Any view type other than ThreeD or FloorPlan leaves the temp folder without a
            // suffix.
            switch (selectedViewType)
            {
                case (ViewType.ThreeD):
                    viewSelectorForDirectory = "3D";
                    break;
                case (ViewType.FloorPlan):
                    viewSelectorForDirectory = "2D";
                    break;
            }

            //Postojeci fajl geometrije se premesta u temp folder
            string basePath = Path.GetTempPath();
            string familyGeometryPaths = basePath + envPlantingGeometry.NewExtensionFullName;
            if (File.Exists(familyGeometryPaths))
            {
                File.Delete(familyGeometryPaths);
            }
            // After this line the original library archive is gone from its old location.
            File.Move(envPlantingGeometry.EnvironmentGeometryPath, familyGeometryPaths);

            //Menja se zip u citljivo zip fajl, kako bi se mogao raspakovati, menja se sadrzaj u njemu proverava da li se menja ime zip fajla
            string changedExtensionPath = Path.ChangeExtension(familyGeometryPaths, ApplicationSettings.ZIP_EXTENSION);
            if (File.Exists(changedExtensionPath))
            {
                File.Delete(changedExtensionPath);
            }
            File.Move(familyGeometryPaths, changedExtensionPath);

            //Raspakuje se i prepakuje novi zip file sa novim nazivom i smesta se unutar foldera sa novim nazivom
            tempDirectoryPath = basePath + newName + viewSelectorForDirectory;

            if (Directory.Exists(tempDirectoryPath))
            {
                Directory.Delete(tempDirectoryPath, true);
            }

            ZipFile.ExtractToDirectory(changedExtensionPath, tempDirectoryPath);

            //Prilikom rada se pravi temp direktorij sa zip fajlovima koji sadrze ugnjezdjenu porodicu i sliku kao zaseban zip, u ovom koraku se preimenuju u nova imena prosledjena iz spoljasnjosti
            //Dohvataju se trenutni fileovi
            string existringFamilyPathInTemp = Path.Combine(tempDirectoryPath, envPlantingGeometry.Name + ApplicationSettings.IMAGE_EXTENSION);
            string extractedZipPath = Path.Combine(tempDirectoryPath, envPlantingGeometry.FullName);

            //Kreira su nova imena za file u going direktoriju
            string newZipPath = Path.Combine(tempDirectoryPath, newName + ApplicationSettings.IMAGE_EXTENSION);
            // When the names are equal ignoring case the rename is skipped; otherwise the exists
            // check would see the source file itself and delete it before the move.
            if (!string.Equals(existringFamilyPathInTemp, newZipPath, StringComparison.OrdinalIgnoreCase))
            {
                if (File.Exists(newZipPath))
                {
                    File.Delete(newZipPath);
                }
                // The archive must contain the image under the current Name, as File.Move throws
                // when the source is missing.
                File.Move(existringFamilyPathInTemp, newZipPath);
            }

            //Kreira su nova imena za file u unutrasnjem zip fajlu u going direktoriju
            string newImagePath = Path.Combine(tempDirectoryPath, newName + ApplicationSettings.RFA_EXTENSION);
            if (!string.Equals(extractedZipPath, newImagePath, StringComparison.OrdinalIgnoreCase))
            {
                if (File.Exists(newImagePath))
                {
                    File.Delete(newImagePath);
                }
                // Likewise the family file must exist under the current FullName.
                File.Move(extractedZipPath, newImagePath);
            }

            //Smešta se novi zip file unutar trenutne putanje ukoliko je promenjena lokacija fajla 
            existingZipPathInTemp = tempDirectoryPath + ApplicationSettings.ZIP_EXTENSION;
            if (File.Exists(existingZipPathInTemp))
            {
                File.Delete(existingZipPathInTemp);
            }
            // The zip is built from the folder after both renames, so its entries carry the new
            // names.
            ZipFile.CreateFromDirectory(tempDirectoryPath, existingZipPathInTemp, CompressionLevel.Optimal, false);

            //Nakon sto se fajl spakuje on se smesta u trenutnu lokaciju koja predstavlja poslednju lokaciju
            //Koja je mozda dobijena selekcijom nove lokacije samog file-ova ili ostaje = trenutnoj lokaciji koja se moze
            //editovati
            if (File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
            }
            File.Move(existingZipPathInTemp, newFilePath);


            //Azurira se EnvPlantingGeometry sa promenjenim velicinama u zavisnosti od odabira da li se menja lokacija rada
            //Odnosno prostor u koji se smesta finalno porodica i geometrija nakon rada u pluginu ili se vraca u isti kakav je i bio
            envPlantingGeometry.Path = newImagePath;
            // Path stays in the temp folder while EnvironmentGeometryPath points at the rewritten
            // archive.
            envPlantingGeometry.EnvironmentGeometryPath = newFilePath;
            envPlantingGeometry.NewExtensionFullName = Path.GetFileName(newFilePath);
            // Name and FullName are taken from the renamed family file, i.e. newName and newName
            // plus RFA_EXTENSION.
            envPlantingGeometry.Name = Path.GetFileNameWithoutExtension(newImagePath);
            envPlantingGeometry.FullName = Path.GetFileName(newImagePath);
        }

        /// <summary>
        /// Stores valueData under "SelectedSourceCollection" in
        /// HKCU\Software\PlantingFamilyManager; CreateSubKey opens the key or creates it when it
        /// does not exist, and ReadRegistryValue reads the same value back.
        /// </summary>
        public static void WriteRegistryValue(string valueData)
        {
            string keyName = @"SelectedSourceCollection";

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\PlantingFamilyManager"))
            {
                if (key != null)
                {
                    key.SetValue(keyName, valueData);
                }
            }
        }

        /// <summary>
        /// Returns null when either the key or the value is missing; a stored value of another type
        /// is returned through ToString.
        /// </summary>
        public static string ReadRegistryValue()
        {
            string keyName = @"SelectedSourceCollection";

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\PlantingFamilyManager"))
            {
                if (key != null)
                {
                    var reformatedFontFamilyObject = key.GetValue(keyName);
                    if (reformatedFontFamilyObject != null)
                    {
                        return reformatedFontFamilyObject.ToString();
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null; // Ako ključ ne postoji, vraća se null
                }
            }
        }

        /// <summary>
        /// Saving freshly created family document under temp and passing the absolute path on it back to the calling function
        /// to use the path for temporary preview image and family geometry creation purposes
        /// </summary>
        /// <param name="newFamilyDocument"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string CreateTempFamilyForPreview(Document newFamilyDocument, string fileName)
        {
            var basePath = Path.GetTempPath();
            var documentPreviewSettings = newFamilyDocument.GetDocumentPreviewSettings();
            // ForceViewUpdate(true) makes Revit regenerate the document preview when it saves, so
            // the saved file carries a current thumbnail for the preview workflow.
            documentPreviewSettings.ForceViewUpdate(true);
            SaveAsOptions tempFileSaveOptions = new SaveAsOptions();
            tempFileSaveOptions.OverwriteExistingFile = true;
            tempFileSaveOptions.MaximumBackups = 1;
            string familyTemporary = basePath + fileName + ApplicationSettings.RFA_EXTENSION;
            // The document is saved with overwrite enabled and then closed, so the caller must not
            // use it after this call.
            newFamilyDocument.SaveAs(familyTemporary, tempFileSaveOptions);
            newFamilyDocument.Close();
            string resultPath = familyTemporary;

            return resultPath;
        }


        /// <summary>
        /// Deletes every .tiff file directly inside the RPC library folder, without subfolders;
        /// nothing happens if the folder is missing.
        /// </summary>
        public static void DeleteAllImagesFromDirectory()
        {
            string selectedDirectory = ApplicationSettings.RPCLibrary;
            string imageExtension = "*.tiff";

            if (Directory.Exists(selectedDirectory))
            {
                string[] files = Directory.GetFiles(selectedDirectory, imageExtension);
                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Unlike DeleteAllImagesFromDirectory this walks all subfolders of the given directory,
        /// but it still deletes only .tiff files.
        /// </summary>
        internal static void DeleteFilesRecursively(string directory)
        {
            if (Directory.Exists(directory))
            {
                // Brišu se TIFF datoteke koje su privremeno generisane
                string[] tiffFiles = Directory.GetFiles(directory, "*.tiff", SearchOption.AllDirectories);
                foreach (string file in tiffFiles)
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Writes the item's image into the RPC library folder, creating the folder if needed. The
        /// file name keeps the archive name including its extension, e.g. "Oak.x" plus
        /// IMAGE_EXTENSION, and the content is always JPEG-encoded; a GeometryImage that is not a
        /// BitmapSource leaves no file, though an older one was already deleted.
        /// </summary>
        public static void SaveImageToRPCFolder(EnvRPCGeometry rpcItem)
        {
            var basePath = ApplicationSettings.RPCLibrary;
            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }

            if (Directory.Exists(basePath))
            {
                string imageToSave = Path.Combine(basePath, rpcItem.NewExtensionFullName + ApplicationSettings.IMAGE_EXTENSION);
                if (File.Exists(imageToSave))
                {
                    File.Delete(imageToSave);
                }

                BitmapEncoder encoder = null;

                if (rpcItem.GeometryImage is BitmapSource bitmapSource)
                {
                    encoder = new JpegBitmapEncoder();
                    var frame = BitmapFrame.Create(bitmapSource);
                    encoder.Frames.Add(frame);
                    using (var stream = new FileStream(imageToSave, FileMode.Create))
                    {
                        encoder.Save(stream);
                    }

                }
            }
        }

        /// <summary>
        /// Counts .tiff files directly in the RPC library folder and returns 0 when the folder does
        /// not exist.
        /// </summary>
        public static int GetCountOfImagesFromRPCImagesFolder()
        {
            string selectedDirectory = ApplicationSettings.RPCLibrary;
            string imageExtension = "*.tiff";
            int filesCount;

            if (Directory.Exists(selectedDirectory))
            {
                string[] files = Directory.GetFiles(selectedDirectory, imageExtension);
                filesCount = files.Length;
            }
            else
            {
                filesCount = 0;
            }
            
            return filesCount;
        }

        /// <summary>
        /// Returns the first .tiff in the RPC folder whose base name equals name exactly (ordinal,
        /// case-sensitive), or null if none matches. Unlike the counting and deleting helpers, it
        /// expects the RPC folder to exist.
        /// </summary>
        public static ImageSource GetImageFromRPCWithCurrentName(string name)
        {
            string selectedDirectory = ApplicationSettings.RPCLibrary;
            var files = Directory.GetFiles(selectedDirectory, "*.tiff");
            string imagePath = string.Empty;

            foreach (var file in files)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                bool exists = string.Equals(name, fileName);
                if (exists)
                {
                    imagePath = file;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(imagePath))
            {
                ImageSource imageSource = GetImageFromFile(imagePath);
                return imageSource;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the file into "&lt;temp&gt;ExcelData", creating that folder if needed and
        /// replacing a same-named copy, and returns the copy's path so that later reads work on the
        /// copy instead of the source.
        /// </summary>
        public static string CopyExcelFileToTemp(string srcFilePath)
        {
            string sourceFilePath = srcFilePath;
            string tempPath = System.IO.Path.GetTempPath();
            string fileName = System.IO.Path.GetFileName(srcFilePath);
            string tempExcelDataCollectionFolder = System.IO.Path.Combine(tempPath, @"ExcelData");

            if (!System.IO.Directory.Exists(tempExcelDataCollectionFolder))
            {
                System.IO.Directory.CreateDirectory(tempExcelDataCollectionFolder);
            }

            string destFilePath = System.IO.Path.Combine(tempExcelDataCollectionFolder, fileName);
            if (System.IO.File.Exists(destFilePath))
            {
                System.IO.File.Delete(destFilePath);
            }

            System.IO.File.Copy(srcFilePath, destFilePath);

            srcFilePath = destFilePath;

            return srcFilePath;
        }

        /// <summary>
        /// Rewrites element.FamilyPath to its major-version form before checking it, so the element
        /// keeps the rewritten path whatever the result; returns true when no file exists at that
        /// path.
        /// </summary>
        internal static bool IsFamilyPathUnresolved(EnvFamilyGeometriesForCombine element)
        {
            element.FamilyPath = ReplaceLibraryPath(element.FamilyPath, ApplicationSettings.LibraryBaseRevitVersion, ApplicationSettings.MajorRevitVersion);
            bool fileExist = System.IO.File.Exists(element.FamilyPath);

            if (!fileExist)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Splits on both separator kinds, replaces the first segment equal to currentRevitVersion
        /// (case-insensitive) and rejoins with the primary separator. Example: "C:/Lib/2022/Oak.x"
        /// with "2022" and "2024" gives "C:\Lib\2024\Oak.x"; without a match only the separators
        /// are normalised.
        /// </summary>
        private static string ReplaceLibraryPath(string path, string currentRevitVersion, string mainRevitVersion)
        {
            string[] parts = path.Split(new[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar });

            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Equals(currentRevitVersion, StringComparison.OrdinalIgnoreCase))
                {
                    parts[i] = mainRevitVersion;
                    break;
                }
            }

            string newPath = string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), parts);
            return newPath;
        }

        /// <summary>
        /// True when any segment, including the file name, equals "Drvo" ignoring case.
        /// </summary>
        private static bool IsPathDrvo(string path)
        {
            string[] parts = path.Split(new[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar });

            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Equals("Drvo", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Extracts a library archive the same way as GetAllPathsOfExistingGeometries, but into
        /// "&lt;temp&gt;" plus Name with no view suffix, and without loading the image or repairing
        /// names. NewExtensionFullName, Name, FullName and GeometryImageName must already be set.
        /// </summary>
        internal static void ExtractGeometryToTemp(EnvPlantingGeometry element)
        {
            string tempPath = System.IO.Path.GetTempPath();
            // changedExtensionPath holds the copy that still has the library extension;
            // tempZipPath is the same copy renamed to ZIP_EXTENSION.
            string changedExtensionPath = tempPath + element.NewExtensionFullName;
            if (File.Exists(changedExtensionPath))
            {
                File.Delete(changedExtensionPath);
            }
            File.Copy(element.EnvironmentGeometryPath, changedExtensionPath);

            string tempZipPath = Path.ChangeExtension(changedExtensionPath, ApplicationSettings.ZIP_EXTENSION);
            if (File.Exists(tempZipPath))
            {
                File.Delete(tempZipPath);
            }
            File.Move(changedExtensionPath, tempZipPath);

            string tempFolderPath = tempPath + element.Name;
            if (Directory.Exists(tempFolderPath))
            {
                Directory.Delete(tempFolderPath, true);
            }
            // The folder was deleted first because ExtractToDirectory throws if a file it writes
            // already exists.
            ZipFile.ExtractToDirectory(tempZipPath, tempFolderPath);

            element.Path = Path.Combine(tempFolderPath, element.FullName);
            element.GeometryImagePath = Path.Combine(tempFolderPath, element.GeometryImageName);
        }

        /// <summary>
        /// Zips the folder that contains RfaPath and replaces the archive at element.FamilyPath
        /// with it. It also ensures that the default library version folder exists, plus its Drvo
        /// subfolder when FamilyPath contains a Drvo segment.
        /// </summary>
        internal static void PackAndPlaceFamily(EnvFamilyGeometriesForCombine element)
        {
            //Porodica se pakuje
            string directoryPath = Path.GetDirectoryName(element.RfaPath);
            // The zip lies beside the folder, e.g. "...\Oak" becomes "...\Oak" plus ZIP_EXTENSION,
            // and entries sit at the archive root.
            string combinedZipFile = directoryPath + ApplicationSettings.ZIP_EXTENSION;
            if (File.Exists(combinedZipFile))
            {
                File.Delete(combinedZipFile);
            }

            ZipFile.CreateFromDirectory(directoryPath, combinedZipFile, CompressionLevel.Optimal, false);


            //Pravi se putanja gde ce se registrovati defaultna geometrija plug-ina u ovom slucaju
            string pathToLibrary = Path.Combine(ApplicationSettings.GeometryDefaultLibrary, ApplicationSettings.MajorRevitVersion);
            //Ukoliko ne postoji main revit folder za biblioteku on se pravi
            if (!Directory.Exists(pathToLibrary))
            {
                Directory.CreateDirectory(pathToLibrary);
            }
            
            //Proverava se da li se radi o drvu, kako bi se putanja formatirala na pravi nacin upisom Drvo foldera
            bool resultPath = IsPathDrvo(element.FamilyPath);
            if (resultPath)
            {
                pathToLibrary = Path.Combine(pathToLibrary, @"Drvo");
                //Ukoliko ne postoji folder u revit folderu ( Drvo ) on se pravi
                if (!Directory.Exists(pathToLibrary))
                {
                    Directory.CreateDirectory(pathToLibrary);
                }
            }

            //Kreira se nova familija od postojece tj vec obradjene porodice
            if (File.Exists(element.FamilyPath))
            {
                File.Delete(element.FamilyPath);
            }
            // Whatever was at FamilyPath is deleted first, and the move gives the zip the file
            // name and extension of FamilyPath.
            File.Move(combinedZipFile, element.FamilyPath);
        }

        /// <summary>
        /// Brings an extracted archive in line with the names the loader expects. A missing family
        /// file is replaced by renaming the first ENVIRONMENT_FAMILY_EXTENSION match in the same
        /// folder, and a missing image by renaming the first .tiff there and reloading
        /// GeometryImage. If either rename happened, the folder is re-zipped over
        /// EnvironmentGeometryPath, so the next load finds the expected names without repair.
        /// </summary>
        internal static void RepairGeometryPaths(EnvPlantingGeometry element)
        {
            bool needsToUpdate = false;

            if (!File.Exists(element.Path))
            {
                string tempDirectory = FindFirstFile(Path.GetDirectoryName(element.Path), ApplicationSettings.ENVIRONMENT_FAMILY_EXTENSION);
                File.Move(tempDirectory, element.Path);
                needsToUpdate = true;
            }
            if (!File.Exists(element.GeometryImagePath))
            {
                // When no TIFF exists the image stays missing and no rewrite is triggered by this
                // branch.
                string tempDirectory = FindFirstFile(Path.GetDirectoryName(element.GeometryImagePath), "*.tiff");
                if (tempDirectory != null)
                {
                    File.Move(tempDirectory, element.GeometryImagePath);
                    element.GeometryImage = GetImageFromFile(element.GeometryImagePath);
                    needsToUpdate = true;
                }
            }


            if (needsToUpdate)
            {
                //Creating zip from fixed array to environment
                string combinedZipFile = Path.GetDirectoryName(element.Path) + ApplicationSettings.ZIP_EXTENSION;
                if (File.Exists(combinedZipFile))
                {
                    File.Delete(combinedZipFile);
                }

                ZipFile.CreateFromDirectory(Path.GetDirectoryName(element.Path), combinedZipFile, CompressionLevel.Optimal, false);

                if (File.Exists(element.EnvironmentGeometryPath))
                {
                    File.Delete(element.EnvironmentGeometryPath);
                }

                // The library archive is overwritten by the repaired content under its existing
                // name and extension.
                File.Move(combinedZipFile, element.EnvironmentGeometryPath);
            }
        }

        /// <summary>
        /// Returns whichever match Directory.GetFiles lists first in that folder, without looking
        /// into subfolders, or null when nothing matches.
        /// </summary>
        internal static string FindFirstFile(string filePath, string fileExtension)
        {
            var files = Directory.GetFiles(filePath, fileExtension);
            return files.Length > 0 ? files[0] : null;
        }

        /// <summary>
        /// Deletes leftover temporary files directly in the folder, without subfolders. The pattern
        /// matches names with at least three characters before ".tmp" (e.g. "abc.tmp"), names
        /// starting with three digits and ".tmp", and names starting with "~" that end in .rfa or
        /// .rfae (e.g. "~Oak.rfa"), ignoring case. A file that cannot be deleted, for example
        /// because it is still open, is skipped silently and the loop goes on.
        /// </summary>
        internal static void DeleteFilesMatchingPattern(string directory)
        {
            // Validacija postojanja direktorijuma
            if (!Directory.Exists(directory))
            {
                return;
            }

            // Regularni izraz za filtriranje imena fajlova sa specifičnim karakteristikama
            Regex regexPattern = new Regex(@".{3}\.tmp$|^\d{3}\.tmp|^~.*\.(rfa|rfae)$", RegexOptions.IgnoreCase);

            // Obilazak svih fajlova i filtriranje
            foreach (string filePath in Directory.GetFiles(directory))
            {
                if (regexPattern.IsMatch(Path.GetFileName(filePath)))
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Removes every character that is not allowed in a file name, e.g. "Oak:Red?" becomes
        /// "OakRed"; an input made only of such characters yields an empty string.
        /// </summary>
        internal static string SanitizeFileName(string fileName)
        {
            string cleanedFileName = Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), ""));
            return cleanedFileName;
        }

        #endregion

    }

}

using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using Autodesk.Revit.DB;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DRAVONIX.Core.Utilities;
using DRAVONIX.Core;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Các thao tác liên quan đến hệ thống tệp
    /// </summary>
    public static class FileSystemBL
    {
        /// <summary>
        /// Lưu trữ family mới được tạo
        /// </summary>
        /// <param name="customCollectionPath">Đường dẫn thư mục bộ dữ liệu tùy chỉnh</param>
        /// <param name="envPlantingGeometry"> Đối tượng hình dạng mới được tạo</param>
        /// <param name="familyGraphicSelectorViewModel">Biến đổi hình ảnh được chọn</param>
        /// <param name="fileExtension">Định dạng tệp</param>
        public static void SaveNewlyCreatedFamily(string customCollectionPath, EnvPlantingGeometry envPlantingGeometry, FamilyGraphicSelectorViewModel familyGraphicSelectorViewModel, string fileExtension)
        {
            string geometryTempPath;
            string fileInTempPath;
            string fileInGeometryPath;
            string zipFilePath;
            string zippedItemPath;
            //  Xây dựng 1 thư mục tạm để lưu trữ vùng cho các tệp tin cần được lưu trữ
            string tempDir = Path.Combine(customCollectionPath, ApplicationSettings.MajorRevitVersion);
            string suffix = string.Empty;
            switch (fileExtension)
            {
                case DRAVONIX.Core.Constants.RevitFileExtensions.RFT:
                    suffix = "_family";
                    break;
                case DRAVONIX.Core.Constants.RevitFileExtensions.RVT:
                    suffix = "_model";
                    break;
            }
            // Đặt thư mục tạm theo vị trí phổ biến khi sử dụng trên mọi máy tính
            string tempFolderPath = Path.GetTempPath();
            // GetTempPath ends with a separator, so plain concatenation gives a valid path.
            // Example: "...\Temp\" + "Oak" + "_family" gives "...\Temp\Oak_family". An extension
            // not matched above leaves the suffix empty.
            geometryTempPath = tempFolderPath + envPlantingGeometry.Name + suffix;
            // Kiểm tra trong thư mục tạm xem đã có thư mục được lưu trữ trước đó chưa
            // Nếu có thì xóa
            bool doesFolderExist = Directory.Exists(geometryTempPath);
            if (doesFolderExist)
            {
                // Any leftover folder from an earlier run is removed first, so the archive holds
                // only the files added below.
                Directory.Delete(geometryTempPath, true);
            }
            // Tạo mới trong thư mục tạm
            Directory.CreateDirectory(geometryTempPath);
            // Lấy ra đường dẫn đến tệp tạm thời mới được tạo gần đây
            fileInTempPath = Path.Combine(geometryTempPath, Path.GetFileName(familyGraphicSelectorViewModel.SelectedCachedPreviewItem.FilePathInTemp));
            // Xóa tệp nếu đã tồn tại trước đó
            bool doesFileExist = File.Exists(fileInTempPath);
            if (doesFileExist)
            {
                File.Delete(fileInTempPath);
            }
            // Chuyển tệp tạm thời được chọn vào thư mục của hình dạng mới
            File.Move(familyGraphicSelectorViewModel.SelectedCachedPreviewItem.FilePathInTemp, fileInTempPath);
            // Đường dẫn gốc của hình dạng
            fileInGeometryPath = Path.Combine(geometryTempPath, envPlantingGeometry.FullName);
            // Xóa tệp nếu đã tồn tại trước đó
            bool doesFamilyGeometryExist = File.Exists(fileInGeometryPath);
            if (doesFamilyGeometryExist)
            {
                File.Delete(fileInGeometryPath);
            }
            // Đổi tên lại thành tên gốc
            File.Move(fileInTempPath, fileInGeometryPath);
            // Cập nhật đường dẫn của tệp tin family mới được tạo
            envPlantingGeometry.Path = fileInGeometryPath;
            //  Lưu ảnh xem trước vào thư mục tạm
            SaveImageToGeometryPath(geometryTempPath, envPlantingGeometry);
            // Lấy đường dẫn của tệp tin zip
            zipFilePath = geometryTempPath + ".zip";
            //  Xóa tệp nếu đã tồn tại trước đó
            bool isZipFileExist = File.Exists(zipFilePath);
            if (isZipFileExist)
            {
                File.Delete(zipFilePath);
            }
            //  Tạo tệp tin zip từ thư mục
            ZipFile.CreateFromDirectory(geometryTempPath, zipFilePath, CompressionLevel.Optimal, false);
            //  Kiểm tra nếu thư mục chưa tồn tại
            if (!Directory.Exists(tempDir))
            {
                //  Tạo thư mục
                Directory.CreateDirectory(tempDir);
            }
            // Lấy đường dẫn cần chuyển dữ liệu đến
            zippedItemPath = Path.Combine(tempDir, envPlantingGeometry.NewExtensionFullName);
            // Xóa tệp nếu nó đã tồn tại
            bool isItemExist = File.Exists(zippedItemPath);
            if (isItemExist)
            {
                File.Delete(zippedItemPath);
            }
            //  Chuyển đến thư mục mới
            File.Move(zipFilePath, zippedItemPath);
            //  Thiết lập đường dẫn trong view mới
            envPlantingGeometry.EnvironmentGeometryPath = zippedItemPath;
        }
        /// <summary>
        /// Lưu ảnh vào thư mục tạm
        /// </summary>
        /// <param name="fileInTempPath"> Đường dẫn tạm thời gốc</param>
        /// <param name="envPlantingGeometry"> Hình dạng gốc</param>
        private static void SaveImageToGeometryPath(string fileInTempPath, EnvPlantingGeometry envPlantingGeometry)
        {
            // The name must match the "Name_preview.jpg" form that the listing code reads back
            // after extraction.
            string geometryImagePath = Path.Combine(fileInTempPath, envPlantingGeometry.Name + "_preview.jpg");

            // Kiểm tra nếu hình ảnh đã tồn tại thì xóa nó
            bool doesImageExist = File.Exists(geometryImagePath);
            if (doesImageExist)
            {
                File.Delete(geometryImagePath);
            }

            // Lấy ảnh của hình dạng dưới dạng BitmapSource
            var imageSource = envPlantingGeometry.GeometryImage as BitmapSource;
            // Chỉ lưu khi có ảnh
            if (imageSource != null)
            {
                // Tạo một bộ mã hóa ảnh (ví dụ: JPEG)
                BitmapEncoder encoder = new JpegBitmapEncoder();
                // Chèn ảnh nguồn vào bộ mã hóa
                BitmapFrame bitmapFrame = BitmapFrame.Create(imageSource);
                // Lưu trữ tệp tin ảnh vào bộ mã hóa
                encoder.Frames.Add(bitmapFrame);
                // Tạo một luồng sản xuất tệp tin
                using (FileStream fileStream = new FileStream(geometryImagePath, FileMode.Create))
                {
                    // Lưu trữ ảnh vào sản xuất tệp tin
                    encoder.Save(fileStream);
                }
            }
        }
        /// <summary>
        /// Lấy ra toàn bộ đường dẫn của các hình dạng đã tồn tại trong thư mục tạm trong trường hợp hoán đổi generic model và planting model
        /// </summary>
        /// <param name="customCollectionFolderPath">Đường dẫn tới dữ liệu mẫu của người dùng</param>
        /// <param name="viewType">Loại view</param>
        /// <param name="libType">Loại thư viện vd: GenericLibrary - Thư viện môi trường General, CommonLibrary - Thư viện môi trường General/Common</param>
        /// <returns></returns>
        public static List<EnvPlantingGeometry> GetAllPathsOfExistingGeometries(string customCollectionFolderPath, ViewType viewType, string libType, bool isDefaultLibrary)
        {
            EnvPlantingGeometry plantingGeometryFamilyModel;
            string modifiedFolder;
            string tempPath;

            List<EnvPlantingGeometry> envPlantingGeometryModels = new List<EnvPlantingGeometry>();

            List<string> excludes = new List<string>()
            {
                DRAVONIX.Core.Constants.FamilyGeometry.GENERIC_2D,
                DRAVONIX.Core.Constants.FamilyGeometry.GENERIC_3D,
                DRAVONIX.Core.Constants.FamilyGeometry.GENERIC_CROSSED_2D,
                DRAVONIX.Core.Constants.FamilyGeometry.PLANTING_2D,
                DRAVONIX.Core.Constants.FamilyGeometry.PLANTING_3D,
                DRAVONIX.Core.Constants.FamilyGeometry.PLANTING_CROSSED_2D,
            };

            if (!string.IsNullOrEmpty(customCollectionFolderPath))
            {
                string geometryCollectionFolder = string.Empty;
                if (isDefaultLibrary)
                {
                    // Default items are listed from the base version folder. Custom items are
                    // listed from the current major version folder.
                    geometryCollectionFolder = Path.Combine(customCollectionFolderPath, ApplicationSettings.LibraryBaseRevitVersion);
                }
                else
                {
                    geometryCollectionFolder = Path.Combine(customCollectionFolderPath, ApplicationSettings.MajorRevitVersion);
                }
                //  Kiểm tra xem có phân đoạn được chọn hay không
                if (!string.IsNullOrEmpty(libType))
                {
                    //  Nội dung phần thêm dữ liệu vào sẽ chuyển toàn bộ vào irregular folder
                    //  Kiểm tra nếu như nó bằng thư viện bất thường
                    if (libType.Equals(DRAVONIX.Core.Constants.EnvironmentalLibraryName.COMMON))
                    {
                        //  Chuyển đường dẫn đến thư mục phần tử môi trường bất thường
                        geometryCollectionFolder = Path.Combine(geometryCollectionFolder, DRAVONIX.Core.Constants.EnvironmentalLibraryName.COMMON);
                    }
                }

                tempPath = Path.GetTempPath();

                //  Check in the bundle folder
                if (Directory.Exists(geometryCollectionFolder))
                {
                    string searchPattern = string.Empty;
                    string label = string.Empty;
                    switch (viewType)
                    {
                        case ViewType.ThreeD:
                            searchPattern = DRAVONIX.Core.Constants.RevitFileExtensions.RFA_SEARCH_PATTERN;
                            label = "_family";
                            break;
                        case ViewType.FloorPlan:
                            searchPattern = DRAVONIX.Core.Constants.RevitFileExtensions.RVT_SEARCH_PATTERN;
                            label = "_model";
                            break;
                    }
                    // A view type other than ThreeD or FloorPlan leaves the pattern empty.
                    string[] geometryFilePaths = Directory.GetFiles(geometryCollectionFolder, searchPattern);
                    if (isDefaultLibrary)
                    {
                        // For the default library, each item is swapped for its copy under the
                        // major version folder when that copy exists. Otherwise the base version
                        // file is kept.
                        for (int i = 0; i < geometryFilePaths.Length; i++)
                        {
                            string updatedPath = UpdateFilePath(geometryFilePaths[i], ApplicationSettings.LibraryBaseRevitVersion, ApplicationSettings.MajorRevitVersion);
                            // Verify the updated path exists before using it
                            if (File.Exists(updatedPath))
                            {
                                geometryFilePaths[i] = updatedPath;
                            }
                        }
                    }
                    foreach (string geometryFilePath in geometryFilePaths)
                    {
                        // The excluded built-in names are skipped only for the CUSTOM library.
                        // They are compared with the file name minus its extension,
                        // case-sensitively.
                        if (!string.IsNullOrEmpty(libType))
                        {
                            if (libType.Equals(DRAVONIX.Core.Constants.EnvironmentalLibraryName.CUSTOM))
                            {
                                bool isFileExist = excludes.Contains(Path.GetFileNameWithoutExtension(geometryFilePath));
                                if (isFileExist)
                                {
                                    continue;
                                }
                            }
                        }

                        plantingGeometryFamilyModel = new EnvPlantingGeometry();
                        plantingGeometryFamilyModel.EnvironmentGeometryPath = geometryFilePath;
                        plantingGeometryFamilyModel.NewExtensionFullName = Path.GetFileName(geometryFilePath);
                        plantingGeometryFamilyModel.Name = Path.GetFileNameWithoutExtension(geometryFilePath);
                        // The .rfa and preview names inside the archive are derived from the
                        // library file name. Example: "Oak.<ext>" gives "Oak.rfa" and
                        // "Oak_preview.jpg".
                        plantingGeometryFamilyModel.FullName = plantingGeometryFamilyModel.Name + ".rfa";
                        plantingGeometryFamilyModel.GeometryImageName = plantingGeometryFamilyModel.Name + "_preview.jpg";
                        plantingGeometryFamilyModel.IsDefaultGeometry = isDefaultLibrary;

                        //  Copies files into 1 temporary file
                        modifiedFolder = tempPath + plantingGeometryFamilyModel.NewExtensionFullName;

                        //  Kiểm tra nếu như tệp mới đã tồn tại thì xóa nó
                        bool fileExists = File.Exists(modifiedFolder);
                        if (fileExists)
                        {
                            File.Delete(modifiedFolder);
                        }
                        //  Sao chép từ đường dẫn bundle đến đường dẫn tạm thời
                        File.Copy(plantingGeometryFamilyModel.EnvironmentGeometryPath, modifiedFolder);
                        //  Thay đổi đuôi tệp tin
                        string modifiedFile2 = Path.ChangeExtension(modifiedFolder, DRAVONIX.Core.Constants.RevitFileExtensions.RFA);
                        //  Kiểm tra nếu như tệp file này đã tồn tại trước đó thì xóa nó
                        bool fileExists2 = File.Exists(modifiedFile2);
                        if (fileExists2)
                        {
                            File.Delete(modifiedFile2);
                        }
                        //  Di chuyển tệp tin này đến đường dẫn tạm thời mới
                        File.Move(modifiedFolder, modifiedFile2);

                        // Xây dựng đường dẫn đến thư mục đã giải nén
                        modifiedFolder = tempPath + plantingGeometryFamilyModel.Name + label;
                        //  Kiểm tra nếu thư mục đã tồn tại
                        bool folderExists = Directory.Exists(modifiedFolder);
                        //  Xóa thư mục tạm nếu nó tồn tại
                        if (folderExists)
                        {
                            Directory.Delete(modifiedFolder, true); // Xóa cả các tệp con
                        }

                        // Giải nén tệp .zip vào thư mục
                        ZipFile.ExtractToDirectory(modifiedFile2, modifiedFolder);

                        //  Lấy ra hình ảnh do revit tự xây dựng trong thư mục được giải nén
                        plantingGeometryFamilyModel.GeometryImage = SetPreviewImageFromMainMemory(modifiedFolder, plantingGeometryFamilyModel.Name);
                        //  Thay đổi đường dẫn ảnh trừu tượng
                        plantingGeometryFamilyModel.GeometryImagePath = Path.Combine(modifiedFolder, plantingGeometryFamilyModel.GeometryImageName);
                        //  Lưu trữ đường dẫn
                        plantingGeometryFamilyModel.Path = Path.Combine(modifiedFolder, plantingGeometryFamilyModel.FullName);

                        //  Lấy ảnh xem trước được decompressed ra
                        GetFamilyPreviewImageFromDecompressedFiles(plantingGeometryFamilyModel);
                        envPlantingGeometryModels.Add(plantingGeometryFamilyModel);
                    }
                }
            }
            // The list is empty when the collection path is empty or the folder is missing.
            return envPlantingGeometryModels;
        }

        /// <summary>
        /// Uses the image of a family
        /// </summary>
        /// <returns></returns>
        private static ImageSource SetPreviewImageFromMainMemory(string dir, string filename)
        {
            string filepath = Path.Combine(dir, filename + "_preview.jpg");

            ImageSource img = GetImageFromFile(filepath);

            return img;
        }

        /// <summary>
        /// Reads an image from file
        /// </summary>
        /// <param name="path"> Đường dẫn tới ảnh xem trước</param>
        /// <returns></returns>
        public static ImageSource GetImageFromFile(string path)
        {
            bool doesFileExist = File.Exists(path);
            if (doesFileExist)
            {
                try
                {
                    var image = new BitmapImage();

                    // Read the file into a stream and pass it to the image
                    using (var stream = File.OpenRead(path))
                    {
                        image.BeginInit();
                        // OnLoad decodes the whole image during EndInit, so the stream can be
                        // closed when the using block ends and the file is not left locked. Later
                        // steps delete or move these same preview files.
                        image.CacheOption = BitmapCacheOption.OnLoad;

                        image.StreamSource = stream;

                        image.EndInit();
                    }

                    return image;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Lưu tệp filled region mới vào máy tính
        /// </summary>
        /// <param name="newFilledRegionDocument"> Đối tượng tài liệu mới</param>
        /// <param name="familyName"> Tên family</param>
        /// <param name="index"> Thứ tự khi tạo</param>
        public static string SaveFilledRegion(Document newFilledRegionDocument, string familyName, int index)
        {
            //  Lấy đường dẫn của folder tạm
            string tempPath = Path.GetTempPath();

            //  Tạo đối tượng thiết lập thuộc tính cho việc lưu trữ project
            SaveAsOptions options = new SaveAsOptions();
            options.OverwriteExistingFile = true;
            options.MaximumBackups = 1;
            // Example: family "Oak" and index 3 give "...\Temp\Oak_3_familyModel.rvt". The index
            // keeps several saves of one family apart.
            string planingAreaFilePath = string.Format("{0}{1}_{2}_familyModel.rvt", tempPath, familyName, index);
            //  Lưu trữ tệp tin
            newFilledRegionDocument.SaveAs(planingAreaFilePath, options);
            //  Đóng tài liệu
            newFilledRegionDocument.Close();
            return planingAreaFilePath;
        }
        /// <summary>
        /// Lưu tệp tin filled region tùy chỉnh
        /// </summary>
        /// <param name="newFilledRegionDocument"></param>
        /// <returns></returns>
        public static string SaveFilledRegionCustom(Document newFilledRegionDocument, bool isCenterMark)
        {
            //  Lấy đường dẫn của folder tạm
            string tempPath = Path.GetTempPath();

            //  Tạo đối tượng thiết lập thuộc tính cho việc lưu trữ project
            SaveAsOptions options = new SaveAsOptions();
            options.OverwriteExistingFile = true;
            options.MaximumBackups = 1;
            string newFilledRegionFilePath = string.Empty;
            // There are two fixed names, so each call of the same kind overwrites the previous
            // file. That is why OverwriteExistingFile is set.
            if (isCenterMark)
            {
                newFilledRegionFilePath = tempPath + "_filledRegion_familyModel.rvt";
            }
            else
            {
                newFilledRegionFilePath = tempPath + "_filledRegionCustom_familyModel.rvt";
            }

            //  Lưu trữ tệp tin
            newFilledRegionDocument.SaveAs(newFilledRegionFilePath, options);
            //  Đóng tài liệu
            newFilledRegionDocument.Close();
            return newFilledRegionFilePath;
        }

        /// <summary>
        /// Lưu family mới vào thư mục tạm
        /// </summary>
        /// <param name="newFamily"> Đối tượng tài liệu mới</param>
        /// <param name="familyName"> Tên family</param>
        public static string SaveNewlyCreatedFamily(Document newFamily, string familyName)
        {
            //  Lấy đường dẫn của folder tạm
            string tempPath = Path.GetTempPath();

            //  Tạo đối tượng thiết lập thuộc tính cho việc lưu trữ project
            SaveAsOptions options = new SaveAsOptions();
            options.OverwriteExistingFile = true;
            options.MaximumBackups = 1;
            // The same family name always maps to the same temp file, which is overwritten on each
            // save.
            string filePath = tempPath + familyName + ".rfa";
            //  Lưu trữ tệp tin
            newFamily.SaveAs(filePath, options);
            //  Đóng tài liệu
            newFamily.Close();
            return filePath;
        }

        /// <summary>
        /// Cập nhật đường dẫn cho hình dạng vừa mới tạo
        /// </summary>
        /// <param name="envPlantingGeometry"></param>
        /// <param name="newName">Cập nhật tên mới</param>
        /// <param name="newFilePath"> Cập nhật đường dẫn tên mới</param>
        /// <param name="selectedViewType"> Loại view</param>
        public static void UpdateCurrentPlantingGeometryPaths(EnvPlantingGeometry envPlantingGeometry, string newName, string newFilePath, ViewType selectedViewType)
        {
            string tempFolderPath;
            string modifiedFolder;
            string modifiedFile2;
            string modifiedImage;
            string modifiedFile;
            string zipFile;

            string label = string.Empty;
            switch (selectedViewType)
            {
                case ViewType.ThreeD:
                    label = "_family";
                    break;
                case ViewType.FloorPlan:
                    label = "_model";
                    break;
            }
            string tempPath = Path.GetTempPath();
            modifiedFolder = tempPath + envPlantingGeometry.NewExtensionFullName;

            //  Kiểm tra nếu như tệp mới đã tồn tại thì xóa nó
            bool fileExists = File.Exists(modifiedFolder);
            if (fileExists)
            {
                File.Delete(modifiedFolder);
            }
            //  Thay đổi tên tệp tin zip
            File.Move(envPlantingGeometry.EnvironmentGeometryPath, modifiedFolder);
            //  Thay đổi đường dẫn file
            modifiedFile = Path.ChangeExtension(modifiedFolder, DRAVONIX.Core.Constants.RevitFileExtensions.RFA);
            //  Kiểm tra nếu như tệp file này đã tồn tại trước đó thì xóa nó
            bool fileExists2 = File.Exists(modifiedFile);
            if (fileExists2)
            {
                File.Delete(modifiedFile);
            }
            //  Lưu tệp tin
            File.Move(modifiedFolder, modifiedFile);

            // Xây dựng đường dẫn đến thư mục đã giải nén
            tempFolderPath = tempPath + newName + label;
            //  Kiểm tra nếu thư mục đã tồn tại
            bool folderExists = Directory.Exists(tempFolderPath);
            //  Xóa thư mục tạm nếu nó tồn tại
            if (folderExists)
            {
                Directory.Delete(tempFolderPath, true); // Xóa cả các tệp con
            }
            // Giải nén tệp .zip vào thư mục
            ZipFile.ExtractToDirectory(modifiedFile, tempFolderPath);

            // This expects the preview to be named after the old Name. The move throws if no such
            // file is in the archive.
            string tempImagePath = Path.Combine(tempFolderPath, envPlantingGeometry.Name + "_preview.jpg");
            //  Thay đổi tên tệp tin hình
            modifiedImage = Path.Combine(tempFolderPath, newName + "_preview.jpg");
            //  Kiểm tra nếu như file này đã tồn tại thì xóa nó
            if (!string.Equals(tempImagePath, modifiedImage, StringComparison.OrdinalIgnoreCase))
            {
                bool fileExists3 = File.Exists(modifiedImage);
                if (fileExists3)
                {
                    File.Delete(modifiedImage);
                }
                //  Lưu trữ lại file
                File.Move(tempImagePath, modifiedImage);
            }

            //  Thay đổi tên tệp tin
            string tempRfaFile = Path.Combine(tempFolderPath, envPlantingGeometry.FullName);

            modifiedFile2 = Path.Combine(tempFolderPath, newName + ".rfa");
            //  Kiểm tra nếu như file này đã tồn tại thì xóa nó
            if (!string.Equals(tempRfaFile, modifiedFile2, StringComparison.OrdinalIgnoreCase))
            {
                bool fileExists4 = File.Exists(modifiedFile2);
                if (fileExists4)
                {
                    File.Delete(modifiedFile2);
                }
                //  Lưu trữ tệp tin tạm
                File.Move(tempRfaFile, modifiedFile2);
            }
            //  Lấy đường dẫn của tệp tin đã nén
            zipFile = tempFolderPath + ".zip";
            //  Kiểm tra nếu tệp tin này đã tồn tại trước đó
            bool fileExist5 = File.Exists(zipFile);
            if (fileExist5)
            {
                File.Delete(zipFile);
            }
            // Rebuilt from the renamed folder, so the new archive holds newName.rfa and
            // newName_preview.jpg at its root.
            ZipFile.CreateFromDirectory(tempFolderPath, zipFile, CompressionLevel.Optimal, false);
            //  Kiểm tra xem tệp tin đích đã tồn tại chưa
            bool fileExists5 = File.Exists(newFilePath);
            if (fileExists5)
            {
                File.Delete(newFilePath);
            }
            //  Chuyển tệp tin nén từ thư mục tạm sang đường dẫn mới
            File.Move(zipFile, newFilePath);
            // Path points into the temp folder, while EnvironmentGeometryPath points to the
            // library archive. Name and FullName are read back from the renamed .rfa so they match
            // what is inside the archive.
            envPlantingGeometry.Path = modifiedFile2;
            //  Update the file path
            envPlantingGeometry.EnvironmentGeometryPath = newFilePath;
            // NewExtensionFullName takes the library file name, including its extension, from
            // newFilePath.
            envPlantingGeometry.NewExtensionFullName = Path.GetFileName(newFilePath);
            envPlantingGeometry.Name = Path.GetFileNameWithoutExtension(modifiedFile2);
            envPlantingGeometry.FullName = Path.GetFileName(modifiedFile2);
        }
        /// <summary>
        /// Lưu giá trị vào trình đăng kí
        /// </summary>
        /// <param name="valueData">Giá trị đường dẫn</param>
        public static void WriteRegistryValue(string valueData)
        {
            //  Tên giá trị khóa
            string valueName = "themeSlideGUID";
            //  Ghi ra giá trị trong lưu trữ trình đăng kí khi tạo mới
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\filledRegion"))
            {
                if (key != null)
                {
                    //  Lưu trữ giá trị
                    key.SetValue(valueName, valueData);
                }
            }
        }

        /// <summary>
        /// Đọc giá trị đã lưu trong trình đăng kí
        /// </summary>
        /// <returns></returns>
        public static string ReadRegistryValue()
        {
            //  Tên giá trị khóa
            string valueName = "themeSlideGUID";
            //  Lấy ra giá trị từ lưu trữ trình đăng kí máy tính
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\filledRegion"))
            {
                if (key != null)
                {
                    object value = key.GetValue(valueName);
                    if (value != null)
                    {
                        return value.ToString();
                    }
                }
            }
            // Null means that either the key or the value is absent, so callers cannot tell which.
            return null; //The desired registry entry was not found
        }

        /// <summary>
        /// Tạo ra tệp như trong trường hợp nhấn nút OK
        /// </summary>
        /// <param name="newFamilyDocument"></param>
        /// <param name="fileName"></param>
        public static string CreateTempFamilyForPreview(Document newFamilyDocument, string fileName)
        {
            //  Lấy ra đường dẫn đến đường dẫn tạm thời
            string tempPath = Path.GetTempPath();

            DocumentPreviewSettings settings = newFamilyDocument.GetDocumentPreviewSettings();

            // Configure preview settings:
            settings.ForceViewUpdate(true); // Would mimic pressing Update button

            // Create SaveAs options
            SaveAsOptions options = new SaveAsOptions();
            // Overwrite lets repeated previews with the same name reuse one temp file.
            options.OverwriteExistingFile = true; // Optional, allows overwriting existing files
            options.MaximumBackups = 1; // Save a limited number of backups.

            string tempFullName = tempPath + fileName + ".rfa";
            // Save the document
            newFamilyDocument.SaveAs(tempFullName, options);
            // The document is closed after saving. The caller must not use it again and works with
            // the returned path only.
            newFamilyDocument.Close();
            return tempFullName;
        }

        /// <summary>
        /// Xóa toàn bộ ảnh trong thư mục của new definition
        /// </summary>
        public static void DeleteAllImagesFromDirectory()
        {
            string definitionImagesDirPath = ApplicationSettings.RPCLibrary;
            string searchPattern = "*.jpg";
            //  Check if the directory exists
            bool directoryExist = Directory.Exists(definitionImagesDirPath);
            if (directoryExist)
            {
                //  Lấy ra toàn bộ tệp tin của các ảnh thuộc directory
                string[] files = Directory.GetFiles(definitionImagesDirPath, searchPattern);

                foreach (var file in files)
                {
                    //  Xóa toàn bộ ảnh thuộc directory
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Lưu ảnh vào thư mục của new definition bản trường hợp nhấn nút OK
        /// </summary>
        /// <param name="rpcItem">Rpc item Object</param>
        public static void SaveImageToRPCFolder(EnvRPCGeometry rpcItem)
        {
            string definitionImagesDirPath = ApplicationSettings.RPCLibrary;
            //  Kiểm tra nếu thư mục chưa tồn tại thì tạo mới nó
            if (!Directory.Exists(definitionImagesDirPath))
            {
                Directory.CreateDirectory(definitionImagesDirPath);
            }

            //  Check if the directory exists
            bool directoryExist = Directory.Exists(definitionImagesDirPath);
            if (directoryExist)
            {
                //  Lấy ra đường dẫn ảnh mới
                string iconPath = Path.Combine(definitionImagesDirPath, rpcItem.NewExtensionFullName + "_preview.jpg");
                //  Kiểm tra nếu tệp tin bị trùng đường dẫn
                bool doesFileExist = File.Exists(iconPath);
                if (doesFileExist)
                {
                    File.Delete(iconPath);
                }

                // Lấy ảnh của đối tượng dưới dạng BitmapSource
                var imageSource = rpcItem.GeometryImage as BitmapSource;
                // Chỉ lưu khi có ảnh
                if (imageSource != null)
                {
                    // Tạo một bộ mã hóa ảnh (ví dụ: JPEG)
                    BitmapEncoder encoder = new JpegBitmapEncoder();
                    // Chèn ảnh nguồn vào bộ mã hóa
                    BitmapFrame bitmapFrame = BitmapFrame.Create(imageSource);
                    // Lưu trữ tệp tin ảnh vào bộ mã hóa
                    encoder.Frames.Add(bitmapFrame);
                    // Tạo một luồng sản xuất tệp tin
                    using (FileStream fileStream = new FileStream(iconPath, FileMode.Create))
                    {
                        // Lưu trữ ảnh vào sản xuất tệp tin
                        encoder.Save(fileStream);
                    }
                }
            }
        }
        /// <summary>
        /// Xóa toàn bộ ảnh trong thư mục và các thư mục con
        /// </summary>
        internal static void DeleteAllRevitImagesFromTempDirAndSubDirs(string filesOutDir)
        {
            //  Check if the directory exists
            if (Directory.Exists(filesOutDir))
            {
                //  Lấy ra toàn bộ tệp tin của các ảnh thuộc directory
                string[] files = Directory.GetFiles(filesOutDir, "*.jpg", SearchOption.AllDirectories);

                foreach (var file in files)
                {
                    //  Xóa toàn bộ ảnh thuộc directory
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Đếm số ảnh trong thư viện RPC
        /// </summary>
        /// <returns></returns>
        public static int GetCountOfImagesFromRPCImagesFolder()
        {
            string definitionImagesDirPath = ApplicationSettings.RPCLibrary;
            int countFile;
            string searchPattern = "*.jpg";
            //  Check if the directory exists
            bool directoryExist = Directory.Exists(definitionImagesDirPath);
            if (directoryExist)
            {
                //  Lấy ra toàn bộ tệp tin của các ảnh thuộc directory
                string[] files = Directory.GetFiles(definitionImagesDirPath, searchPattern);
                countFile = files.Length;
            }
            else
            {
                // A missing folder counts as zero images rather than throwing.
                countFile = 0;
            }

            return countFile;
        }

        /// <summary>
        /// Lấy ra đường dẫn ảnh từ thư viện RPC trùng khớp với item hiện tại
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ImageSource GetImageFromRPCWithCurrentName(string name)
        {
            string rpcCachedPreviewImagePath;
            string tempPath = ApplicationSettings.RPCLibrary;
            // Only the top folder is searched, not subfolders.
            string[] files = Directory.GetFiles(tempPath, "*.jpg");
            rpcCachedPreviewImagePath = string.Empty;
            foreach (string file in files)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                // The comparison is exact and case-sensitive against the file name minus ".jpg".
                // Images written by SaveImageToRPCFolder end in "_preview", so the name passed in
                // must include that suffix to match them.
                bool isNameMatched = string.Equals(name, fileName);
                //  Nếu như tên bị trùng khớp
                if (isNameMatched)
                {
                    //  Hay đường dẫn chính xác
                    rpcCachedPreviewImagePath = file;
                    //  Thoát khỏi vòng lặp
                    break;
                }
            }
            //  Kiểm tra nếu như tồn tại đường dẫn ảnh xem trước
            if (!string.IsNullOrEmpty(rpcCachedPreviewImagePath))
            {
                return GetImageFromFile(rpcCachedPreviewImagePath);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Lưu trữ đường dẫn tệp tin đến thư mục tạm
        /// </summary>
        /// <param name="srcFilePath">Đường dẫn tệp tin</param>
        public static string CopyExcelFileToTemp(string srcFilePath)
        {
            //  Gán ra đường dẫn
            string srcFileParhToTempPath;
            string destFilePath = srcFilePath;
            //  Lấy ra đường dẫn thư mục
            string tempFolderPath = Path.GetTempPath();
            //  Lấy ra tên tệp tin
            string excelFileName = Path.GetFileName(srcFilePath);

            //  Lưu trữ trong thư mục con
            srcFileParhToTempPath = Path.Combine(tempFolderPath, "mySpecies");
            //  Kiểm tra nếu thư mục con chưa tồn tại
            bool isSrcDirectoryFileExist = !Directory.Exists(srcFileParhToTempPath);
            if (isSrcDirectoryFileExist)
            {
                //  Tạo mới thư mục
                Directory.CreateDirectory(srcFileParhToTempPath);
            }

            //  Lấy ra đường dẫn tệp tin
            srcFileParhToTempPath = Path.Combine(srcFileParhToTempPath, excelFileName);
            //  Kiểm tra nếu như tệp tin đã tồn tại trước đó thì xóa nó
            bool isSrcFileExist = File.Exists(srcFileParhToTempPath);
            if (isSrcFileExist)
            {
                //  Xóa tệp tin đễ tiếp tục lưu trữ mới
                File.Delete(srcFileParhToTempPath);
            }
            //  Sao chép tệp tin đến thư mục tạm
            File.Copy(srcFilePath, srcFileParhToTempPath);
            //  Lưu trữ đường dẫn mới là đường dẫn trong thư mục tạm
            destFilePath = srcFileParhToTempPath;

            return destFilePath;
        }

        /// <summary>
        /// Cập nhật đường dẫn mới, trả về true nếu tệp tin tại đường dẫn mới không tồn tại
        /// </summary>
        /// <param name="fileGeometry">Hình dạng gốc</param>
        /// <returns></returns>
        static internal bool UpdateRfaFamily(EnvFamilyGeometriesForCombine fileGeometry)
        {
            // FamilyPath is rewritten even when the result does not exist. The return value
            // reports only whether the rewritten path is missing.
            fileGeometry.FamilyPath = UpdateFilePath(fileGeometry.FamilyPath, ApplicationSettings.LibraryBaseRevitVersion, ApplicationSettings.MajorRevitVersion);
            // if the family path is not exist
            bool doesRfaExist = File.Exists(fileGeometry.FamilyPath);
            if (doesRfaExist)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Cập nhật đường dẫn mới
        /// </summary>
        /// <param name="originalPath">Đường dẫn gốc</param>
        /// <param name="pathToReplace">Đường dẫn cần thay thế</param>
        /// <param name="replacementPath">Đường dẫn mới</param>
        /// <returns></returns>
        private static string UpdateFilePath(string originalPath, string pathToReplace, string replacementPath)
        {
            // Split the original path into directories
            string[] pathDirectories = originalPath.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

            // Replace the target directory
            for (int i = 0; i < pathDirectories.Length; i++)
            {
                if (pathDirectories[i].Equals(pathToReplace, StringComparison.OrdinalIgnoreCase))
                {
                    pathDirectories[i] = replacementPath;
                    break; // No need to check further if the directory is found
                }
            }

            // Reconstruct the updated path
            string updatedPath = string.Join(Path.DirectorySeparatorChar.ToString(), pathDirectories);

            return updatedPath;
        }

        /// <summary>
        /// Kiểm tra thư viện generic
        /// </summary>
        /// <param name="path"> Đường dẫn</param>
        /// <returns></returns>
        private static bool IsGenericModel(string path)
        {
            // Split the original path into directories
            string[] pathDirectories = path.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

            // Look for the Common directory
            for (int i = 0; i < pathDirectories.Length; i++)
            {
                if (pathDirectories[i].Equals(DRAVONIX.Core.Constants.EnvironmentalLibraryName.COMMON, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cập nhật đường dẫn hình dạng từ Planting Geometry/Common -> Generic Geometry/Common và ngược lại
        /// </summary>
        /// <param name="fileGeometry">Hình dạng gốc</param>
        static internal void UpdateCombinedGeometryPath(EnvFamilyGeometriesForCombine fileGeometry)
        {
            // Xây dựng đường dẫn đến thư mục đã giải nén
            string tempFolderPath = Path.GetDirectoryName(fileGeometry.RfaPath);
            //  Lấy đường dẫn của tệp tin zip
            string zipFilePath = tempFolderPath + ".zip";
            //  Kiểm tra nếu tệp tin này đã tồn tại trước đó
            bool isZipFileExist = File.Exists(zipFilePath);
            if (isZipFileExist)
            {
                File.Delete(zipFilePath);
            }
            ZipFile.CreateFromDirectory(tempFolderPath, zipFilePath, CompressionLevel.Optimal, false);
            string folderInGenericLocation = Path.Combine(ApplicationSettings.GeometryDefaultLibrary, ApplicationSettings.MajorRevitVersion);
            //  Kiểm tra nếu thư mục chưa tồn tại
            if (!Directory.Exists(folderInGenericLocation))
            {
                //  Tạo thư mục
                Directory.CreateDirectory(folderInGenericLocation);
            }
            //  check everytime if planting family path now in Common folder or Generic family
            bool isGenericModelNow = IsGenericModel(fileGeometry.FamilyPath);
            //  Nếu như ở generic folder
            if (isGenericModelNow)
            {
                //  Lấy ra đường dẫn Common trong thư mục generic
                folderInGenericLocation = Path.Combine(folderInGenericLocation, DRAVONIX.Core.Constants.EnvironmentalLibraryName.COMMON);
                //  Kiểm tra nếu thư mục chưa tồn tại
                if (!Directory.Exists(folderInGenericLocation))
                {
                    //  Tạo thư mục
                    Directory.CreateDirectory(folderInGenericLocation);
                }
            }
            //  Kiểm tra nếu tệp tin này đã tồn tại trước đó
            bool doesRfaExist = File.Exists(fileGeometry.FamilyPath);
            if (doesRfaExist)
            {
                File.Delete(fileGeometry.FamilyPath);
            }
            //  Chuyển đến thư mục mới
            File.Move(zipFilePath, fileGeometry.FamilyPath);
        }

        /// <summary>
        /// Extract a selected File geometry
        /// </summary>
        /// <param name="selectedFileGeometry">The File Geometry</param>
        static internal void ExtractSelectedFileGeometry(EnvPlantingGeometry selectedFileGeometry)
        {
            //  Lấy đường dẫn của folder tạm
            string tempPath = Path.GetTempPath();

            string modifiedFile = tempPath + selectedFileGeometry.NewExtensionFullName;
            //  Kiểm tra nếu như tệp mới đã tồn tại thì xóa nó
            bool fileExists = File.Exists(modifiedFile);
            if (fileExists)
            {
                File.Delete(modifiedFile);
            }
            //  Sao chép tệp tin hình
            File.Copy(selectedFileGeometry.EnvironmentGeometryPath, modifiedFile);
            //  Thay đổi đuôi tệp tin
            string modifiedZipFilePath = Path.ChangeExtension(modifiedFile, DRAVONIX.Core.Constants.RevitFileExtensions.RFA);
            //  Kiểm tra nếu như tệp file này đã tồn tại trước đó thì xóa nó
            bool fileZipExists = File.Exists(modifiedZipFilePath);
            if (fileZipExists)
            {
                File.Delete(modifiedZipFilePath);
            }
            //  Di chuyển tệp tin này đến đường dẫn tạm thời mới
            File.Move(modifiedFile, modifiedZipFilePath);

            // Xây dựng đường dẫn đến thư mục đã giải nén
            string modifiedFolder = tempPath + selectedFileGeometry.Name;
            //  Kiểm tra nếu thư mục đã tồn tại
            bool folderExists = Directory.Exists(modifiedFolder);
            //  Xóa thư mục tạm nếu nó tồn tại
            if (folderExists)
            {
                Directory.Delete(modifiedFolder, true); // Xóa cả các tệp con
            }
            // Giải nén tệp .zip vào thư mục
            ZipFile.ExtractToDirectory(modifiedZipFilePath, modifiedFolder);
            //  Lấy ra đường dẫn có trong thư mục tạm
            selectedFileGeometry.Path = Path.Combine(modifiedFolder, selectedFileGeometry.FullName);
            //  Update the cached image path
            selectedFileGeometry.GeometryImagePath = Path.Combine(modifiedFolder, selectedFileGeometry.GeometryImageName);
        }

        /// <summary>
        /// Lấy ra hình ảnh preview được decompressed trong trường hợp nó thay đổi
        /// </summary>
        /// <param name="item">Đối tượng trừu tượng cho thư viện Family</param>
        internal static void GetFamilyPreviewImageFromDecompressedFiles(EnvPlantingGeometry item)
        {
            bool flag = false;
            //  Kiểm tra nếu rfa bị thay đổi đường dẫn
            bool doesRfaExist = !File.Exists(item.Path);
            //  Thay đổi đường dẫn rfa
            if (doesRfaExist)
            {
                //  Kiểm tra toàn bộ directory cần thay đổi
                string redirectedPath = GetFilePath(Path.GetDirectoryName(item.Path), DRAVONIX.Core.Constants.RevitFileExtensions.RFA_SEARCH_PATTERN);
                //  Chuyển rfa đến đường dẫn mới
                File.Move(redirectedPath, item.Path);
                //  Lưu trá giá trị thay đổi
                flag = true;
            }
            //  Nếu như jpg bị thay đổi đường dẫn
            bool doesJpgExist = !File.Exists(item.GeometryImagePath);
            //  Thay đổi đường dẫn jpg
            if (doesJpgExist)
            {
                //  Kiểm tra toàn bộ directory cần thay đổi
                string redirectedPath = GetFilePath(Path.GetDirectoryName(item.GeometryImagePath), DRAVONIX.Core.Constants.RevitFileExtensions.JPG_SEARCH_PATTERN);
                if (redirectedPath != null)
                {
                    //  Chuyển jpg đến đường dẫn mới
                    File.Move(redirectedPath, item.GeometryImagePath);
                    //  Lấy ra hình ảnh mới sau khi chuyển đổi đường dẫn
                    item.GeometryImage = GetImageFromFile(item.GeometryImagePath);
                    //  Lưu trữ giá trị thay đổi
                    flag = true;
                }
            }
            //  Kiểm tra nếu như tồn tại giá trị lưu thay đổi
            if (flag)
            {
                //  Nén tệp tin 
                //  Chuyển tệp tin đến thư mục tạm
                string srcFilePath = Path.GetDirectoryName(item.Path) + ".zip";
                //  Kiểm tra nếu như data bundle path đã tồn tại thì xóa nó
                bool doesSourcePathExist = File.Exists(srcFilePath);
                if (doesSourcePathExist)
                {
                    File.Delete(srcFilePath);
                }
                ZipFile.CreateFromDirectory(Path.GetDirectoryName(item.Path), srcFilePath, CompressionLevel.Optimal, false);
                //  Xóa tệp tin khỏi đường dẫn cũ
                bool doesDestPathExist = File.Exists(item.EnvironmentGeometryPath);
                if (doesDestPathExist)
                {
                    File.Delete(item.EnvironmentGeometryPath);
                }
                //  Chuyển đến new bundle env path
                File.Move(srcFilePath, item.EnvironmentGeometryPath);
            }
        }

        /// <summary>
        /// Xây dựng đường dẫn cụ thể cho hình ảnh preview và file family
        /// </summary>
        /// <param name="directory">Đường dẫn thư mục chứa tệp tin xem trước và .rfa</param>
        /// <param name="pattern">Mẫu tìm kiếm</param>
        /// <returns></returns>
        internal static string GetFilePath(string directory, string pattern)
        {
            //  Lấy ra tệp tin được lưu trữ hiện tại
            string[] filesInfo = Directory.GetFiles(directory, pattern);
            string redirectedPath;
            // Only the first match is used, in the order Directory.GetFiles returns. Null means
            // the folder holds no match.
            if (filesInfo.Length > 0)
            {
                redirectedPath = filesInfo[0];
            }
            else
            {
                redirectedPath = null;
            }
            return redirectedPath;
        }

        /// <summary>
        /// Xóa toàn bộ ánh xem trước
        /// </summary>
        /// <param name="directory"></param>
        static internal void CleanRvtPreviewImages(string directory)
        {
            // Biểu thức chính quy để kiểm tra tên tệp tin kết thúc bằng "_model_Image file X.png" với X là các chữ số bất kì
            var regex = new Regex(@"_model_image file \d+\.png$", RegexOptions.IgnoreCase);

            if (!Directory.Exists(directory))
            {
                return;
            }

            // Duyệt qua tất cả các tệp tin trong thư mục
            foreach (var file in Directory.GetFiles(directory))
            {
                // Kiểm tra nếu tên tệp tin khớp với biểu thức chính quy
                if (regex.IsMatch(file))
                {
                    try
                    {
                        // Xóa tệp tin
                        File.Delete(file);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Xóa ký tự đặc biệt khỏi tệp tin
        /// </summary>
        /// <param name="fileName">Tên tệp và đuôi tệp</param>
        /// <returns></returns>
        static internal string RemoveSpecialCharacters(string fileName)
        {
            // Every character invalid in a file name is removed. Example: "Oak:2?.rfa" gives
            // "Oak2.rfa". A name made only of invalid characters becomes empty.
            string str = Path.GetInvalidFileNameChars()
                .Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));

            return str;
        }
    }
}

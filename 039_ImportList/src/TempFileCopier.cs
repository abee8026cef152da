using System.IO;

/// <summary>
/// Class for copying files to a temporary folder.
/// </summary>
internal sealed class TempFileCopier
{
    #region METHODS
    /// <summary>
    /// Copy file to a temporary folder.
    /// </summary>
    /// <param name="sourcePath">Path of the source file.</param>
    /// <returns>Path of the copied file.</returns>
    public static string CopyToTempFolder(string sourcePath)
    {
        string resultPath = sourcePath;
        string tempPath = Path.GetTempPath();
        string fileName = Path.GetFileName(sourcePath);
        // All copies share one fixed subfolder under the user temp path.
        string folderPath = Path.Combine(tempPath, "ImportListTemp");
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        string targetPath = Path.Combine(folderPath, fileName);
        if (File.Exists(targetPath))
        {
            // An earlier copy with the same file name is replaced, even one copied from a
            // different source folder.
            File.Delete(targetPath);
        }

        // The returned path points at the copy, so the source file is not kept open.
        File.Copy(sourcePath, targetPath);
        resultPath = targetPath;
        return resultPath;
    }
    #endregion
}

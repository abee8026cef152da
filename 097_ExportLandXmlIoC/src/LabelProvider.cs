namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System;
using System.IO;

/// <summary>
/// The folder of the last export, in a text file of the user's application data that every run shares.
/// </summary>
internal sealed class LabelProvider : ExportPathStore
{
    private static string SharedFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ExportLandXmlIoC", "LastExportFolder.txt");

    public string ReadDirectoryFromSharedFile() => File.Exists(SharedFile) ? File.ReadAllText(SharedFile) : string.Empty;

    public void SavePathInSharedFile(string directory)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(SharedFile));
        File.WriteAllText(SharedFile, directory);
    }
}

namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The folder of the last export, kept between runs.
/// </summary>
internal interface ExportPathStore
{
    string ReadDirectoryFromSharedFile();

    void SavePathInSharedFile(string directory);
}

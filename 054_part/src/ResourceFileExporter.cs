/*
 * Copies an embedded resource of the executing assembly into a fixed folder under the user's temp
 * path and returns the written file's path. Export turns its argument into a folder suffix and
 * stores the resulting resource name as the token that Token() later returns.
 * WriteFileInLocalDrive then reads the whole resource stream into memory and writes it out as one
 * file.
 */
using System.IO;
using System.Reflection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ResourceFileExporter : IAssemblyRessourceUtils
{
    private string _iconFullPathName;

    public string Token()
    {
        return _iconFullPathName;
    }

    private void SetToken(string token)
    {
        _iconFullPathName = token;
    }

    public string Export(string iconFullPathName)
    {
        var versionFolder = GetVersionFolder(iconFullPathName);
        // The token is stored before the write so that Token() returns this name to later callers.
        // Each Export call replaces the stored value.
        SetToken(@"UltimateTopographyEditTool.Resources._" + versionFolder);

        return WriteFileInLocalDrive(Token() + ".", Token() + ".");
    }

    private string GetVersionFolder(string iconFullPathName)
    {
        // Example: "2021" parses to 2021 and is returned unchanged, "2025" parses above 2023 and
        // maps to "2023", and a non-numeric argument such as "abc" is returned as given.
        var isNumber  = int.TryParse(iconFullPathName, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var vers);

        if (!isNumber)
            return iconFullPathName;

        if (vers <= 2023)
            return iconFullPathName;

        return "2023";
    }

    private static string WriteFileInLocalDrive(string fileName, string outputFileName)
    {
        var dirToWrite = GetDirToWriteFile();

        if (!Directory.Exists(dirToWrite))
            Directory.CreateDirectory(dirToWrite);

        var pathToWrite = Path.Combine(dirToWrite, outputFileName);


        // The token already carries the resource prefix, so GetStream requests the name as
        // given.
        using (var resourceStream = GetStream(fileName))
        {
            var b = new byte[resourceStream.Length];
            resourceStream.Read(b, 0, b.Length);

            // File.Create overwrites any file already at that path, so repeated exports of the
            // same name replace the earlier copy.
            using (var file = File.Create(pathToWrite)) file.Write(b, 0, b.Length);
        }

        return pathToWrite;
    }

    private static Stream GetStream(string fileName)
    {
        return Assembly.GetExecutingAssembly().GetManifestResourceStream(fileName);
    }

    private static string GetDirToWriteFile()
    {
        return Path.Combine(Path.GetTempPath(), "UltimateTopographyEditTool_R2021");
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Reflection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Dynamically handles the retrieval of correct Revit version in dxf import due to conflict of Autodesk.
/// </summary>
internal sealed class VersionInfoProvider : ILocalizer
{
    private string _version;

    public string Localize()
    {
        return _version;
    }
    
    public string Localize(string revitVersion)
    {
        var shownRevitVersion = ConvertNumberOfVersionToLabel(revitVersion);
        // The stored prefix is also returned later by the parameterless Localize, so that overload
        // is null until this one has run.
        _version = $"<Application><Version>{shownRevitVersion}";
        // Name and file name are the same string, so the resource name and the unpacked temp file
        // share one name.
        return LoadResource($"{revitVersion}{DxfFileNames.DxfOnlyVersion}.dxf", 
            $"{revitVersion}{DxfFileNames.DxfOnlyVersion}.dxf");
    }

    /// <summary>
    /// It used to be true, but since 2024 there was an introduction of two components, where the label is a year.
    /// </summary>
    private string ConvertNumberOfVersionToLabel(string version)
    {
        // Non-numeric inputs pass through unchanged, as do numeric ones up to 2023.
        if (!int.TryParse(version, NumberStyles.Any, CultureInfo.InvariantCulture, out var intVersion))
        {
            return version;
        }
        
        if (intVersion <= 2023)
        {
            return version;
        }

        // From 2024 on every version maps to this one fixed multi-line label, whatever the number.
        return "2024\r\nVersion\r\n24.0.0.8";
    }

    /// <summary>
    /// Overwrites any existing file at the target path on each call and returns its full path.
    /// </summary>
    private static string LoadResource(string name, string pathSimple)
    {
        var folder = GetFolder();
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        var fullPath = Path.Combine(folder, pathSimple);

        using (var stream = GetStreamFromValidAssembly(name))
        {
            // A single Read call is assumed to fill the whole buffer sized from the stream length.
            var data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);
            using (var fs = File.Create(fullPath))
            {
                fs.Write(data, 0, data.Length);
            }
        }

        return fullPath;
    }

    private static Stream GetStreamFromValidAssembly(string name)
    {
        // Manifest resource names are the default namespace plus folder path, so the resource must
        // sit under Creator/Resources.
        var resourceName = $"UltimateTopographyEditTool.Creator.Resources.{name}";
        return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
    }

    private static string GetFolder()
    {
        return Path.Combine(Path.GetTempPath(),"UltimateTopographyEditTool");
    }
}

/*
 * Copies a template file embedded in the assembly out to disk and returns its path. A version
 * string picks the resource name. The resource's bytes are read from the manifest stream and
 * written into the directory supplied by the injected IVersionLabel.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using ResultingSurfaceIoC.Entities.ResourceFactoryNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ResourcePathFactory : IResourceFactory
{
    private readonly IVersionLabel _getDirectory;

    public ResourcePathFactory(IVersionLabel getDirectory)
    {
        _getDirectory = getDirectory;
    }

    public string GetPathForResultingStartProject(string version)
    {
        // For example "2024" gives RESURF_SHABLON_2024.ior, while "2026" is mapped to "2022Second"
        // and gives RESURF_SHABLON_2022Second.ior.
        var smallVersion = GetSmallVersion(version);
        var assFileName = "RESURF_SHABLON_" + smallVersion;

        return GetSmallVersion(assFileName + ".ior", assFileName + ".ior");
    }

    private string GetSmallVersion(string version)
    {
        // NumberStyles.Any with the invariant culture also accepts padding, signs and group
        // separators, so "2,026" parses as 2026; text that does not parse is used unchanged.
        var isParse = int.TryParse(version, NumberStyles.Any, CultureInfo.InvariantCulture, out var versionAsInt);

        if (!isParse)
        {
            return version;
        }

        if (versionAsInt > 2025)
        {
            return "2022Second";
        }

        return version;
    }

    private string GetSmallVersion(string assFileName, string name)
    {
        var bytes = GetBytes(assFileName);
        var fileName = SaveAssFile(bytes, name);

        return fileName;
    }

    private string SaveAssFile(byte[] bytes, string name)
    {
        var dir = GetDirectory();

        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        var fileName = Path.Combine(dir, name);

        // File.Create overwrites any file already at this path, so each call refreshes the copy.
        using (var file = File.Create(fileName))
        {
            file.Write(bytes, 0, bytes.Length);
        }

        return fileName;
    }

    private byte[] GetBytes(string assFileName)
    {
        using var stream = GetResourceStream(assFileName);

        byte[] bytes = new byte[stream.Length];
        stream.Read(bytes, 0, bytes.Length);
        return bytes;
    }

    private Stream GetResourceStream(string assFileName)
    {
        return Assembly.GetExecutingAssembly().GetManifestResourceStream("ResultingSurfaceIoC.Resources." + assFileName);
    }

    private string GetDirectory()
    {
        return _getDirectory.GetLabel();
    }
}

/*
 * Returns the path of a settings file named try.ini inside the given folder, creating the folder
 * when needed. When the file is not there yet, it is written from the assembly's embedded resource
 * whose name ends with that file name. An existing file is returned untouched, so edits made to it
 * survive later calls.
 */
using System;
using System.IO;
using System.Linq;

// ReSharper disable once InconsistentNaming
internal sealed class EmbeddedResourceExtractor : IStringTransformer
{
    public EmbeddedResourceExtractor()
    {
    }

    public string Transform(string folder)
    {
        var name = "try.ini";
        return SaveSettingsFileAnfGetItsLocation(name, folder);
    }

    static string SaveSettingsFileAnfGetItsLocation(string name, string folder)
    {
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        var location = Path.Combine(folder, name);
        if (File.Exists(location))
        {
            return location;
        }

        using (var ortografixStream = GetEmbeddedFile(name))
        {
            var buffer = new byte[ortografixStream.Length];
            ortografixStream.Read(buffer, 0, buffer.Length);
            using (var outFile = File.Create(location))
            {
                outFile.Write(buffer, 0, buffer.Length);
            }
        }

        return location;
    }

    private static Stream GetEmbeddedFile(string name)
    {
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        // Takes the first manifest resource whose name ends with the file name, so any namespace
        // prefix on the resource name does not matter.
        var resourceName = assembly.GetManifestResourceNames()
            .FirstOrDefault(str => str.EndsWith(name));
        return assembly.GetManifestResourceStream(resourceName);
    }
}

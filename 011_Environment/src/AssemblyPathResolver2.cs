/*
 * Finds the path of the assembly a ribbon button loads by searching a package folder beside the
 * executing assembly, built from the button's FolderName. The version string is checked against a
 * threshold first, and the result names the subfolder to search. Inside the chosen folder, the
 * first file matching the button's base assembly name is returned. If the package folder does not
 * exist, the button's AssemblyName is returned as it stands.
 */
using System.IO;
using System.Linq;
using System.Reflection;

internal sealed class AssemblyPathResolver2 : PathResolverBase
{
    public AssemblyPathResolver2()
    {
    }

    public string ResolvePath(RibbonButtonBase button, string version = "", string appFileName = "Environment.dll")
    {
        // The comparison is ordinal, character by character, not numeric. Any version that sorts
        // below the first decoded constant is replaced by the second one.
        if (string.CompareOrdinal(version, StringDecoder.Decode(1483168855)) < 0)
        {
            version = StringDecoder.Decode(1483168860);
        }
        DirectoryInfo packageFolder;
        string assemblyPath;
        DirectoryInfo versionFolder = null;
        // A decoded fragment is removed from the assembly name, and the remainder is used in the
        // file search pattern.
        string assemblyBaseName = button.AssemblyName.Replace(StringDecoder.Decode(1483198093), string.Empty);
        // Removing appFileName from the executing assembly's location leaves its directory.
        // Replace removes every occurrence of appFileName, not only the trailing one.
        string packagePath = string.Concat(Assembly.GetExecutingAssembly().Location.Replace(appFileName, string.Empty), button.FolderName, StringDecoder.Decode(1483168893));
        packageFolder = new DirectoryInfo(packagePath);
        if (packageFolder.Exists)
        {
            string versionPattern = string.Concat(StringDecoder.Decode(1483168885), version, StringDecoder.Decode(1483168885));
            string filePattern = string.Concat(StringDecoder.Decode(1483168885), assemblyBaseName, StringDecoder.Decode(1483168877));
            if (packageFolder.GetDirectories(versionPattern).Count() > 0)
            {
                versionFolder = packageFolder.GetDirectories(versionPattern).First();
                // First() throws InvalidOperationException when no file matches the pattern, here
                // and in the fallback branch.
                assemblyPath = versionFolder.GetFiles(filePattern).First().FullName;
            }
            else
            {
                // With no matching folder, the last subfolder in enumeration order is used; if
                // there are no subfolders, the package folder itself is searched.
                versionFolder = packageFolder;
                if (packageFolder.GetDirectories().Count() > 0)
                {
                    versionFolder = packageFolder.GetDirectories().Last();
                }
                assemblyPath = versionFolder.GetFiles(filePattern).First().FullName;
            }
        }
        else
        {
            assemblyPath = button.AssemblyName;
        }
        return assemblyPath;
    }
}

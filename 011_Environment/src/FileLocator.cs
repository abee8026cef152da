using System.IO;
using System.Linq;
using System.Reflection;

/// <summary>
/// Finds the command assembly inside a per-version subfolder of the button's folder next to this
/// assembly.
/// </summary>
internal sealed class FileLocator : PathResolverBase
{
    public FileLocator()
    {
    }

    public string ResolvePath(RibbonButtonBase button, string version = "", string assemblyName = "Environment.dll")
    {
        // Two version values are mapped onto a third, so they share one folder.
        if (version == StringDecoder.Decode(1483168955) || version == StringDecoder.Decode(1483168950))
        {
            version = StringDecoder.Decode(1483168929);
        }

        string path;
        DirectoryInfo versionDirectory = null;
        string fileName = button.AssemblyName.Replace(StringDecoder.Decode(1483198093), string.Empty);
        string folderPath = string.Concat(Assembly.GetExecutingAssembly().Location.Replace(assemblyName, string.Empty), button.FolderName, StringDecoder.Decode(1483168893));
        DirectoryInfo folder = new DirectoryInfo(folderPath);

        if (folder.Exists)
        {
            string wildcard = StringDecoder.Decode(1483168885);
            // Wildcards on both sides match any folder whose name contains the version text.
            DirectoryInfo[] versionDirectories = folder.GetDirectories(string.Concat(wildcard, version, wildcard));
            if (versionDirectories.Length > 0)
            {
                versionDirectory = versionDirectories.First();
            }
            else
            {
                DirectoryInfo[] allDirectories = folder.GetDirectories();
                versionDirectory = folder;
                if (allDirectories.Length > 0)
                {
                    // Without a matching folder the last folder listed is taken as a fallback.
                    versionDirectory = allDirectories.Last();
                }
            }
            // With no subfolders the folder itself is searched; throws if no file matches.
            path = versionDirectory.GetFiles(string.Concat(wildcard, fileName, StringDecoder.Decode(1483168877))).First().FullName;
        }
        else
        {
            // Without the folder the bare title is returned as the path.
            path = button.AssemblyName;
        }
        return path;
    }
}

/*
 * Turns a button into the full path of the file it should load. It searches a folder built from
 * the running assembly's directory and the button's FolderName. A subfolder that matches the
 * requested version is preferred. When the button folder itself is missing, the button's
 * AssemblyName is returned unchanged.
 */
using System;
using System.IO;
using System.Linq;

internal sealed class ResourcePathFinder : PathResolverBase
{
    public ResourcePathFinder()
    {
    }

    public string ResolvePath(RibbonButtonBase button, string version = "", string assemblyFileName = "Environment.dll")
    {
        string result;
        DirectoryInfo versionDirectory = null;
        // The search pattern uses AssemblyName with one fixed substring removed.
        var resourceName = button.AssemblyName.Replace(StringDecoder.jb(1483198093), string.Empty);
        var folderPath = string.Concat(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(assemblyFileName, string.Empty),
            button.FolderName, StringDecoder.jb(1483168893));
        var folder = new DirectoryInfo(folderPath);
        if (folder.Exists)
        {
            // The directory pattern puts the version between the same fixed string on each side.
            if (folder.GetDirectories(string.Concat(StringDecoder.jb(1483168885), version, StringDecoder.jb(1483168885))).Count() > 0)
            {
                versionDirectory = folder.GetDirectories(string.Concat(StringDecoder.jb(1483168885), version, StringDecoder.jb(1483168885))).First();
                // First throws InvalidOperationException when no file matches. A version folder
                // that lacks the resource makes the whole call fail rather than fall back.
                result = versionDirectory.GetFiles(string.Concat(StringDecoder.jb(1483168885), resourceName, StringDecoder.jb(1483168877))).First().FullName;
            }
            else
            {
                // Fallback takes the last subfolder as listed. If there are none, the button folder
                // itself is searched.
                if (folder.GetDirectories().Count() > 0)
                    versionDirectory = folder.GetDirectories().Last();
                else
                    versionDirectory = folder;

                // This also throws if the chosen folder holds no matching file.
                result = versionDirectory.GetFiles(string.Concat(StringDecoder.jb(1483168885), resourceName, StringDecoder.jb(1483168877))).First().FullName;
            }
        }
        else
        {
            // The name is returned as the path without checking that such a file exists.
            result = button.AssemblyName;
        }

        return result;
    }
}

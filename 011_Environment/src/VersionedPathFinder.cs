/*
 * Finds a button's file the same way ResourcePathFinder does, but first rewrites the requested
 * version. Two specific values map to one replacement. Then any value at or above a threshold,
 * compared as a string, maps to another. Several Revit versions can therefore share one subfolder.
 * If no subfolder matches, the last listed one is searched, and a missing button folder yields
 * AssemblyName.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic.CompilerServices;

internal sealed class VersionedPathFinder : PathResolverBase
{
    public VersionedPathFinder()
    {
    }

    public string ResolvePath(RibbonButtonBase button, string version = "", string assemblyFileName = "Environment.dll")
    {
        // The | operator makes both comparisons always run. Neither has side effects, so the
        // result is the same as with ||.
        if (Operators.CompareString(version, StringDecoder.jb(1483168955), false) == 0 |
            Operators.CompareString(version, StringDecoder.jb(1483168950), false) == 0) version = StringDecoder.jb(1483168929);

        // This check runs on the possibly rewritten value, so the two rules apply in sequence.
        if (Operators.CompareString(version, StringDecoder.jb(1483168855), false) >= 0) version = StringDecoder.jb(1483168834);

        string result;
        DirectoryInfo versionDirectory = null;
        // The search pattern uses AssemblyName with one fixed substring removed.
        var resourceName = button.AssemblyName.Replace(StringDecoder.jb(1483198093), string.Empty);
        var folderPath = string.Concat(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(assemblyFileName, string.Empty),
            button.FolderName, StringDecoder.jb(1483168893));
        var folder = new DirectoryInfo(folderPath);
        if (folder.Exists)
        {
            if (folder.GetDirectories(string.Concat(StringDecoder.jb(1483168885), version, StringDecoder.jb(1483168885))).Count() > 0)
            {
                versionDirectory = folder.GetDirectories(string.Concat(StringDecoder.jb(1483168885), version, StringDecoder.jb(1483168885))).First();
                // First throws InvalidOperationException if the version folder holds no matching
                // file, and there is no fallback in that case.
                result = versionDirectory.GetFiles(string.Concat(StringDecoder.jb(1483168885), resourceName, StringDecoder.jb(1483168877))).First().FullName;
            }
            else
            {
                // With no subfolders at all, the button folder itself is searched.
                if (folder.GetDirectories().Count() > 0)
                    versionDirectory = folder.GetDirectories().Last();
                else
                    versionDirectory = folder;

                // This also throws when the chosen folder has no matching file.
                result = versionDirectory.GetFiles(string.Concat(StringDecoder.jb(1483168885), resourceName, StringDecoder.jb(1483168877))).First().FullName;
            }
        }
        else
        {
            // A missing button folder returns the name itself, unchecked, as the path.
            result = button.AssemblyName;
        }

        return result;
    }
}

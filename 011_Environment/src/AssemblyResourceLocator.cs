/*
 * Finds the file that backs a ribbon button, using the same folder search as the versioned path
 * resolver. The tool folder is the running assembly's directory plus the button's FolderName. The
 * searched name is the button's AssemblyName with a fixed fragment removed. Only two version
 * values are rewritten here, and there is no threshold step. When the folder is missing, the
 * button's unmodified AssemblyName is returned.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

sealed class AssemblyResourceLocator : PathResolverBase
{
    public AssemblyResourceLocator()
    {
    }

    public string ResolvePath(RibbonButtonBase button, string version = "", string assemblyFileName = "Environment.dll")
    {
        if (Operators.CompareString(version, StringDecoder.Decode(1483168950), false) == 0 | Operators.CompareString(version, StringDecoder.Decode(1483168929), false) == 0)
        {
            version = StringDecoder.Decode(1483168860);
        }

        DirectoryInfo folder;
        string result;
        // Removes every occurrence of the decoded fragment from the assembly name, leaving the
        // stem used in the file pattern.
        var fileName = button.AssemblyName.Replace(StringDecoder.Decode(1483198093), string.Empty);
        // String.Replace removes every occurrence of assemblyFileName from the full path. With the
        // default, a location ending in Environment.dll becomes its directory with the trailing
        // separator kept, and FolderName is appended to that.
        var folderPath = Assembly.GetExecutingAssembly().Location.Replace(assemblyFileName, string.Empty) + button.FolderName + StringDecoder.Decode(1483168893);
        folder = new DirectoryInfo(folderPath);
        DirectoryInfo versionFolder = null;
        if (folder.Exists)
        {
            // A subfolder matches when its name contains the version text. With an empty version,
            // every subfolder matches.
            if (folder.GetDirectories(StringDecoder.Decode(1483168885) + version + StringDecoder.Decode(1483168885)).Count() > 0)
            {
                versionFolder = folder.GetDirectories(StringDecoder.Decode(1483168885) + version + StringDecoder.Decode(1483168885)).First();
                // Throws InvalidOperationException if the chosen folder holds no file matching the
                // pattern.
                result = versionFolder.GetFiles(StringDecoder.Decode(1483168885) + fileName + StringDecoder.Decode(1483168877)).First().FullName;
            }
            else
            {
                // With no subfolders, the tool folder itself is searched.
                versionFolder = folder;
                if (folder.GetDirectories().Count() > 0)
                {
                    versionFolder = folder.GetDirectories().Last();
                }

                result = versionFolder.GetFiles(StringDecoder.Decode(1483168885) + fileName + StringDecoder.Decode(1483168877)).First().FullName;
            }
        }
        else
        {
            // The fallback returns the full AssemblyName, not the stem computed above.
            result = button.AssemblyName;
        }

        return result;
    }
}

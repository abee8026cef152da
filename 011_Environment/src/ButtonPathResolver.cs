/*
 * Works out the file path a ribbon button's command is loaded from. It first normalises the
 * configuration string, then builds a folder path next to the running assembly from the button's
 * FolderName. In that folder it looks for a file named after the button's AssemblyName, searching
 * a configuration-matched subfolder, then the last subfolder, then the folder itself. If the
 * folder does not exist, the button's AssemblyName is returned unchanged.
 */
using System.Reflection;
using System.IO;
using Microsoft.VisualBasic.CompilerServices;
using System.Linq;

internal sealed class ButtonPathResolver : PathResolverBase
{
    public ButtonPathResolver()
    {
    }

    /// <summary>
    /// assemblyName must not be empty, because string.Replace rejects an empty search value; every
    /// place it occurs in the executing assembly's path is removed.
    /// </summary>
    public string ResolvePath(RibbonButtonBase button, string configuration = "", string assemblyName = "Environment.dll")
    {
        // Both comparisons are binary (case-sensitive). If either matches, configuration becomes
        // one fixed value, and the range check below then tests that value.
        if ((Operators.CompareString(configuration, StringDecoder.jb(1483168950), false) == 0) | (Operators.CompareString(configuration, StringDecoder.jb(1483168929), false) == 0))
        {
            configuration = StringDecoder.jb(1483168860);
        }

        // Any configuration that sorts at or after the compared value in binary order is mapped to
        // a single value.
        if (Operators.CompareString(configuration, StringDecoder.jb(1483168855), false) >= 0)
        {
            configuration = StringDecoder.jb(1483168834);
        }

        string text = button.AssemblyName.Replace(StringDecoder.jb(1483198093), string.Empty);
        string path = Assembly.GetExecutingAssembly().Location.Replace(assemblyName, string.Empty) + button.FolderName + StringDecoder.jb(1483168893);
        DirectoryInfo directoryInfo = new DirectoryInfo(path);
        DirectoryInfo directoryInfo2 = directoryInfo;
        string result;
        if (directoryInfo.Exists)
        {
            // Enumerable.First throws if no file in the matched subfolder fits the pattern, so a
            // matching subfolder without the file fails instead of falling back.
            if (Enumerable.Count(directoryInfo.GetDirectories(StringDecoder.jb(1483168885) + configuration + StringDecoder.jb(1483168885))) > 0)
            {
                directoryInfo2 = Enumerable.First(directoryInfo.GetDirectories(StringDecoder.jb(1483168885) + configuration + StringDecoder.jb(1483168885)));
                result = Enumerable.First(directoryInfo2.GetFiles(StringDecoder.jb(1483168885) + text + StringDecoder.jb(1483168877))).FullName;
            }
            else
            {
                // With no matching subfolder, the last subfolder GetDirectories returns is
                // searched. With no subfolders at all, directoryInfo2 still points at the base
                // folder.
                if (Enumerable.Count(directoryInfo.GetDirectories()) > 0)
                {
                    directoryInfo2 = Enumerable.Last(directoryInfo.GetDirectories());
                }

                result = Enumerable.First(directoryInfo2.GetFiles(StringDecoder.jb(1483168885) + text + StringDecoder.jb(1483168877))).FullName;
            }
        }
        else
        {
            result = button.AssemblyName;
        }
        return result;
    }
}

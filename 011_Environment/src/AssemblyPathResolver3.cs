/*
 * Resolves the full path of a named file inside a tool folder under a base directory.
 * ResolveVersionedPath first rewrites the requested version string, then hands off to
 * FindLatestFilePath. FindLatestFilePath prefers a subfolder whose name contains the version.
 * Failing that, it uses the last subfolder, or the tool folder itself when there are none. When
 * the tool folder does not exist, the bare file name is returned instead of a path.
 * GetAssemblyDirectory derives a directory by removing a fixed fragment from the running
 * assembly's location.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.IO;
using System.Linq;
using System.Reflection;

sealed class AssemblyPathResolver3
{
    public AssemblyPathResolver3()
    {
    }

    public static string ResolveVersionedPath(string baseDirectory, string version, string fileName, string folderName)
    {
        // CompareString with textCompare false is a binary string comparison, so these are exact
        // text matches. Three specific values are collapsed into one.
        if (Operators.CompareString(version, StringDecoder.Decode(1483168955), false) == 0 | Operators.CompareString(version, StringDecoder.Decode(1483168950), false) == 0 | Operators.CompareString(version, StringDecoder.Decode(1483168929), false) == 0)
        {
            version = StringDecoder.Decode(1483168860);
        }

        // This check runs after the one above, so a collapsed value is tested again. Ordering here
        // is by characters, not numbers: any version at or above the threshold text is replaced by
        // a single fixed value.
        if (Operators.CompareString(version, StringDecoder.Decode(1483168855), false) >= 0)
        {
            version = StringDecoder.Decode(1483168834);
        }

        return AssemblyPathResolver3.FindLatestFilePath(baseDirectory, version, fileName, folderName);
    }

    public static string FindLatestFilePath(string baseDirectory, string version, string fileName, string folderName)
    {
        string result;
        var folderPath = baseDirectory + folderName + StringDecoder.Decode(1483168893);
        var folder = new DirectoryInfo(folderPath);
        DirectoryInfo versionFolder = null;
        if (folder.Exists)
        {
            // The pattern puts the same decoded fragment on both sides of the version, so a
            // subfolder matches when its name contains the version text.
            if (folder.GetDirectories(StringDecoder.Decode(1483168885) + version + StringDecoder.Decode(1483168885)).Count() > 0)
            {
                versionFolder = folder.GetDirectories(StringDecoder.Decode(1483168885) + version + StringDecoder.Decode(1483168885)).First();
                // First() throws InvalidOperationException when no file matches the pattern. The
                // same holds in the fallback branch below.
                result = versionFolder.GetFiles(StringDecoder.Decode(1483168885) + fileName + StringDecoder.Decode(1483168877)).First().FullName;
            }
            else
            {
                // With no subfolders the tool folder itself is searched.
                versionFolder = folder;
                if (folder.GetDirectories().Count() > 0)
                {
                    // Takes the last entry in the order GetDirectories returns, whatever that
                    // subfolder's version is.
                    versionFolder = folder.GetDirectories().Last();
                }

                result = versionFolder.GetFiles(StringDecoder.Decode(1483168885) + fileName + StringDecoder.Decode(1483168877)).First().FullName;
            }
        }
        else
        {
            // Callers receive a plain name here, not a rooted path.
            result = fileName;
        }

        return result;
    }

    public static string GetAssemblyDirectory(string version)
    {
        string result;
        // The version must convert to an integer; otherwise Conversions.ToInteger throws an
        // InvalidCastException.
        if (Conversions.ToInteger(version) > 2024)
        {
            result = Assembly.GetExecutingAssembly().Location.Replace(StringDecoder.Decode(1483168793), string.Empty);
        }
        else
        {
            result = Assembly.GetExecutingAssembly().Location.Replace(StringDecoder.Decode(1483168793), string.Empty);
        }

        return result;
    }
}

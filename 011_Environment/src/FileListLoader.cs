/*
 * Reads a text file under the common application data folder into a shared static list, trimming
 * each line. The path is fixed once by the static constructor. Load only appends, so calling it
 * twice adds every line twice.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class FileListLoader
{
    private static string _Path;

    public static List<string> Lines;

    static FileListLoader()
    {
        _Path = string.Empty;
        Lines = new List<string>();
        _Path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) +
                StringDecoder.jb(1483201868);
    }

    public static void Load()
    {
        // A missing file is not an error, and Lines keeps whatever it already held.
        if (File.Exists(_Path))
        {
            using var enumerator = File.ReadLines(_Path).GetEnumerator();
            while (enumerator.MoveNext())
            {
                var text = enumerator.Current;
                Lines.Add(text.Trim());
            }
        }
    }
}

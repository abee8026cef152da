/*
 * Copies the manifest resources listed in ResourceNames out of the executing assembly into
 * uniquely named files in the temp folder, and deletes them later. ExtractEmbeddedFiles returns a
 * map from ItemKey to the written path, holding only the entries whose resource existed and was
 * copied without an exception. Passing that same map to DeleteExtractedFiles removes the files.
 * Errors in either method are swallowed per entry, so callers must check for missing keys rather
 * than catch exceptions.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
internal static class EmbeddedResources
{
    private static readonly System.Collections.Generic.Dictionary<ItemKey, string> ResourceNames = new System.Collections.Generic.Dictionary<ItemKey, string>
    {
        [0] = ResourceStrings.ahr(-1037884977),
        [(ItemKey)1] = ResourceStrings.ahr(-1037885040),
        [(ItemKey)2] = ResourceStrings.ahr(-1037885082),
        [(ItemKey)3] = ResourceStrings.ahr(-1037885150)
    };

    internal static System.Collections.Generic.Dictionary<ItemKey, string> ExtractEmbeddedFiles()
    {
        System.Collections.Generic.Dictionary<ItemKey, string> dictionary = new System.Collections.Generic.Dictionary<ItemKey, string>();
        System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
        string tempPath = System.IO.Path.GetTempPath();
        System.Collections.Generic.Dictionary<ItemKey, string> dictionary2 = ResourceNames;
        foreach (System.Collections.Generic.KeyValuePair<ItemKey, string> item in dictionary2)
        {
            try
            {
                string value = item.Value;
                // Each name gets a fresh GUID, so repeated runs write distinct files. The
                // resource's own extension is kept unless the name lacks the substring tested
                // next, in which case a second, GUID-only format replaces it.
                string text = string.Format(ResourceStrings.ahr(-1037884638), System.Guid.NewGuid(), System.IO.Path.GetExtension(value));
                if (!value.Contains(ResourceStrings.ahr(-1037881621)))
                {
                    text = string.Format(ResourceStrings.ahr(-1037881629), System.Guid.NewGuid());
                }
                string text2 = System.IO.Path.Combine(tempPath, text);
                using System.IO.Stream stream = executingAssembly.GetManifestResourceStream(value);
                // A name with no matching manifest resource is skipped and leaves no key in the
                // result.
                if (stream == null)
                {
                    continue;
                }
                using (System.IO.FileStream destination = System.IO.File.Create(text2))
                {
                    stream.CopyTo(destination);
                }
                dictionary.Add(item.Key, text2);
            }
            catch (System.Exception)
            {
            }
        }
        return dictionary;
    }

    internal static void DeleteExtractedFiles(System.Collections.Generic.Dictionary<ItemKey, string> dllPaths)
    {
        if (dllPaths == null)
        {
            return;
        }
        // Only paths that still exist are deleted. If a file cannot be removed, the loop still
        // goes on to the rest.
        foreach (string value in dllPaths.Values)
        {
            try
            {
                if (System.IO.File.Exists(value))
                {
                    System.IO.File.Delete(value);
                }
            }
            catch
            {
            }
        }
    }
}

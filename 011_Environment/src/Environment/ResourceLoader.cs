/*
 * Loads an image embedded in this assembly by its manifest resource name, and throws
 * FileNotFoundException when no resource has that name.
 */
using System.IO;
using System.Reflection;

namespace Environment;

public static class ResourceLoader
{
    public static System.Drawing.Bitmap? LoadBitmap(string resourceName)
    {
        using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
        {
            if (stream == null)
                throw new FileNotFoundException($"Ресурс '{resourceName}' не найден.");
            // Copying the decoded bitmap keeps the returned image usable after the resource stream
            // is disposed.
            using (var source = new System.Drawing.Bitmap(stream))
                return new System.Drawing.Bitmap(source);
        }
    }
}

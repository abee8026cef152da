/*
 * Locates picture files next to the executing assembly and loads them as bitmaps.
 */
using System.Drawing;
using System.Reflection;
using System.IO;

namespace Environment
{
    public class ClPng
    {
        public static string GetPngPath(string pathpng)
        {
            var dir =
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var Iconfile3 = Path.Combine(dir, "pictures", pathpng);
            // Falls back to a "pictures" folder in the parent directory. That path is returned
            // even if the file does not exist there either.
            if (File.Exists(Iconfile3) == false)
                Iconfile3 = Path.Combine(Directory.GetParent(dir).FullName, "pictures", pathpng);

            return Iconfile3;
        }

        public static Bitmap GetBmp(string path)
        {
            Bitmap returnimage;

            // A missing file yields null instead of an exception.
            if (File.Exists(path))
                returnimage = new Bitmap(path);
            else
                returnimage = null;

            return returnimage;
        }
    }
}

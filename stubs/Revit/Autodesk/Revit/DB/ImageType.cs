// Stand-in for the host (Revit API): an image type (a picture file in the model), held as an element.
using System.IO;

namespace Autodesk.Revit.DB
{
    public class ImageType : ElementType
    {
        public static ImageType Create(Document document, ImageTypeOptions options)
        {
            if (!File.Exists(options.Path))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The image file does not exist.");
            return document.AddElement(new ImageType { Path = options.Path, Name = System.IO.Path.GetFileName(options.Path) });
        }

        /// <summary>The image of the file, as the host API before 2021 made it.</summary>
        public static ImageType Create(Document document, string path) => Create(document, new ImageTypeOptions(path, false, ImageTypeSource.Import));

        /// <summary>The picture read from its file (none when the file is gone).</summary>
        public System.Drawing.Bitmap GetImage() => File.Exists(Path) ? new System.Drawing.Bitmap(Path) : null;

        public string Path { get; private set; }

        /// <summary>The stand-in keeps the path as it was given.</summary>
        public PathType PathType => System.IO.Path.IsPathRooted(Path ?? string.Empty) ? PathType.Absolute : PathType.Relative;
    }
}

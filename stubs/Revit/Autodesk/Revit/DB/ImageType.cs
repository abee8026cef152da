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

        public string Path { get; private set; }
    }
}

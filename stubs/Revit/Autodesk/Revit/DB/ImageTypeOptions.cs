// Stand-in for the host (Revit API): the options of a new image type.
namespace Autodesk.Revit.DB
{
    public class ImageTypeOptions
    {
        public ImageTypeOptions(string path, bool useRelativePath, ImageTypeSource sourceType)
        {
            Path = path;
            UseRelativePath = useRelativePath;
            SourceType = sourceType;
        }

        public string Path { get; set; }

        public ImageTypeSource SourceType { get; set; }

        public bool UseRelativePath { get; set; }
    }
}

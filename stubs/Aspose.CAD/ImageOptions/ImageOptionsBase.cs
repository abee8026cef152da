// Stand-in for Aspose.CAD: the options of a picture made from a drawing.
namespace Aspose.CAD.ImageOptions
{
    public abstract class ImageOptionsBase
    {
        public CadRasterizationOptions VectorRasterizationOptions { get; set; }
    }
}

// Stand-in for Aspose.CAD: the options of a BMP picture.
namespace Aspose.CAD.ImageOptions
{
    public class BmpOptions : ImageOptionsBase
    {
    }
}

// Stand-in for Aspose.CAD: the margins of a picture's page.
namespace Aspose.CAD.ImageOptions
{
    public class Margins
    {
        public int Bottom { get; set; }

        public int Left { get; set; }

        public int Right { get; set; }

        public int Top { get; set; }
    }
}

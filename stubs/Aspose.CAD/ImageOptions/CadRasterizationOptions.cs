// Stand-in for Aspose.CAD: how a drawing is laid onto a picture's page.
using Aspose.CAD.FileFormats.Cad;

namespace Aspose.CAD.ImageOptions
{
    public class CadRasterizationOptions
    {
        public bool AutomaticLayoutsScaling { get; set; }

        public Margins Margins { get; set; }

        public bool NoScaling { get; set; }

        public float PageHeight { get; set; }

        public float PageWidth { get; set; }

        public ScaleType ScaleMethod { get; set; }
    }
}

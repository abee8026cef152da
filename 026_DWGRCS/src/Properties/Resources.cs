using System.IO;

namespace DWGRCS.Properties
{
    /// <summary>
    /// The add-in's binary resources: the PDF libraries (PDFsharp and its charting library) that the
    /// command loads before it starts.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] pdfsharp => Read("DWGRCS.Properties.Resources.pdfsharp");

        internal static byte[] pdfsharpcharts => Read("DWGRCS.Properties.Resources.pdfsharpcharts");

        private static byte[] Read(string name)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(name))
            using (var bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}

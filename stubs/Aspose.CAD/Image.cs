// Stand-in for Aspose.CAD: a loaded drawing; Load reads a drawing in DXF text form (a binary DWG file is reported as not supported).
using System;
using Aspose.CAD.FileFormats.Cad;
using Aspose.CAD.ImageOptions;

namespace Aspose.CAD
{
    public abstract class Image : IDisposable
    {
        public void Dispose()
        {
        }

        public static Image Load(string filePath) => CadImage.Read(filePath);

        /// <summary>Writing a drawing is not done by the stand-in.</summary>
        public void Save(string filePath) => throw new NotSupportedException("The drawing library's stand-in writes no drawings.");

        /// <summary>Rasterizing a drawing is not done by the stand-in.</summary>
        public void Save(string filePath, ImageOptionsBase options) => throw new NotSupportedException("The drawing library's stand-in draws no pictures.");
    }
}

using CurveDrawerNS.Misc;
using System.IO;

/// <summary>
/// Exports the preview as a bitmap image.
/// </summary>
internal interface IBitmapExporter
{
    void Export();
    /// <summary>
    /// Returns the image in memory; the caller owns the stream and must dispose it.
    /// </summary>
    MemoryStream Export(BitmapType bitmapType);
}

using CurveDrawerNS.Misc;
using System.IO;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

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

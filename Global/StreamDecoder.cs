// The maker's decoder of its encrypted number tables (global class): the encrypted tables are not shipped and no
// decoder is written, so every table comes back empty (and reading a number from it fails).
using System.IO;

internal static class StreamDecoder
{
    internal static MemoryStream Decode(Stream stream) => new MemoryStream();
}

namespace UltimateTopographyEditTool.Common.Extensions;

/// <summary>
/// The tool's texts by their number. The texts are hidden strings that are not decoded here, so
/// each comes back as its key ("#968").
/// </summary>
internal static class LocalizationExtensions
{
    public static string ToLocalized(this int key) => "#" + key;
}

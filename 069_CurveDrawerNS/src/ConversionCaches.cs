/// <summary>
/// Static class with no members, so it holds no state.
/// </summary>
internal static class ConversionCaches
{
}

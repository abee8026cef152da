/// <summary>
/// Declares an empty static class with no members or state.
/// </summary>
internal static class AsyncStateContainer
{
}

/// <summary>
/// Holds no members of its own.
/// </summary>
internal static class AssemblyExtensions
{
}

/// <summary>
/// Declares no members of its own here.
/// </summary>
internal sealed class NullProgressReporter : IExcavationApplier
{
}

/// <summary>
/// Finisher with no members of its own.
/// </summary>
internal sealed class EmptyTopoBase : IFinisher
{
}

/// <summary>
/// Has no members of its own; it only marks the type as IInvalidatable.
/// </summary>
internal sealed class DefaultToolHandler : IInvalidatable
{
}

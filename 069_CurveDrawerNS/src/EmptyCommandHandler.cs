/// <summary>
/// A ClickPointHandler that declares no members of its own.
/// </summary>
internal sealed class EmptyCommandHandler : ClickPointHandler
{
}

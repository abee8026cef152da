/// <summary>
/// An empty class with no members; it carries no state.
/// </summary>
internal sealed class Placeholder
{ 
}

/// <summary>
/// Exists only to satisfy IValidatable and holds no state.
/// </summary>
internal sealed class PlaceholderProvider : IValidatable
{
}

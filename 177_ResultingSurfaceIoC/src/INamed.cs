/// <summary>
/// Exposes a display name.
/// </summary>
internal interface INamed
{
    string Name { get; }
}

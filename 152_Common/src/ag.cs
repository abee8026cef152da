/// <summary>
/// The option flags of the hidden-string reader (Strings); the reader only keeps them.
/// </summary>
[System.Flags]
internal enum ag
{
}

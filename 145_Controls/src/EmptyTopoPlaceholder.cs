/// <summary>
/// Document cleaner with no members of its own.
/// </summary>
internal sealed class EmptyTopoPlaceholder : IDocumentCleaner
{
}

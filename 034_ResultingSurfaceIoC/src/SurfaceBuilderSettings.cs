/// <summary>
/// Document command holding surface builder settings; it declares no members of its own.
/// </summary>
internal sealed class SurfaceBuilderSettings : IDocumentCommand
{
    
}

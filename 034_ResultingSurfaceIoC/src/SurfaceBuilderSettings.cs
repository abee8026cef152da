namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
/// <summary>
/// Document command holding surface builder settings; it declares no members of its own.
/// </summary>
internal sealed class SurfaceBuilderSettings : IDocumentCommand
{
    
}

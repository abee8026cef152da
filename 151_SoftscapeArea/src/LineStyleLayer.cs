namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// The line styles LineStyleApplier gives a sketch's curves: LayerSketch, the drawn lines.
/// </summary>
internal enum LineStyleLayer
{
    LayerSketch
}

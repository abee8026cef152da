/*
 * Mutable holder for a surface selection mode, first set through its constructor.
 */
using Converters;

internal sealed class SelectionTypeHolder
{
    public SelectionTypeHolder(SurfacePosition selectionType)
    {
        SelectionType = selectionType;
    }

    public SurfacePosition SelectionType { get; set; }
}

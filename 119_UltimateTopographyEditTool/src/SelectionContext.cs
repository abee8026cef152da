using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds what one pick produced: the face picked, the view it was picked in, and the split line
/// reference.
/// </summary>
internal sealed class SelectionContext
{
    private readonly Reference _pickedFaceRef;
    private readonly View _associatedView;
    private readonly Reference _splitLineRef;

    public SelectionContext(
        Reference subRef, View associatedView, Reference splitLineRef)
    {
        _pickedFaceRef = subRef;
        _associatedView = associatedView;
        _splitLineRef = splitLineRef;
    }

    public Reference GetFaceReference()
    {
        return _pickedFaceRef;
    }
    public View GetView()
    {
        return _associatedView;
    }
    /// <summary>
    /// Returns the split line reference given as the third constructor argument.
    /// </summary>
    public Reference GetSourceReference() => _splitLineRef;
}

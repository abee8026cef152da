namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;

internal partial class HighlightController
{
    /// <summary>
    /// A snap target belongs to the picked element when it was made from that element's curves.
    /// </summary>
    private bool IsOnReference(SketchRequest target, Reference pickedRef)
    {
        return target.GetElementIds().Contains(pickedRef.ElementId);
    }
}

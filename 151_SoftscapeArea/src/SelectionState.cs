/*
 * Holds the state of one pick: a point, a list of Edge2 items, a referenced element id and a
 * selected flag, each read and written through paired get and set methods.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
internal sealed class SelectionState
{
    private Autodesk.Revit.DB.XYZ origin;

    /// <summary>
    /// Starts empty rather than null, so callers can iterate before any list is set. The setter
    /// stores the given list itself.
    /// </summary>
    private System.Collections.Generic.List<Edge2> elements = new System.Collections.Generic.List<Edge2>();

    /// <summary>
    /// Starts as InvalidElementId, so an unset reference can be told apart from a real element.
    /// </summary>
    private Autodesk.Revit.DB.ElementId reference = Autodesk.Revit.DB.ElementId.InvalidElementId;

    private bool isSelected;

    public Autodesk.Revit.DB.XYZ Origin2()
    {
        return origin;
    }

    public void Origin2(Autodesk.Revit.DB.XYZ value)
    {
        origin = value;
    }

    public System.Collections.Generic.List<Edge2> GetElements()
    {
        return elements;
    }

    public void Elements2(System.Collections.Generic.List<Edge2> value)
    {
        elements = value;
    }

    public Autodesk.Revit.DB.ElementId GetReference()
    {
        return reference;
    }

    public void Reference2(Autodesk.Revit.DB.ElementId value)
    {
        reference = value;
    }

    public bool GetIsSelected()
    {
        return isSelected;
    }

    public void IsSelected2(bool value)
    {
        isSelected = value;
    }
}

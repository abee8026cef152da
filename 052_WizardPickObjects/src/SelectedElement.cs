/*
 * Holds a picked element and its id, plus the owning group's id (InvalidElementId when none is
 * given) and a reference the constructor leaves unset.
 */
using Autodesk.Revit.DB;

internal sealed class SelectedElement
{
    public Element element;
    public ElementId ownerId = ElementId.InvalidElementId;
    public ElementId elementId = ElementId.InvalidElementId;
    public Reference reference;

    public SelectedElement(Element e, ElementId groupId = null)
    {
        elementId = e.Id;
        element = e;
        ownerId = groupId ?? ElementId.InvalidElementId;
    }
}

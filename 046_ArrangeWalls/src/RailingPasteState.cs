/*
 * Holds start and end element ids, both initially invalid, and two flags that start false.
 */
using Autodesk.Revit.DB;

sealed class RailingPasteState
{
    public ElementId StartElementId = ElementId.InvalidElementId;
    public ElementId EndElementId = ElementId.InvalidElementId;
    public bool IsFirstPass = false;
    public bool IsApplied = false;
}

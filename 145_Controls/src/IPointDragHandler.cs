using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// BeginDrag has to come before UpdateDrag, which gets only the from and to points and no document.
/// </summary>
internal interface IPointDragHandler
{
    void BeginDrag(UIDocument uidoc);

    void UpdateDrag(XYZ from, XYZ to);
}

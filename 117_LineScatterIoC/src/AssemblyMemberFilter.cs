/*
 * Selection filter that accepts only family instances whose symbol passes the placeable check and
 * that are not already members of a given assembly or group. The constructor takes a snapshot of
 * the member ids once. AllowElement tests each candidate against it, and every reference is
 * allowed.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class AssemblyMemberFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
{
    /// <summary>
    /// Stays empty for a null, invalid or other kind of element, so every placeable instance
    /// passes.
    /// </summary>
    private List<Autodesk.Revit.DB.ElementId> _memberIds = new List<Autodesk.Revit.DB.ElementId>();
    public AssemblyMemberFilter(Element _element)
    {

        if (_element?.IsValidObject == true)
        {
            if (_element is AssemblyInstance __assemblyInstance)
            {
                _memberIds = __assemblyInstance.GetMemberIds().ToList();
            }
            else if (_element is Group __groupInstance)
            {
                _memberIds = __groupInstance.GetMemberIds().ToList();
            }
        }
    }
    public bool AllowElement(Autodesk.Revit.DB.Element _element)
    {
        var familyInstance_ = _element as FamilyInstance;
        switch (familyInstance_ == null)
        {
            case true:
                return false;
        }
        switch (PlaceableElementChecker.IsPlaceableElement(familyInstance_.Symbol))
        {
            case true:
                return !_memberIds.Contains(_element.Id);
        }
        return false;
    }
    public bool AllowReference(Reference _reference, XYZ _vector) => true;
}

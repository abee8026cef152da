/*
 * Identifies one picked face: two instances are equal when their floor faces match and their Revit
 * references share both the element id and the linked element id.
 */
using Autodesk.Revit.DB;

internal sealed partial class ElementReference
{
    private readonly ILocalizer _localizer;
    private readonly IApplicationGate _applicationGate;
    private readonly Reference _reference;
    private readonly FloorFace _floorFace;
    private readonly string _name;
    private readonly ElementHandleBase _handle;

    public override bool Equals(object obj)
    {
        // Null or an object of any other type is never equal.
        if (!(obj is ElementReference other))
        {
            return false;
        }

        return GetFloorFace().Equals(other.GetFloorFace())
               && GetReference().ElementId.Equals(other.GetReference().ElementId)
               && GetReference().LinkedElementId.Equals(other.GetReference().LinkedElementId);
    }
}

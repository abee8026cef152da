using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Makes a work plane element see-through in a view.
/// </summary>
internal interface IFilterService
{
    void ApplyTransparency(ElementId elementId, View view);
}

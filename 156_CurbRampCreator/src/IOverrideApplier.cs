using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Makes the given categories and the generic models visible in the views.
/// </summary>
internal interface IOverrideApplier
{
    void ApplyToViews(Document doc, IList<View> views, IList<ElementId> categoryIds);
}

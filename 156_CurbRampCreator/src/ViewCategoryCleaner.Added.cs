using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

// The other half of ViewCategoryCleaner: the element tests its hiding calls.
internal sealed partial class ViewCategoryCleaner
{
    private static bool CanHideInView(Element element, View view) => element.CanBeHidden(view);

    private static bool IsVisibleInView(Element element, View view) => !element.IsHidden(view);
}

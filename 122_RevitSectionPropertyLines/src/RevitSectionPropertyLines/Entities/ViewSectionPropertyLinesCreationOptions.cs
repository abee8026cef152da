using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitSectionPropertyLines.Entities
{
    /// <summary>
    /// What the command hands to the facade: the application, the section view to draw in and the chosen line style.
    /// </summary>
    public class ViewSectionPropertyLinesCreationOptions
    {
        public ViewSectionPropertyLinesCreationOptions(UIApplication uiApplication, View viewSection, ElementId lineStyleId)
        {
            UiApplication = uiApplication;
            ViewSection = viewSection;
            LineStyleId = lineStyleId;
        }

        public UIApplication UiApplication { get; }

        public View ViewSection { get; }

        public ElementId LineStyleId { get; }
    }
}

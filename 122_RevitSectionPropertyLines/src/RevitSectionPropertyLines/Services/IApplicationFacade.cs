using Autodesk.Revit.UI;
using RevitSectionPropertyLines.Entities;

namespace RevitSectionPropertyLines.Services
{
    /// <summary>
    /// What the application and the command hand to the tool.
    /// </summary>
    internal interface IApplicationFacade
    {
        void Start(UIControlledApplication application);

        void CreatePropertyLines(ViewSectionPropertyLinesCreationOptions creationOptions);

        void OnShutDown();
    }
}

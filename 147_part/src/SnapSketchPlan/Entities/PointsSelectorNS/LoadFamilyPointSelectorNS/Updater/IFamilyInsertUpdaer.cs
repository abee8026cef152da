using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SnapSketchPlan.Entities.PointsSelectorNS.LoadFamilyPointSelectorNS.Updater
{
    /// <summary>
    /// Catches the point marker the user places: registered with the application, told which
    /// marker type a pick waits for, and asked afterwards for the point it was placed at.
    /// </summary>
    internal interface IFamilyInsertUpdaer
    {
        void Register(UIControlledApplication uiControlledApplication);

        void UnRegister();

        void Watch(ElementId symbolId);

        XYZ TakePoint();
    }
}

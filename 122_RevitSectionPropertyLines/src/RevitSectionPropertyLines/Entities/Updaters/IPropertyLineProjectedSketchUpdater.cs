using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitSectionPropertyLines.Entities.Updaters
{
    /// <summary>
    /// The updater that keeps the projected lines of the property line sketches; it registers itself and its trigger.
    /// </summary>
    public interface IPropertyLineProjectedSketchUpdater : IUpdater
    {
        void Initialize(UIControlledApplication application);
    }
}

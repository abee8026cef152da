// Stand-in for the host (Revit API): a command's own check of whether it can run now.
using Autodesk.Revit.DB;
namespace Autodesk.Revit.UI
{
    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }
}

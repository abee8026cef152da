// Stand-in for the host (Revit API): a command that tells the host whether it can run now.
namespace Autodesk.Revit.UI
{
    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, DB.CategorySet selectedCategories);
    }
}

// Stand-in for the host (Revit API): conversions between model paths and text.
namespace Autodesk.Revit.DB
{
    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.Path;
    }
}

// Stand-in for the host (Revit API): the host's rule for names: not empty, and none of the characters the host forbids.
namespace Autodesk.Revit.DB
{
    public static class NamingUtils
    {
        public static bool IsValidName(string name) => !string.IsNullOrEmpty(name) && name.IndexOfAny("\\:{}[]|;<>?`~".ToCharArray()) < 0;
    }
}

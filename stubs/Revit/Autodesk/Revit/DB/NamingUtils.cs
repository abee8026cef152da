// Stand-in for the host (Revit API): checks of names the user gives to elements.
namespace Autodesk.Revit.DB
{
    public static class NamingUtils
    {
        /// <summary>A name may not be empty nor hold any of \ : { } [ ] | ; &lt; &gt; ? ` ~.</summary>
        public static bool IsValidName(string name) => !string.IsNullOrEmpty(name) && name.IndexOfAny("\\:{}[]|;<>?`~".ToCharArray()) < 0;
    }
}

// Stand-in for the host (Revit API): the host's rules for names; a valid name is not empty and holds none of the prohibited characters.
namespace Autodesk.Revit.DB
{
    public static class NamingUtils
    {
        /// <summary>A name may not be empty nor hold any of \ : { } [ ] | ; &lt; &gt; ? ` ~.</summary>
        public static bool IsValidName(string name) => !string.IsNullOrEmpty(name) && name.IndexOfAny("\\:{}[]|;<>?`~".ToCharArray()) < 0;
    }
}

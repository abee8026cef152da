using Autodesk.Revit.DB;

namespace ML.NewPickObjectAndOptionsBar.Common
{
    public static class ElementExtensions
    {
        /// <summary>
        /// An element named by the tag (as the cut line's direct shapes are).
        /// </summary>
        public static bool HasTagWithName(this Element element, string name)
        {
            return element.Name == name;
        }
    }
}

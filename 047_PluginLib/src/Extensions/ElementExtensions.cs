/*
 * Element helpers that read the type id, built-in category and category name, and test whether any
 * dependent element is a family instance.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace PluginLib.Extensions
{
    public static class ElementExtensions
    {
        public static string _GetTypeName(this Element e)
        {
            // Returns the type id's integer as text. The class name is used only when GetTypeId
            // yields null.
            var f = e.GetTypeId()?.IntegerValue;
            if (f != null)
                return f.ToString();

            return e.GetType().Name;
        }

        public static BuiltInCategory _GetElementBuiltInCat(this Element e)
        {
            // Elements without a category map to INVALID. Otherwise the category id's integer is
            // cast to the enum.
            var v = e.Category?.Id;
            if (v == null)
                return BuiltInCategory.INVALID;
            var s = v.IntegerValue;
            return (BuiltInCategory) s;
        }
        
        public static string _GetElementCategoryName(this Element e)
        {
            if (e == null) return string.Empty;

            var doc = e.Document;
            return doc.GetCategoryName(e._GetElementBuiltInCat());
        }
        
        public static bool ElementHaveDependFamilies(this Element e)
        {
            var elementIds = e.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.INVALID, true));
            
            var dependElements = elementIds.Select(e.Document.GetElement)
                .OfType<FamilyInstance>().ToList();

            return dependElements.Count > 0;
        }
    }
}

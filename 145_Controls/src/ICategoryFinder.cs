using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ICategoryFinder
{
    /// <summary>
    /// Two lookups for one element.
    /// </summary>
    IList<CategoryItem> FindCategories(Element p0);
    IList<CategoryItem> FindRelatedCategories(Element p0);
}

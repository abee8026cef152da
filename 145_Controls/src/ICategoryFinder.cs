using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface ICategoryFinder
{
    /// <summary>
    /// Two lookups for one element.
    /// </summary>
    IList<CategoryItem> FindCategories(Element p0);
    IList<CategoryItem> FindRelatedCategories(Element p0);
}

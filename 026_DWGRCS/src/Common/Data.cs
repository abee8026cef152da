/*
 * Holds static session state shared across the add-in: the active UIDocument and UIApplication,
 * the source of the Escape message, and element tests. HostElementFilter matches import instances,
 * and IsElementProper decides which family symbols qualify.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace DWGRCS.Common;

public static class Data
{
    /// <summary>
    /// Active Revit UIDocument
    /// </summary>
    public static UIDocument UiDocument = default;

    public static UIApplication UIApp { get; set; }

    /// <summary>
    /// Escape key emulate message sender, retrieve event source
    /// </summary>
    public static EscSender EscSender = EscSender.Close;

    private static List<System.Type> _allowedHostTypes = new List<System.Type>()
    {
        typeof(ImportInstance)
    };

    /// <summary>
    /// A new LogicalOrFilter is built on every access, one ElementClassFilter per type in
    /// _allowedHostTypes; with the single entry it matches only ImportInstance.
    /// </summary>
    public static ElementFilter HostElementFilter => new LogicalOrFilter(_allowedHostTypes
        .Select(a => new ElementClassFilter(a))
        .Cast<ElementFilter>()
        .ToList());
    
    /// <summary>
    /// True only when all of these hold: the element is a FamilySymbol in a model category, its
    /// document has at least one model category, and its family is editable and one-level-based. A
    /// null element gives false.
    /// </summary>
    public static bool IsElementProper(Element elem)
    {
        if (elem is null) return false;
        
        if (!elem.Document.Settings.Categories.Cast<Category>()
                .Any(cat => cat.CategoryType == CategoryType.Model)) return false;
        if (!elem.Category.CategoryType.Equals(CategoryType.Model)) return false;

        if (!(elem is ElementType)) return false;
        
        if(!(elem is FamilySymbol fs)) return false;
        if (!fs.Family.FamilyPlacementType.Equals(FamilyPlacementType.OneLevelBased)) return false;
        if (!fs.Family.IsEditable) return false;
        
        return true;
    }
}

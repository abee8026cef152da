/*
 * Decides whether an element is a family type that can be placed as a one-level-based instance.
 */
using System.Linq;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names
internal static class PlaceableElementChecker {    
    public static bool IsPlaceableElement(Element Element) {
        if (Element?.IsValidObject != true)
            return false;
        // This passes only when the element's category id matches one of the document's
        // categories. After that, it must be a model-category FamilySymbol whose family is
        // one-level based and either editable or in-place.
        if (Element.Document.Settings.Categories.Cast<Category>().Any(x => x.Id.IntegerValue == Element.Category.Id.IntegerValue)) {
            if (Element.Category.CategoryType.Equals(CategoryType.Model)) {
                if (Element is FamilySymbol Symbol) {
                    if (Symbol.Family.FamilyPlacementType.Equals(FamilyPlacementType.OneLevelBased)) {
                        if (Symbol.Family.IsEditable | Symbol.Family.IsInPlace) {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
}

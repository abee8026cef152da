namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

// ReSharper disable ArrangeTypeModifiers
// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable InvertIf
sealed class LoggingSelectionFilter : ISelectionFilter
{
    private HighlightController environmentCase;

    private ISelectionFilter ssFilter;

    public LoggingSelectionFilter(HighlightController eCase,
        ISelectionFilter selectionFilter)
    {
        environmentCase = eCase;
        ssFilter = selectionFilter;
    }

    public bool AllowElement(Element e)
    {
        // Throws on a null element before the null-safe checks on the next line run.
        var eTypeName = e.GetType().Name;
        var cat = e?.Category?.BuiltInCategory;
        // An element of this one type name in the Generic Models category is always rejected,
        // whatever the wrapped filter says.
        if (eTypeName.Equals(ResourceStrings.GetString(-1037881764)))
        {
            if (cat.Equals(BuiltInCategory.OST_GenericModel))   
                return false;
        }
        // With no wrapped filter, nothing is allowed.
        bool answer = ssFilter?.AllowElement(e) ?? false;
        return answer;
    }

    public bool AllowReference(Reference r, XYZ pos)
    {
        var answer = ssFilter?.AllowReference(r, pos) ?? false;
        // Linear references are highlighted as the cursor passes, whether or not they are
        // accepted.
        if (r.ElementReferenceType.Equals(ElementReferenceType.REFERENCE_TYPE_LINEAR))
            environmentCase?.Highlight(r, pos);
        return answer;
    }
}

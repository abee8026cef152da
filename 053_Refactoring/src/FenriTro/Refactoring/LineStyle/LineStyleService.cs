namespace FenriTro.Refactoring.LineStyle;

using System.Linq;

using UIRevit.Constants;
using Autodesk.Revit.DB;

public static class LineStyleService
{
    /// <summary>
    /// Returns the Lines subcategory named StyleName, creating it with weight 5, the given colour
    /// and a pattern if none exists.
    /// </summary>
    public static GraphicsStyle FindOrCreateLineStyle(Document doc, Color col, string StyleName,
        string patternName = "")
    {
        var lp = new FilteredElementCollector(doc)
            .OfClass(typeof(LinePatternElement));

        ElementId id;
        if (patternName == string.Empty)
        {
            // With no pattern name, the first pattern element in the document is used, or solid if
            // there is none.
            var Linepatternelement = lp.Cast<LinePatternElement>().FirstOrDefault();
            if (Linepatternelement == null)
                id = LinePatternElement.GetSolidPatternId();
            else
                id = Linepatternelement.Id;
        }
        else
        {
            var Pattern = lp.Cast<LinePatternElement>().Where(l => l.Name == patternName);
            var Linepatternelement = Pattern.FirstOrDefault();
            // An unknown name or the solid-style name both fall back to the solid pattern id.
            if (Linepatternelement == null || patternName == RevitLineStyle.Solid)
                id = LinePatternElement.GetSolidPatternId();
            else
                id = Linepatternelement.Id;
        }

        lp.Cast<LinePatternElement>();
        var categories = doc.Settings.Categories;
        var category = categories[BuiltInCategory.OST_Lines];
        var name = StyleName;
        var createdName = name.Replace("BlackDashDot", string.Empty).Replace("BlackDash", string.Empty);
        foreach (Category c in category.SubCategories)
        {
            // An existing style is matched by the full StyleName or the name with the tokens removed
            // and returned as is, so colour and pattern are not updated.
            if (c.Name != name && c.Name != createdName) continue;
            return c.GetGraphicsStyle(GraphicsStyleType.Projection);
        }

        // The new subcategory takes the name with these tokens removed, and the lookup above also
        // checks that name.
        var sub = categories.NewSubcategory(category,
            createdName);
        sub.SetLineWeight(5, GraphicsStyleType.Projection);
        sub.LineColor = col;
        sub.SetLinePatternId(id, GraphicsStyleType.Projection);
        return sub.GetGraphicsStyle(GraphicsStyleType.Projection);
    }
}

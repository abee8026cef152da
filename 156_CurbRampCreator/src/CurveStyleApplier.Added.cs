using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

// The other half of CurveStyleApplier: the selectors its style lookups call (as 135's HighlightLineStyleManager has them).
internal sealed partial class CurveStyleApplier
{
    private static ElementId SelectStyleId(KeyValuePair<StyleKind, ElementId> style) => style.Value;

    private static bool IsElementFilter(Element element) => element is GraphicsStyle;

    private static ElementId SelectGraphicsStyleId(GraphicsStyle style) => style.GraphicsStyleCategory.Id;

    /// <summary>
    /// A graphics style matches when its category is the one asked for.
    /// </summary>
    private static bool MatchesStyle(GraphicsStyle candidate, ElementId styleId) => candidate.GraphicsStyleCategory?.Id.Equals(styleId) == true;
}

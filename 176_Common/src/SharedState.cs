/*
 * Process-wide mutable state: a fill pattern, the last external-event request (starting as
 * Accepted), a 50 by 50 thumbnail size, a no-selection id of -2, per-element scales, two names
 * read from StringTable and a category list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static class SharedState
{
    public static FillPatternElement FillPattern;

    private static ExternalEventRequest _lastRequest = ExternalEventRequest.Accepted;

    public static System.Drawing.Size ThumbnailSize = new System.Drawing.Size(50, 50);

    public static long NoSelectionId = -2L;

    public static Dictionary<ElementId, double> ElementScales = new Dictionary<ElementId, double>();

    public static string DefaultName = StringTable.Get(-364301157);

    public static string FallbackName = StringTable.Get(-364301189);

    public static IList<Category> Categories = new List<Category>();
}

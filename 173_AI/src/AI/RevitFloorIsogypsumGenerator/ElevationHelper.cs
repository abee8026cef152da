using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// The elevation the contours of a floor are counted from, by the base the options dialog offers:
    /// a level (its id), the active view's level ("-3"), or the model's zero (an empty level "-1", the
    /// standard level "-2", or no base).
    /// </summary>
    public static class ElevationHelper
    {
        public static double ResolveElevation(Document document, string elevationBaseId)
        {
            if (elevationBaseId == "-3")
                return document.ActiveView?.GenLevel?.Elevation ?? 0;
            if (int.TryParse(elevationBaseId, out var id) && id > 0 && document.GetElement(new ElementId(id)) is Level level)
                return level.Elevation;
            return 0;
        }
    }
}

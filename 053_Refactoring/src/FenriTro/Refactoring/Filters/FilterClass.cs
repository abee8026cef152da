using Autodesk.Revit.DB;

namespace FenriTro.Refactoring.Filters
{
    /// <summary>
    /// Filters of the terrain tools' wall search.
    /// </summary>
    public static class FilterClass
    {
        /// <summary>
        /// True for a wall that is an opening in other walls: a curtain wall, which the host embeds
        /// in the wall it stands in.
        /// </summary>
        public static bool CheckForOpeningInWalls(Element element)
        {
            return element is Wall wall && wall.WallType?.Kind == WallKind.Curtain;
        }
    }
}

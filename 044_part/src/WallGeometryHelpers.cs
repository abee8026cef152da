/*
 * Declares a static class whose nested static classes WallGeometryQueries, WallFilters and
 * FaceLoopQueries are all empty.
 */
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

internal static class WallGeometryHelpers
{
    public static class WallGeometryQueries
    {
        public static class WallFilters
        {
        }

        public static class FaceLoopQueries
        {
        }
    }
}

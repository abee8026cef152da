/*
 * Fixed values: a line style name and the Generic Model category for direct shapes.
 */
using Autodesk.Revit.DB;

namespace CurbRampCreator.Common
{
    public static class Data
    {
        public static string LineStyleName => "<Centre>";
        public static BuiltInCategory DirectShapeCategory => BuiltInCategory.OST_GenericModel;
    }
}

/*
 * Shared settings: the line style name and the annotation category used for direct shapes.
 */
#region Namespaces

using Autodesk.Revit.DB;

#endregion

namespace PasteCurb.Common
{
    public static class Data
    {
        public static string LineStyleName => Names.LineStyleNameV1;

        public static BuiltInCategory DirectShapeCategory => BuiltInCategory.OST_GenericAnnotation;
    }
}

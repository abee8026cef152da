// Stand-in for the host (Revit API): the project base point or the survey point, found by its category.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class BasePoint : Element
    {
        public bool Clipped { get; set; }

        public static BasePoint GetProjectBasePoint(Document document) =>
            document.Elements.OfType<BasePoint>().FirstOrDefault(p => p.Category?.BuiltInCategory == BuiltInCategory.OST_ProjectBasePoint);

        public static BasePoint GetSurveyPoint(Document document) =>
            document.Elements.OfType<BasePoint>().FirstOrDefault(p => p.Category?.BuiltInCategory == BuiltInCategory.OST_SharedBasePoint);

        /// <summary>Whether this is the survey point (the shared base point).</summary>
        public bool IsShared => Category?.BuiltInCategory == BuiltInCategory.OST_SharedBasePoint;

        public XYZ Position { get; set; } = XYZ.Zero;

        /// <summary>The point's position in the shared coordinates.</summary>
        public XYZ SharedPosition { get; set; } = XYZ.Zero;
    }
}

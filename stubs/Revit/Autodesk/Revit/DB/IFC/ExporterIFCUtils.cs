// Stand-in for the host (Revit API): the export utilities: trimmed wall curves, solid comparison, project guids.
using System;

namespace Autodesk.Revit.DB.IFC
{
    public static class ExporterIFCUtils
    {
        public static bool AreSolidsEqual(Solid solid1, Solid solid2, ref Transform transform)
        {
            var box1 = solid1.GetBoundingBox();
            var box2 = solid2.GetBoundingBox();
            transform = Transform.CreateTranslation(box2.Min - box1.Min);
            return Math.Abs(solid1.Volume - solid2.Volume) < 1e-9 && (box2.Max - box2.Min).IsAlmostEqualTo(box1.Max - box1.Min, 1e-9);
        }

        public static string CreateProjectLevelGUID(Document document, IFCProjectLevelGUIDType guidType)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(document.Title + "/" + guidType))).ToString().ToUpper();
        }

        public static Curve GetWallTrimmedCurve(Wall wall) => (wall.Location as LocationCurve)?.Curve;
    }
}

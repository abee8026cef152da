using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace UntilRevit2020
{
    /// <summary>
    /// The creation calls of the host API before 2021 (and before 2023 for floors) that the thumbnail
    /// tool places its samples with.
    /// </summary>
    public static partial class RevitApiOverrideUntil2020
    {
        public static FamilyInstance CreateFamilyInstance(XYZ point, FamilySymbol familySymbol, Level level, StructuralType structuralType)
        {
            return familySymbol.Document.Create.NewFamilyInstance(point, familySymbol, level, structuralType);
        }

        /// <summary>
        /// The old call takes no level: the floor stands on the document's lowest level.
        /// </summary>
        public static Floor CreateFloor(FloorType floorType, CurveArray profile, bool structural)
        {
            return floorType.Document.Create.NewFloor(profile, floorType, LowestLevel(floorType.Document), structural);
        }

        public static Floor CreateFoundationSlab(FloorType floorType, CurveArray profile, bool structural)
        {
            return floorType.Document.Create.NewFoundationSlab(profile, floorType, LowestLevel(floorType.Document), structural, XYZ.BasisZ);
        }

        public static ImageType CreateImageType(Document document, string path)
        {
            return ImageType.Create(document, path);
        }

        private static Level LowestLevel(Document document)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).FirstOrDefault();
        }
    }
}

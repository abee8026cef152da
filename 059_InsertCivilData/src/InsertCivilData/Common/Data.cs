using System.Windows.Media;
using Autodesk.Revit.DB;

namespace InsertCivilData.Common
{
    /// <summary>
    /// The tool's shared values (101 holds a copy that also translates the transaction prefix through its language
    /// manager, which waits with 101): the brushes of a valid and a wrong path, the name transactions carry, the host's
    /// short-curve tolerance and version, set at each start, and the default category of civil shapes.
    /// </summary>
    public static class Data
    {
        public static SolidColorBrush ValidBrush = Brushes.AliceBlue;
        public static SolidColorBrush InvalidBrush = Brushes.PaleVioletRed;

        public static string TransactionNamePrefix => "InsertCivilData";

        public static double ShortCurveTolerance { get; set; }

        public static string VersionNumber { get; set; }

        /// <summary>
        /// The category a civil element's shapes get when none is chosen (101's copy of this class).
        /// </summary>
        public static ElementId DefaultCategoryId => new ElementId(BuiltInCategory.OST_Roads);

        /// <summary>
        /// The road-alignment file's group of roads, a road in it and its name attribute: the hidden names 101's Roadway
        /// reads the same nodes by.
        /// </summary>
        public static string AllRoadsTag => f.S.A.ie(1106702797);
        public static string RoadTag => f.S.A.ie(1106702771);
        public static string NameTag => f.S.A.ie(1106704360);

        /// <summary>
        /// The node of an alignment's plan geometry (a CoordinateGeometry's Line, beside its Curve nodes) whose profile
        /// is a profile view.
        /// </summary>
        public const string HorizAlignTag = "Line";

        /// <summary>
        /// Whether a family type may stand in for a block: a type of a loaded family (not an in-place one) of a
        /// model category.
        /// </summary>
        public static bool IsElementProper(Element element)
        {
            return element is FamilySymbol symbol && symbol.Family != null && !symbol.Family.IsInPlace
                   && symbol.Category != null && symbol.Category.CategoryType == CategoryType.Model;
        }
    }
}

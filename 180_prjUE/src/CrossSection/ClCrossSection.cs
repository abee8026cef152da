using Autodesk.Revit.DB;

namespace CrossSection
{
    /// <summary>
    /// The cross-section checks the wall layout makes before it unfolds walls: it works only on walls
    /// that stand vertical.
    /// </summary>
    public static class ClCrossSection
    {
        /// <summary>True for a wall whose cross-section is not vertical (slanted or tapered).</summary>
        public static bool HasCrossSection(Document doc, ElementId wallId)
        {
            return doc.GetElement(wallId) is Wall wall && wall.CrossSection != WallCrossSection.Vertical;
        }

        /// <summary>True for a tapered wall.</summary>
        public static bool IsTapered(Document doc, ElementId wallId)
        {
            return doc.GetElement(wallId) is Wall wall && wall.CrossSection == WallCrossSection.Tapered;
        }
    }
}

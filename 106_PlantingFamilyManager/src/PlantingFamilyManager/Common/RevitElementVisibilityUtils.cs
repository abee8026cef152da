using Autodesk.Revit.DB;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;

namespace PlantingFamilyManager.Common
{
    /// <summary>
    /// Reads and writes the bits of a family element's visibility value (the
    /// GEOM_VISIBILITY_PARAM integer): the views it shows in (plan/RCP, front/back, left/right)
    /// and the detail levels it shows at (coarse, medium, fine).
    /// </summary>
    public static class RevitElementVisibilityUtils
    {
        public const int PlanRcp = 1 << 1;
        public const int FrontBack = 1 << 2;
        public const int LeftRight = 1 << 3;
        public const int Coarse = 1 << 13;
        public const int Medium = 1 << 14;
        public const int Fine = 1 << 15;

        /// <summary>The detail levels (coarse, medium, fine) a visibility value shows at.</summary>
        public static (bool, bool, bool) GetVisibilityFromMagicNumber(int value) =>
            ((value & Coarse) != 0, (value & Medium) != 0, (value & Fine) != 0);

        /// <summary>
        /// The visibility value for the given detail levels: shown in front/back and left/right
        /// views, and in plan/RCP views only when isVisibleInPlan is set.
        /// </summary>
        public static int GetVisibilityParameterValue((bool, bool, bool) detailLevels, bool isVisibleInPlan)
        {
            int value = FrontBack | LeftRight;
            if (isVisibleInPlan) value |= PlanRcp;
            if (detailLevels.Item1) value |= Coarse;
            if (detailLevels.Item2) value |= Medium;
            if (detailLevels.Item3) value |= Fine;
            return value;
        }

        /// <summary>The visibility value for the detail levels the combined geometry is shown at.</summary>
        public static int GetVisibilityParameterValue(EnvFamilyGeometriesForCombine geometry, bool isVisibleInPlan) =>
            GetVisibilityParameterValue((geometry.IsShownAtCourse, geometry.IsShownAtMedium, geometry.IsShownAtFine), isVisibleInPlan);

        /// <summary>
        /// The visibility value of a combined geometry placed for its own view: a plan piece is
        /// shown in plan views, a 3D piece is not.
        /// </summary>
        public static int GetVisibilityParameterValue(EnvFamilyGeometriesForCombine geometry) =>
            GetVisibilityParameterValue(geometry, geometry.ViewType != ViewType.ThreeD);

        /// <summary>Whether a visibility value shows the element at the view's detail level.</summary>
        public static bool IsElementVisibleOnCurrentDetailLevel(int value, ViewDetailLevel viewDetailLevel)
        {
            var (coarse, medium, fine) = GetVisibilityFromMagicNumber(value);
            switch (viewDetailLevel)
            {
                case ViewDetailLevel.Coarse: return coarse;
                case ViewDetailLevel.Medium: return medium;
                case ViewDetailLevel.Fine: return fine;
                default: return true;
            }
        }
    }
}

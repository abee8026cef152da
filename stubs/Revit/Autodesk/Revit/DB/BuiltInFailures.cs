// Stand-in for the host (Revit API): the host's own failure definitions.
namespace Autodesk.Revit.DB
{
    public static class BuiltInFailures
    {
        public static class ColumnInsideWallFailures
        {
            public static FailureDefinitionId ColumnInsideWall { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000f001"));
        }

        public static class CreationFailures
        {
            public static FailureDefinitionId CannotCreateCutoutError { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000c005"));
            public static FailureDefinitionId CannotDrawWalls { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e202"));
            public static FailureDefinitionId CannotDrawWallsError { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e203"));
            public static FailureDefinitionId CannotMakeWall { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e201"));
        }

        public static class CutFailures
        {
            public static FailureDefinitionId CannotCutInstanceOutGenError { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000c003"));
            public static FailureDefinitionId CutoutNotCuttingAnything { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000c001"));
            public static FailureDefinitionId CutoutNotCuttingAnythingDeleteOpening { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000c002"));
            public static FailureDefinitionId HostCutoutForInsertionFailure { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000c004"));
        }

        public static class DimensionFailures
        {
            public static FailureDefinitionId SpotDimensionFormerSetMoribundCall { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000d001"));
            public static FailureDefinitionId SpotDimensionReferencesNoLongerHorizontal { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000d002"));
            public static FailureDefinitionId SpotElevationLostEdgeReferences { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000d003"));
            public static FailureDefinitionId SpotElevationMissesReference { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000d004"));
        }

        public static class EditingFailures
        {
            public static FailureDefinitionId AllInvisibleInViewWarn { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000a002"));
        }

        public static class FamilyFailures
        {
            public static FailureDefinitionId CannotMakeTypeCB { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000f002"));
        }

        public static class FloorFailures
        {
            public static FailureDefinitionId FloorSlopeExceedsThreshold { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000f005"));
        }

        public static class InaccurateFailures
        {
            public static FailureDefinitionId InaccurateLine { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000f004"));

            public static FailureDefinitionId InaccurateSketchLine { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000a001"));
        }
        public static class InfillFailures
        {
            public static FailureDefinitionId InPlaceFamilyNotCuttingHost { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e001"));
        }
        public static class JoinElementsFailures
        {
            public static FailureDefinitionId JoiningDisjointWarn { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e002"));

            public static FailureDefinitionId CannotJoinElementsWarn { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e00a"));
        }
        public static class OverlapFailures
        {
            public static FailureDefinitionId CurvesOverlap { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e003"));

            public static FailureDefinitionId FloorsOverlap { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e00b"));

            public static FailureDefinitionId ToposolidFloorOverlap { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e00c"));

            public static FailureDefinitionId ToposolidOverlap { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e00d"));

            public static FailureDefinitionId WallsOverlap { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000f003"));
        }
        public static class RoofFailures
        {
            public static FailureDefinitionId RoofSlopeExceedsThreshold { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000f101"));
        }

        public static class SiteFailures
        {
            public static FailureDefinitionId PointNotInSurface { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000f006"));
        }
        public static class SketchFailures
        {
            public static FailureDefinitionId NoLoops { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e102"));
            public static FailureDefinitionId NoLoopsError { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e103"));
            public static FailureDefinitionId NoLoopsPath3d { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e104"));
            public static FailureDefinitionId VarSketchInElementFailure { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e101"));
        }

        public static class SlabFailures
        {
            public static FailureDefinitionId CantileverValueTooBig { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000b003"));
        }
        public static class SlabShapeFailures
        {
            public static FailureDefinitionId SlabShapeEditFailedError { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000b001"));
            public static FailureDefinitionId SlabShapeWarnVerticesDeleted { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000b002"));
        }

        public static class StairRampFailures
        {
            public static FailureDefinitionId BadRailingsError { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e102"));

            public static FailureDefinitionId CannotCreateRailGeom { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000e103"));
        }
    }
}

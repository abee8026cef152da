// Stand-in for the host (Revit API): the host's own failure definitions.
namespace Autodesk.Revit.DB
{
    public static class BuiltInFailures
    {
        public static class ColumnInsideWallFailures
        {
            public static FailureDefinitionId ColumnInsideWall { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000a002"));
        }

        public static class FamilyFailures
        {
            public static FailureDefinitionId CannotMakeTypeCB { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000a003"));
        }

        public static class InaccurateFailures
        {
            public static FailureDefinitionId InaccurateLine { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000a004"));

            public static FailureDefinitionId InaccurateSketchLine { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000a001"));
        }

        public static class OverlapFailures
        {
            public static FailureDefinitionId WallsOverlap { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000a005"));
        }
    }
}

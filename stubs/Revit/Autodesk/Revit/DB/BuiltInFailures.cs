// Stand-in for the host (Revit API): the host's own failure definitions.
namespace Autodesk.Revit.DB
{
    public static class BuiltInFailures
    {
        public static class CutFailures
        {
            public static FailureDefinitionId CannotCutInstanceOutGenError { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000b001"));
        }

        public static class InaccurateFailures
        {
            public static FailureDefinitionId InaccurateSketchLine { get; } = new FailureDefinitionId(new System.Guid("a1b2c3d4-0000-4000-8000-00000000a001"));
        }
    }
}

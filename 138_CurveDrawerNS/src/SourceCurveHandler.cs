/// <summary>
/// Curve shape that pairs a RadialAnnotation with a SketchDrawer; both fields are readonly.
/// </summary>
internal sealed class SourceCurveHandler : CurveShapeBase
{
    private readonly RadialAnnotation _annotation;
    private readonly SketchDrawer _drawer;
}

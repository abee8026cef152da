using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

// The other half of DirectShapeBuilder: the style copy that its curve split calls (as 193's copy has it), and the trim of a
// piece that is not bound or has no length (as 073's copy has it).
internal sealed partial class DirectShapeBuilder
{
    /// <summary>
    /// A piece of a split curve keeps the graphics style of the curve it came from.
    /// </summary>
    private static void CopySourceStyle(Curve source, Curve part)
    {
        part.SetGraphicsStyleId(source.GraphicsStyleId);
    }

    /// <summary>
    /// A piece that is not bound or has no length is bound to 10-90% of its start parameter.
    /// </summary>
    private static void BoundDegeneratePart(Curve part)
    {
        if (!part.IsBound || part.Length <= 0)
        {
            var param = part.GetEndParameter(0);
            part.MakeBound(param * 0.1, param * 0.9);
        }
    }
}

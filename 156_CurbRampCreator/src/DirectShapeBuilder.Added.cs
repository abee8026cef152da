using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

// The other half of DirectShapeBuilder: the style copy that its curve split calls.
internal sealed partial class DirectShapeBuilder
{
    /// <summary>
    /// A piece of a split curve keeps the graphics style of the curve it came from.
    /// </summary>
    private static void CopySourceStyle(Curve source, Curve part)
    {
        part.SetGraphicsStyleId(source.GraphicsStyleId);
    }
}

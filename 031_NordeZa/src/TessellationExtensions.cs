using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// Checks and adds tessellated faces for the shape builder.
/// </summary>
internal static class TessellationExtensions
{
    /// <summary>
    /// True when the face has a boundary loop with at least three corners, so it has edges.
    /// </summary>
    internal static bool DoesItContainEdges(this TessellatedFace face)
    {
        return face.GetBoundaryLoops().Any(loop => loop.Count >= 3);
    }

    /// <summary>
    /// Adds the face to the open face set; a face the builder refuses is skipped.
    /// </summary>
    internal static bool TryToAddFace(this TessellatedShapeBuilder builder, TessellatedFace face)
    {
        try
        {
            builder.AddFace(face);
            return true;
        }
        catch (Autodesk.Revit.Exceptions.ArgumentException)
        {
            return false;
        }
    }
}

// Stand-in for geometry3Sharp (g3): a transformation of the plane.
namespace g3
{
    public interface ITransform2
    {
        /// <summary>Maps a point.</summary>
        Vector2d TransformP(Vector2d p);

        /// <summary>Maps a direction: rotated and scaled, not moved.</summary>
        Vector2d TransformV(Vector2d v);
    }
}

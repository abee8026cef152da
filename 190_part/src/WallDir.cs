/// <summary>Which side of its location curve a wall faces (GeometryHelpers.GetDirWall).</summary>
public sealed class WallDir
{
    public WallDir(bool isRight) => IsRight = isRight;

    public bool IsRight { get; }
}

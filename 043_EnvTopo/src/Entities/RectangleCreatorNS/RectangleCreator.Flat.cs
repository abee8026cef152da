namespace EnvTopo.Entities.RectangleCreatorNS;

public partial class RectangleCreator
{
    /// <summary>
    /// The height range of a flat rectangle: every flat box spans the same Z, so only X and Y decide.
    /// </summary>
    private const float FlatMinZ = 0f;

    private const float FlatMaxZ = 1f;
}

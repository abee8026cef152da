using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS;

/// <summary>
/// Pairs a topography simplifier with a mesh-to-solid creator, both injected, to produce solid
/// geometry.
/// </summary>
internal sealed class TopoSolidBuilder : IGeometryExtractor
{
    private readonly ITopoSimplifier topoSimplifier;
    private readonly IMeshToSolidCreator meshToSolidCreator;

    public TopoSolidBuilder(ITopoSimplifier topoSimplifier, IMeshToSolidCreator meshToSolidCreator)
    {
        this.topoSimplifier = topoSimplifier;
        this.meshToSolidCreator = meshToSolidCreator;
    }
}

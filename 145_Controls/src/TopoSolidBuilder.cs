using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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

/*
 * Keeps four view and highlighting services for a surface edit tool that acts as an element
 * filter. The constructor stores each service as given.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed partial class SurfaceEditTool : IElementFilter
{
    private readonly IViewPointResolver existingKiffsGeneratorPointSets;
    private readonly IViewPointTransformer existingFloorsFiller;
    private readonly IReferenceHighlighter existingKiffsPointCloudGenerator;
    private readonly IElementHighlighter existingKiffsDistortionDetector;
    /// <summary>
    /// This field is not readonly and is not set by the constructor, so it holds its default value
    /// until it is assigned.
    /// </summary>
    private SurfaceEditState handlerParameter;
    public SurfaceEditTool(IViewPointResolver existingKiffsGeneratorPointSets, IViewPointTransformer existingFloorsFiller, IReferenceHighlighter existingKiffsPointCloudGenerator, IElementHighlighter existingKiffsDistortionDetector)
    {
        this.existingKiffsGeneratorPointSets = existingKiffsGeneratorPointSets;
        this.existingFloorsFiller = existingFloorsFiller;
        this.existingKiffsPointCloudGenerator = existingKiffsPointCloudGenerator;
        this.existingKiffsDistortionDetector = existingKiffsDistortionDetector;
    }
}

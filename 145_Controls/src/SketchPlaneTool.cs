/*
 * Holds the three services a point-picking tool uses, and the constructor stores each of them as
 * given. uiDoc, doc, elementId and pickedPoint are mutable state that the constructor leaves at
 * their default values.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SketchPlaneTool : IPointPicker
{
    private readonly IViewPointResolver existingKiffsGeneratorHandlerRequest;
    private readonly IPlaneProcessor existingFailedIndividualAreaCreator;
    private readonly IVisibilityController existingIndividualAreaProperties;
    private readonly IPointStore pointStore;
    private UIDocument uiDoc;
    private Document doc;
    private ElementId elementId;
    private XYZ pickedPoint;
    /// <summary>
    /// No UIDocument is passed in, so the document fields have to be filled before any code reads
    /// them.
    /// </summary>
    public SketchPlaneTool(IViewPointResolver existingKiffsGeneratorHandlerRequest, IPlaneProcessor existingFailedIndividualAreaCreator, IVisibilityController existingIndividualAreaProperties)
    {
        this.existingKiffsGeneratorHandlerRequest = existingKiffsGeneratorHandlerRequest;
        this.existingFailedIndividualAreaCreator = existingFailedIndividualAreaCreator;
        this.existingIndividualAreaProperties = existingIndividualAreaProperties;
    }
}

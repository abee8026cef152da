using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds one element id fixed at construction; it has no setter.
/// </summary>
internal sealed class ElementIdHolder
{
    private ElementId triangulationInjector;

    public ElementIdHolder(ElementId triangulationInjector)
    {
        setTriangulationInjector(triangulationInjector);
    }

    public ElementId GetId()
    {
        return triangulationInjector;
    }

    private void setTriangulationInjector(ElementId triangulationInjector)
    {
        this.triangulationInjector = triangulationInjector;
    }
}

using Autodesk.Revit.DB;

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

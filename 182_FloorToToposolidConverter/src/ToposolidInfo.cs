using Autodesk.Revit.DB;
using FloorToToposolidConverter.IoC;

internal sealed class ToposolidInfo
{
    private readonly ElementId _toposolidId;
    private readonly XYZ _centroid;

    /// <summary>
    /// The centroid is computed once here, so later changes to the toposolid do not update it.
    /// </summary>
    public ToposolidInfo(Toposolid toposolid)
    {
        _toposolidId = toposolid.Id;
        _centroid = CalculateCentroid(toposolid);
    }

    public ElementId GetToposolidId()
    {
        return _toposolidId;
    }

    public XYZ GetCentroid()
    {
        return _centroid;
    }

    private XYZ CalculateCentroid(Toposolid toposolid)
    {
        return IoCContainer.MainResolve<ICenterCalculator>().GetCenter(toposolid);
    }
}

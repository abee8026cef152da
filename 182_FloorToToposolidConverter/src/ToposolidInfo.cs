/*
 * Wraps a toposolid with its id and a centroid computed once, at construction, by the
 * ICenterCalculator resolved from the container. GetCentroid returns that stored value even if the
 * toposolid changes later.
 */
using Autodesk.Revit.DB;
using FloorToToposolidConverter.IoC;

internal sealed class ToposolidInfo
{
    private readonly ElementId _toposolidId;
    private readonly XYZ _centroid;

    public ToposolidInfo(Toposolid toposolid)
    {
        Toposolid = toposolid;
        _toposolidId = toposolid.Id;
        _centroid = CalculateCentroid(toposolid);
    }

    /// <summary>
    /// The first shape vertex of the toposolid; null when it has none.
    /// </summary>
    public XYZ Start { get; set; }

    public Toposolid Toposolid { get; }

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
        return IoCContainer.MainResolve<ICenterCalculator>().CalculateCenter(toposolid);
    }
}

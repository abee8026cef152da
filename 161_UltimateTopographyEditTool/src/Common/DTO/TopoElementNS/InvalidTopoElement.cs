/*
 * A null-object version of ITopoElement: queries return empty lists, an invalid id, a null
 * document or fixed values, and mutating calls such as crease edits, simplification and the Type
 * setter do nothing.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS;

internal class InvalidTopoElement : ITopoElement
{
    public TopoElemType Type
    {
        // The setter discards writes, so Type always reads InvalidTopoElement.
        get => TopoElemType.InvalidTopoElement;
        set { }
    }

    public ElementId Id => ElementId.InvalidElementId;
    /// <summary>
    /// This property is never assigned, so it stays null.
    /// </summary>
    public ElementId InitialElemId { get; }

    public IList<XYZ> GetPoints()
    {
        return new List<XYZ>();
    }

    public IList<ElementId> GetDependentIds()
    {
        return new List<ElementId>();
    }

    public Document Document => null;
    public bool AllowCreases => true;

    public IList<ITopoPoint> GetCornerOrEdgePoints(IList<ITopoPoint> topoPoints)
    {
        return new List<ITopoPoint>();
    }

    public double GetMinDistanceBetweenPoints()
    {
        // Converts a fixed 8 meters into Revit internal feet, about 26.25.
        return UnitUtils.ConvertToInternalUnits(8, UnitTypeId.Meters);
    }

    public void InsertLinesAsCreases(IList<Line> curves)
    {
    }

    public void UpdatePreviewCreases()
    {
    }

    public IList<Line> GetCreasesAsLines()
    {
        return new List<Line>();
    }

    public IList<NorbevoCrease> GetCreases()
    {
        return new List<NorbevoCrease>();
    }

    public void DeleteCreases(IList<Line> creases)
    {
    }

    public int GetInteriorPointsCount()
    {
        // Fixed at 1, independent of GetPoints, which returns an empty list.
        return 1;
    }

    public void Simplify(double percentageValue)
    {
    }

    /// <summary>
    /// No member of this class raises either event.
    /// </summary>
    public event Action<BufferType, IList<VisualisationData>> VisualisationChanged;
    public event Action<IList<XYZ>> VerticesChanged;

    public void RecreateCreases()
    {
    }
}

using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;

/// <summary>Represents a class for storing data about the Revit floors for which isogypsums should be created</summary>
public class IsogypsumsParentFloorsCollection: IIsogypsumsParentFloorsCollection
{
    /// <summary>Represent Floors steps dictionary</summary>
    private readonly IDictionary<ElementId, double> floorsToSteps = new Dictionary<ElementId, double>();
    
    /// <summary>Represent Floors line style collection</summary>
    private readonly IDictionary<ElementId, ElementId> floorsLineStyles = new Dictionary<ElementId, ElementId>();

    /// <summary>
    /// Represents Floors elevationBase dictionary
    /// </summary>
    private readonly IDictionary<ElementId, string> floorsElevationBaseIds = new Dictionary<ElementId, string>();
    
    /// <inheritdoc />
    public double this[ElementId floorId] => floorsToSteps[floorId];

    /// <inheritdoc />
    public IEnumerator<ElementId> GetEnumerator() => floorsToSteps.Keys.GetEnumerator();

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    
    /// <inheritdoc />
    public bool Contains(ElementId floorId) => floorsToSteps.ContainsKey(floorId);

    /// <inheritdoc />
    public ElementId GetLineStyle(ElementId floorId) => floorsLineStyles[floorId];

    /// <inheritdoc />
    public string GetElevationBase(ElementId floorId) => floorsElevationBaseIds[floorId];

    /// <summary>Represents create floors collection by adding floorId to the floors and floorsLineStyles dictionary</summary>
    /// <param name="floorId">Represent Revit floor id</param>
    /// <param name="step">Represent calculation step</param>
    /// <param name="lineStyle">Represent Revit line style id for isogypsums</param>
    public void Add(ElementId floorId, double step, ElementId lineStyle, string elevationBaseId)
    {
        // Dictionary.Add throws on a duplicate floor id; the step is added first, so a duplicate
        // throws before any of the other dictionaries are changed.
        floorsToSteps.Add(floorId, step);
        floorsElevationBaseIds.Add(floorId, elevationBaseId);
        floorsLineStyles.Add(floorId, lineStyle);
    }
}

/*
 * Reads the creation settings back from an existing contour curve. The step comes from its
 * extensible-storage entity in feet, the line style from the curve itself, and the elevation base
 * id from CurveSchemaStore. An empty or missing base id falls back to "UpperSurface".
 */
using System.Diagnostics;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using AI.RevitFloorIsogypsumGenerator.Properties;

namespace AI.RevitFloorIsogypsumGenerator.Entities;

public class IsogypsumsCreationDefaults
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly double _step;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly ElementId _lineStyleCategory;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly string _elevationBaseId;

    public IsogypsumsCreationDefaults(CurveElement isogypsum)
    {
        var entity = isogypsum.GetEntity(Schema.Lookup(new(Resources.IsogypsumSchemaId)));

        _step = entity.Get<double>("Step", UnitTypeId.Feet);
        _lineStyleCategory = isogypsum.LineStyle.Id;
        _elevationBaseId = CurveSchemaStore.LoadValue(isogypsum);
        // This checks the property, which returns the field value that was just loaded.
        if(string.IsNullOrEmpty(ElevationBaseId))
        {
            _elevationBaseId = "UpperSurface";
        }
    }

    public double Step => _step;

    public ElementId LineStyleCategory => _lineStyleCategory;

    public string ElevationBaseId => _elevationBaseId;
}

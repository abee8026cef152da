using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;

/// <summary>Represents a collection of isogypsum curves with the common elevation</summary>
public class IsogypsumsCollection: IEnumerable<Curve>
{
    /// <summary>Represents list of IsogypsumTriangleSections</summary>
    private readonly IEnumerable<Curve> curves;

    ///<summary>Represents elevation of the current isogypsums collection</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly double elevation;

    /// <summary>Инициализирует новый экземпляр коллекции изогипс с общей отметкой</summary>
    /// <param name="isogypsums">Коллекция сегментов изогипс</param>
    /// <param name="elevation">Отметка</param>
    public IsogypsumsCollection(IEnumerable<Curve> isogypsums, double elevation)
    {
        this.elevation = elevation;
        // The sequence is stored as given and not copied, so a lazy source is re-evaluated on
        // every enumeration.
        curves = isogypsums;
    }

    /// <summary>Returns elevation of the current isogypsums collection</summary>
    public double Elevation => elevation;

    /// <inheritdoc />
    public IEnumerator<Curve> GetEnumerator()
    {
        return curves.GetEnumerator();
    }

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

/*
 * Adapts the iOldConnector interface by forwarding each call unchanged to the matching static
 * clFunction25 method, so callers work against the interface while the unit, parameter and
 * geometry work happens in clFunction25. Wherever an InternalUnitType is passed on, it is first
 * cast to its underlying int; the class keeps no state between calls.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace prjOldConnector;

public class clImpliment25 : iOldConnector
{
    /// <summary>
    /// The Length default applies only when this method is called through a clImpliment25
    /// reference; calls through iOldConnector use whatever default the interface declares.
    /// </summary>
    public double ConvertFromInternalUnits(Document doc, double val, InternalUnitType internalUnitType = InternalUnitType.Length)
    {
        return clFunction25.ConvertFromInternalUnits(doc, val, 
            (int)internalUnitType);
    }

    public double ConvertToInternalUnits(Document doc, double val,  InternalUnitType internalUnitType = InternalUnitType.Length)
    {
        return clFunction25.ConvertToInternalUnits(doc, val, 
            (int)internalUnitType);
    }

    public clLengthUnit GetLengthDisplayUnits(Units u)
    {
        return clFunction25.GetLengthDisplayUnits(u);
    }

    public double Convert(double value, clLengthUnit currentDisplayUnit, clLengthUnit desiredDisplayUnit)
    {
        return clFunction25.Convert(value, currentDisplayUnit, 
            desiredDisplayUnit);
    }

    public string ChangeTextToExternalUnitFormat(string text, Units _units, InternalUnitType internalUnitType)
    {
        return clFunction25.ChangeTextToExternalUnitFormat(text, _units, 
            (int)internalUnitType);
    }

    public InternalUnitType GetInternalUnitType(Parameter parameter)
    {
        return clFunction25.GetInternalUnitType(parameter);
    }

    public InternalUnitType GetInternalUnitType(Definition definition)
    {
        return clFunction25.GetInternalUnitType(definition);
    }

    public TopographySurface TopoFromFaces(Document doc, List<Face> faces, double levelOfAccuracy)
    {
        return clFunction25.TopoFromFaces(doc, faces, levelOfAccuracy);
    }

    /// <summary>
    /// Explicit implementation, so TryParse and Format can be called only through an iOldConnector
    /// reference; bq is passed by ref and ends up holding whatever clFunction25 writes to it.
    /// </summary>
    bool iOldConnector.TryParse(string u, Units @as, InternalUnitType bp, ref double bq)
    {
        return clFunction25.TryParse(u, @as, (int)bp, ref bq);
    }

    string iOldConnector.Format(Units u, InternalUnitType @as, double bp, double? bq)
    {
        return clFunction25.Format(u, (int)@as, bp, bq);
    }

    public List<Face> GetTopFaces(Element el, Options op, Transform tr)
    {
        // The cast throws InvalidCastException if clFunction25 returns an object that is not a
        // List<Face>, while a null result passes through as null.
        return (List<Face>)clFunction25.GetTopFaces(el, op, tr);
    }

    public CurrentLengthUnit GetCurrentUnitForLength(Units units)
    {
        return clFunction25.GetCurrentUnitForLength(units);
    }

    public CurrentUnitSymbol GetCurrentUnitSymbolForLength(Units units)
    {
        return clFunction25.GetCurrentUnitSymbolForLength(units);
    }

    public double GetCurrentUnitAccuracy(Units units)
    {
        return clFunction25.GetCurrentUnitAccuracy(units);
    }
}

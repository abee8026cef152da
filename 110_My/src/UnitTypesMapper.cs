/*
 * Translates between the InternalUnitType enum and the Revit UnitType enum through one fixed
 * pairing table, which is indexed in both directions. Each lookup method answers Undefined on its
 * side when a value is missing from the table. MapUnitTypes must run before either lookup, because
 * until then both dictionaries are null and a lookup throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

public partial class UnitTypesMapper
{
    /// <summary>
    /// The single source of truth for the pairing; both dictionaries below are projections of it,
    /// so a new pair only needs adding to this list.
    /// </summary>
    private IList<Tuple<InternalUnitType, UnitType>> _internalUnitTypesCollection;
    /// <summary>
    /// Forward index of the table, read by GetUnitType.
    /// </summary>
    private Dictionary<InternalUnitType, UnitType> _internalUnitTypesDictionary;
    /// <summary>
    /// Reverse index of the table, read by GetInternalUnitType.
    /// </summary>
    private Dictionary<UnitType, InternalUnitType> _unitTypesDictionary;

    // Built by the constructor (in 005_My's half of this class) beside the spec id map.
    private void MapUnitTypes()
    {
        // Every InternalUnitType and every UnitType must appear at most once here, because
        // ToDictionary throws ArgumentException on a repeated key and both sides are used as keys.
        _internalUnitTypesCollection = new List<Tuple<InternalUnitType, UnitType>> {
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Length, UnitType.UT_Length),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Angle, UnitType.UT_Angle),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Slope, UnitType.UT_Slope),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Area, UnitType.UT_Area),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Currency, UnitType.UT_Currency),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Electrical_Current, UnitType.UT_Electrical_Current),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Electrical_Potential, UnitType.UT_Electrical_Potential),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Electrical_Power, UnitType.UT_Electrical_Power),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.HVAC_Airflow, UnitType.UT_HVAC_Airflow),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.HVAC_DuctSize, UnitType.UT_HVAC_DuctSize),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.HVAC_Energy, UnitType.UT_HVAC_Energy),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.HVAC_Friction, UnitType.UT_HVAC_Friction),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.HVAC_Power, UnitType.UT_HVAC_Power),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.HVAC_Pressure, UnitType.UT_HVAC_Pressure),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.HVAC_Temperature, UnitType.UT_HVAC_Temperature),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.HVAC_Velocity, UnitType.UT_HVAC_Velocity),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.MassDensity, UnitType.UT_Mass_Density),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Piping_Density, UnitType.UT_Piping_Density),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Piping_Flow, UnitType.UT_Piping_Flow),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Piping_Pressure, UnitType.UT_Piping_Pressure),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Piping_Temperature, UnitType.UT_Piping_Temperature),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Piping_Velocity, UnitType.UT_Piping_Velocity),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Piping_Viscosity, UnitType.UT_Piping_Viscosity),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Stress, UnitType.UT_Stress),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Volume, UnitType.UT_Volume),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Weight, UnitType.UT_Weight),
            new Tuple<InternalUnitType, UnitType>(InternalUnitType.Number, UnitType.UT_Number)};
        // Projects the table in both directions, for example InternalUnitType.Area to
        // UnitType.UT_Area here and UT_Area back to Area on the next line.
        _internalUnitTypesDictionary = _internalUnitTypesCollection.ToDictionary((u) => u.Item1, (u) => u.Item2);
        _unitTypesDictionary = _internalUnitTypesCollection.ToDictionary((u) => u.Item2, (u) => u.Item1);
    }

    /// <summary>
    /// Reverse lookup; a UnitType outside the table, such as UT_Undefined itself, yields
    /// InternalUnitType.Undefined rather than throwing.
    /// </summary>
    public InternalUnitType GetInternalUnitType(UnitType forgeTypeId)
    {
        InternalUnitType returnValue = default;
        if (!_unitTypesDictionary.ContainsKey(forgeTypeId))
        {
            returnValue = InternalUnitType.Undefined;
        }
        else
        {
            returnValue = _unitTypesDictionary[forgeTypeId];
        }

        return returnValue;
    }

    /// <summary>
    /// Forward lookup; an InternalUnitType outside the table, including Undefined, yields
    /// UnitType.UT_Undefined, which callers then pass on to the Revit unit API.
    /// </summary>
    public UnitType GetUnitType(InternalUnitType internalUnitType)
    {
        UnitType returnValue = default;
        if (!_internalUnitTypesDictionary.ContainsKey(internalUnitType))
        {
            returnValue = UnitType.UT_Undefined;
        }
        else
        {
            returnValue = _internalUnitTypesDictionary[internalUnitType];
        }

        return returnValue;
    }
}

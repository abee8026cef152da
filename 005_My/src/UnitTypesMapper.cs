/*
 * Converts between the InternalUnitType enum and Revit's SpecTypeId identifiers in both
 * directions. The constructor builds one list of paired values, derives a dictionary for each
 * direction from it, and then calls MapUnitTypes. The two lookup methods read only those
 * dictionaries, so each pair is added once and both directions stay consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

public partial class UnitTypesMapper
{
    /// <summary>
    /// The pair list that both dictionaries are built from; a type added here is found by both
    /// lookups.
    /// </summary>
    private readonly IList<Tuple<InternalUnitType, ForgeTypeId>> _map;
    /// <summary>
    /// Keyed by InternalUnitType; ToDictionary throws if an enum value appears in two pairs.
    /// </summary>
    private readonly Dictionary<InternalUnitType, ForgeTypeId> _mapInternalForge;
    /// <summary>
    /// Keyed by ForgeTypeId; ToDictionary throws if the same spec id is paired with two enum
    /// values, so each id must appear only once in the list.
    /// </summary>
    private readonly Dictionary<ForgeTypeId, InternalUnitType> _mapForgeInternal;

    public UnitTypesMapper()
    {
        // Each tuple pairs Item1, the enum value, with Item2, the Revit spec id, as in
        // InternalUnitType.HVAC_Airflow with SpecTypeId.AirFlow.
        _map = new List<Tuple<InternalUnitType, ForgeTypeId>>()
        {
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Length, SpecTypeId.Length), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Angle, SpecTypeId.Angle), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Slope, SpecTypeId.Slope), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Area, SpecTypeId.Area), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Currency, SpecTypeId.Currency), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Electrical_Potential, SpecTypeId.ElectricalPotential), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Electrical_Power, SpecTypeId.ElectricalPower), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.HVAC_Airflow, SpecTypeId.AirFlow), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.HVAC_DuctSize, SpecTypeId.DuctSize), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.HVAC_Energy, SpecTypeId.HvacEnergy), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.HVAC_Friction, SpecTypeId.HvacFriction), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.HVAC_Power, SpecTypeId.HvacPower), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.HVAC_Pressure, SpecTypeId.HvacPressure), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.HVAC_Temperature, SpecTypeId.HvacTemperature), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.HVAC_Velocity, SpecTypeId.HvacVelocity), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.MassDensity, SpecTypeId.MassDensity), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Piping_Density, SpecTypeId.PipingDensity), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Piping_Flow, SpecTypeId.Flow), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Piping_Pressure, SpecTypeId.PipingPressure), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Piping_Temperature, SpecTypeId.PipingTemperature), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Piping_Velocity, SpecTypeId.PipingVelocity), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Piping_Viscosity, SpecTypeId.PipingViscosity), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Stress, SpecTypeId.Stress), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Volume, SpecTypeId.Volume), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Weight, SpecTypeId.Weight), 
            new Tuple<InternalUnitType, ForgeTypeId>(InternalUnitType.Number, SpecTypeId.Number)
        };

        // Derived from the list rather than written separately, so the two directions cannot
        // disagree.
        _mapInternalForge = _map.ToDictionary(u => u.Item1, u => u.Item2);
        _mapForgeInternal = _map.ToDictionary(u => u.Item2, u => u.Item1);
        // Called last, after both dictionaries are filled.
        MapUnitTypes();
    }

    /// What unit type corresponds to this id?
    public InternalUnitType GetInternalUnitType(ForgeTypeId forgeTypeId)
    {
        // Unmapped ids give InternalUnitType.Undefined instead of throwing; for example
        // SpecTypeId.AirFlow gives HVAC_Airflow. A null id makes ContainsKey throw.
        return _mapForgeInternal.ContainsKey(forgeTypeId) ? _mapForgeInternal[forgeTypeId] : InternalUnitType.Undefined;
    }

    /// What is the corresponding Revit unit id?
    public ForgeTypeId GetForgeTypeIdType(InternalUnitType internalUnitType)
    {
        // Unmapped values give null, including Undefined, which has no pair; callers must check
        // for null.
        return _mapInternalForge.ContainsKey(internalUnitType) ? _mapInternalForge[internalUnitType] : null;
    }
}

/*
 * Describes one analysis type. The constructor stores the type, then derives from it a display
 * name through DefineLevel and an internal unit type through DefineInternalUnitType; the name
 * cannot change after construction.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.MeasureUnitsManagerNS;
using ColorAnalyseCommonSchemas.Misc;

internal sealed partial class AnalysisTypeInfo
{
    private readonly AnalysType _analysType;
    private readonly InternalUnitType _internalUnitType;

    public AnalysisTypeInfo(AnalysType analysType)
    {
        _analysType = analysType;
        Name = DefineLevel(analysType);
        _internalUnitType = DefineInternalUnitType(analysType);
    }

    public string Name { get; }
}

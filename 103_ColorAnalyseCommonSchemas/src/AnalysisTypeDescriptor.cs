/*
 * Pairs an analysis type with a localized display name and the internal unit family it is measured
 * in, both computed once in the constructor. The name comes from a multilingual provider resolved
 * from the IoC container. The unit family comes from a switch that accepts only Slope and
 * Elevation. Any other type therefore makes construction throw ArgumentOutOfRangeException, even
 * though the name lookup would fall back to the elevation key.
 */
using System;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;

internal sealed class AnalysisTypeDescriptor
{
    private readonly ColorAnalyseCommonSchemas.Misc.AnalysType analysType;
    private readonly string name;
    private readonly InternalUnitType internalUnitType;
    
    public AnalysisTypeDescriptor(ColorAnalyseCommonSchemas.Misc.AnalysType analysType)
    {
        this.analysType = analysType;
        // The name is resolved before the unit switch runs, so the provider is queried even for a
        // type that then throws.
        name = getName(analysType);
        internalUnitType = GetFamilyUnitType(analysType);
    }
    
    public ColorAnalyseCommonSchemas.Misc.AnalysType GetAnalysType()
    {
        return analysType;
    }

    public string Name => name;

    public InternalUnitType GetInternalUnitType()
    {
        return internalUnitType;
    }
    
    private InternalUnitType GetFamilyUnitType(ColorAnalyseCommonSchemas.Misc.AnalysType analysType)
    {
        switch (analysType)
        {
            case ColorAnalyseCommonSchemas.Misc.AnalysType.Slope: return InternalUnitType.Slope;
            case ColorAnalyseCommonSchemas.Misc.AnalysType.Elevation: return InternalUnitType.Length;
            default:
                throw new ArgumentOutOfRangeException(nameof(analysType), analysType, null);
        }
    }
    
    private string getName(ColorAnalyseCommonSchemas.Misc.AnalysType analysType)
    {
        MultiLangKey key = getMultiLanguageKey(analysType);
        IMultilangProvider provider = IoCContainer.ResolveMain<IMultilangProvider>();
        return provider.GetText(key);
    }
    
    private MultiLangKey getMultiLanguageKey(ColorAnalyseCommonSchemas.Misc.AnalysType analysType)
    {
        switch (analysType)
        {
            case ColorAnalyseCommonSchemas.Misc.AnalysType.Slope: return MultiLangKey.AnalysisTypeSlope;
            default:
                // Every type other than Slope maps to the elevation text.
                return MultiLangKey.AnalysisTypeElevation;
        }
    }
}

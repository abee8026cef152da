/*
 * Caches value ranges for analysis sources per analysis type, so repeated requests within one
 * calculation pass reuse the first computed pair. GetRange looks for a stored spec by source name
 * and type. On a miss it computes the pair, slope from the template lifecycle and elevation from
 * the source, then stores it. Recalculate must run before GetRange is given a non-null source,
 * because it creates the list that lookups and additions use; Clear drops that list again.
 */
using System.Collections.Generic;
using System.Linq;
using ColorAnalyseCommonSchemas.Misc;


internal sealed class AnalysisValueCalculator : ICalculationService
{
    private readonly ITemplateLifecycle _templateLifecycle;

    /// <summary>
    /// Specs found or added during the current pass; null until Recalculate runs and again after
    /// Clear.
    /// </summary>
    private IList<AnalysisSpec> _previousSpecs;

    public AnalysisValueCalculator(ITemplateLifecycle templateLifecycle)
    {
        _templateLifecycle = templateLifecycle;
    }

    public void Recalculate()
    {
        _previousSpecs = new List<AnalysisSpec>();
    }

    public (double x, double y) GetRange(AnalysisSource analysisSource, AnalysType analysType)
    {
        if (analysisSource == null)
        {
            return (0,0);
        }

        var saved = TryGetFromTaken(analysisSource, analysType);
        var savedX = saved.x;
        var savedY = saved.y;
        if (saved.taken)
        {
            return (savedX, savedY);
        }

        return PutCalculatedCoordinatesInBag(analysisSource, analysType);
    }

    private (double x,double y) PutCalculatedCoordinatesInBag(AnalysisSource analysisSource, AnalysType analysType)
    {
        var calculatedCoordinates = GetCalculatedCoordinates(analysisSource, analysType);
        var x = calculatedCoordinates.x;
        var y = calculatedCoordinates.y;
        var spec = new AnalysisSpec(analysisSource.GetName(), analysisSource.GetUnit(), x, y, analysType);
        _previousSpecs.Add(spec);
        // Returns the values read back from the stored spec rather than the raw pair, so a first
        // call and later cache hits go through the same accessors.
        return (spec.GetStartValue(), spec.GetEndValue());
    }

    private (double x,double y) GetCalculatedCoordinates(AnalysisSource analysisSource, AnalysType analysType)
    {
        switch (analysType)
        {
            case AnalysType.Slope:
                return _templateLifecycle.GetMinMaxSlope(analysisSource);
            case AnalysType.Elevation:
                return analysisSource.GetValueRange();
            default:
                // Any other type yields (0,0), and that pair is still stored and reused.
                return default;
        }
    }

    private (double x, double y,bool taken) TryGetFromTaken(AnalysisSource analysisSource, AnalysType type)
    {
        // Matches on type and on the spec's UniqueId compared with the source's name.
        var foundSpec =
            _previousSpecs.FirstOrDefault(b => b.AnalysType == type && b.UniqueId == analysisSource.GetName());
        if (foundSpec == null)
        {
            return (0,0,false);
        }
        return (foundSpec.GetStartValue(),foundSpec.GetEndValue(),true);
    }

    public void Clear()
    {
        _previousSpecs = null;
    }
}

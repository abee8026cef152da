using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.SelectionProviderNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Gives a line shape a new length: its start stays, its end moves along the line; listeners get
/// the change and the tool is reconfigured after the commit (DirectShapeUpdater's line case).
/// </summary>
internal sealed class LineShapeUpdater : DirectShapeUpdateBase
{
    private readonly IDirectShapeManager _directShapeManager;
    private readonly IToolConfigurator _toolConfigurator;
    private readonly ChangeNotifier _changeNotifier;

    public LineShapeUpdater()
    {
        _directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        _toolConfigurator = ServiceLocator.Get<IToolConfigurator>();
        _changeNotifier = ServiceLocator.Get<ChangeNotifier>();
    }

    public void UpdateShape(DirectShape ds, double length, CurveModifyOptions options)
    {
        var line = _directShapeManager.GetCurve(ds.Id) as Line;
        // A length within the short curve tolerance cannot make a line.
        if (line == null || length <= ds.Document.Application.ShortCurveTolerance)
            return;
        XYZ start = line.GetEndPoint(0);
        Line resized = Line.CreateBound(start, start + line.Direction.Normalize() * length);
        var args = new List<CurvesChangedArgs>();
        using (var transaction = new Transaction(ds.Document))
        {
            transaction.Start("Modify Line");
            args.Add(new CurvesChangedArgs(_directShapeManager.FindElement(new Reference(ds)), line, resized));
            _directShapeManager.UpdateShape(ds, resized);
            transaction.Commit();
        }
        _changeNotifier.RaiseCurvesChanged(args);
        _toolConfigurator.Complete();
    }
}

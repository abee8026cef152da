/*
 * Changes a toposolid's type, shifts its point elevations, and can later put the type back.
 * Execute with an element runs first. Inside one transaction it switches the toposolid to the
 * editor's target type and applies the settings. It then shifts the points by the gap between the
 * target and current offsets, and keeps the toposolid, document and target type id in fields. The
 * parameterless Execute reads those fields, so it must run only after that call.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ToposolidTypeChanger : IEditCommand2
{
    private readonly IElementEditor _elementEditor;
    private readonly FailureContext _failureContext;
    private readonly IPointFactory _pointFactory;
    private ElementId _targetTypeId;
    private Document _document;
    private Toposolid _toposolid;

    public ToposolidTypeChanger(
        IElementEditor elementEditor,
        FailureContext failureContext,
        IPointFactory pointFactory
    )
    {
        _elementEditor = elementEditor;
        _failureContext = failureContext;
        _pointFactory = pointFactory;
    }

    public void Execute(ITopographyElement element, TopographyBuilder builder)
    {
        SetDocument(element);

        var toposolid = _document.GetElement(element.Id) as Toposolid;
        var settings = _elementEditor.GetSettings();

        // The type change is committed before the points are shifted, so the shift runs outside
        // that transaction.
        ChangeType(toposolid, settings);
        ShiftPoints(settings, element);

        _toposolid = toposolid;
    }

    private void SetDocument(ITopographyElement element)
    {
        _document = element.Document;
    }

    private void ShiftPoints(TopoSolidSettings settings, ITopographyElement element)
    {
        var context = new ChangeContext();
        context.Owner = this;

        var targetOffset = settings.GetTargetOffset();
        var currentOffset = settings.GetCurrentOffset();
        context.Delta = targetOffset - currentOffset;

        // Example: a target of 2.5 and a current offset of 1.0 give a Delta of 1.5 and a shift,
        // while a gap below 1e-05 leaves the points untouched.
        if (Math.Abs(context.Delta) < 1e-05)
        {
            return;
        }

        var points = element.GetPoints().Select(context.CreatePoint).ToList();
        var elevations = points.Select(context.GetElevation).ToList();

        element.SetPointElevations(points, elevations);
    }

    private void ChangeType(Toposolid toposolid, TopoSolidSettings settings)
    {
        using (var transaction = new Transaction(_document))
        {
            ((TransactionSetter)_failureContext).Set(transaction);
            transaction.Start(StringResolver.Lookup2(-1193620348));

            _targetTypeId = _elementEditor.GetTargetTypeId();
            toposolid.ChangeTypeId(_elementEditor.GetTargetTypeId());
            settings.ApplyTo(toposolid);

            transaction.Commit();
        }
    }

    /// <summary>
    /// Restores the type of the toposolid kept by the other Execute, then deletes from the document
    /// the element with the kept target type id.
    /// </summary>
    public void Execute()
    {
        _elementEditor.RestoreType(_toposolid);
        _document.Delete(_targetTypeId);
    }

    private sealed partial class ChangeContext
    {
        public ToposolidTypeChanger Owner;
        public double Delta;
    }
}

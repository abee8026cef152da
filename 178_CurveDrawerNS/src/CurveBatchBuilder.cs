using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The picked curve shapes of a move, copy, rotation or alignment with their curves transformed:
/// each shape with its new curve (the elements to delete stay empty: no shape is replaced).
/// </summary>
internal sealed class CurveBatchBuilder
{
    private readonly Document _document;
    private readonly IList<Reference> _references;
    private readonly IDirectShapeManager _directShapeManager;

    public CurveBatchBuilder(Document document, IList<Reference> references)
    {
        _document = document;
        _references = references;
        _directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
    }

    public CurveRecordStore Build(Transform transform)
    {
        var store = new CurveRecordStore();
        foreach (var reference in _references)
        {
            var element = _document.GetElement(reference);
            var curve = _directShapeManager.FindCurve(reference);
            if (element is null || curve is null) continue;
            store.SetPrimary((element, curve.CreateTransformed(transform)));
        }
        return store;
    }

    public CurveRecordStore CollectEnvCurve(Transform transform) => Build(transform);

    public IList<ElementId> GetSourceElementIds() => _references.Select(x => x.ElementId).ToList();
}

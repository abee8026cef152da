using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using ML.Entities.Selection.Edges;
namespace ML.Entities.Selection;

/// <summary>
///     Коллекция связанных друг с другом <see cref="ModelCurve"/>ов и присоединённых к ним plane sketch'ей
/// </summary>
public sealed class ModelCurvesChain
{
    /// <summary>
    ///     Соотносит <see cref="ModelCurve"/> с её пресонифицированными концами <see cref="LinePoint"/>
    /// </summary>
    public IReadOnlyDictionary<ModelCurve, TwoEdges> Graph { get; init; } = null!;

    /// <summary>
    ///     Плоскости эскизов линий цепочки
    /// </summary>
    public IList<SketchPlane> Sketches
        => Graph
                .Select(kvp => kvp.Key.SketchPlane)
                .ToList();

    /// <summary>
    ///     Возвращает линию из коллекции результата <see cref="ModelCurvesChain"/> по индексу
    /// </summary>
    /// <param name="index"></param>
    /// <returns><see cref="ModelCurve"/></returns>
    public ModelCurve GetLine(int index) => Graph.ElementAt(index).Key;
}

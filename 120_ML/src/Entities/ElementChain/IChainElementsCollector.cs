using System.Collections.Generic;

using Autodesk.Revit.DB;
namespace ML.Entities.ElementChain;

/// <summary>
///     <inheritdoc cref="ChainElementsCollector"/>
/// </summary>
public interface IChainElementsCollector
{

    /// <summary>
    ///     Базовый метод, где путём рекурсии собираем все элементы, присоединённые
    /// одни к другим через любые рёбра и возвращаем коллекцию идентификаторов и сам стартовый элемент
    /// </summary>
    /// <param name="startElement"></param>
    /// <returns></returns>
    IEnumerable<ElementId> FindChainedElements(Element startElement);
}

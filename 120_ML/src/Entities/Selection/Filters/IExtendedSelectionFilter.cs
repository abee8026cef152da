using System;

using Autodesk.Revit.UI.Selection;
namespace ML.Entities.Selection.Filters;

/// <summary>
///     Фильтр выбора, сообщающий о выбранном элементе через событие
/// </summary>
public interface IExtendedSelectionFilter : ISelectionFilter
{
    /// <summary>
    ///     Событие выбора элемента фильтром
    /// </summary>
    event EventHandler<ElementSelectionEventArgs> Selected;
}

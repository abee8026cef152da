using System;

using Autodesk.Revit.DB;
namespace ML.Entities.Selection.Filters;

/// <summary>
///     Аргументы события для поднятия <see cref="Element"/>a выбранного через <see cref="IExtendedSelectionFilter"/>
/// </summary>
public sealed class ElementSelectionEventArgs : EventArgs
{
    /// <summary>
    ///     Элемент, выбранный фильтром
    /// </summary>
    public Element? Element { get; set; }
}

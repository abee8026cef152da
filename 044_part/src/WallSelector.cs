/*
 * Determines which walls an editor run works on. It starts from the current selection in a valid
 * document and narrows the resolved elements with three cached filters before casting them to
 * Wall. A single wall is used as is, and several walls go through WallGrouper2. When none qualify,
 * the user is asked to pick walls, which are grouped the same way. The grouper's message goes into
 * SharedValue and the resulting walls into SelectedWalls, which stays empty when nothing
 * qualifies.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Класс получения выделенных стен для запуска редактора
/// </summary>
internal sealed partial class WallSelector
{
    /// <summary>
    /// Доустимый документ
    /// </summary>
    private Document document;

    /// <summary>
    /// Сообщение о результате группировки стен
    /// </summary>
    public string SharedValue = string.Empty;

    /// <summary>
    /// Список для перечисления стен
    /// </summary>
    public List<Wall> SelectedWalls = new List<Wall>();

    /// <summary>
    /// Получатель выделенных стен
    /// </summary>
    /// <param name="document"></param>
    public WallSelector(Document document)
    {
        // For a null or invalid document, the constructor returns with document unset,
        // SelectedWalls empty and SharedValue empty.
        if (!(document?.IsValidObject).GetValueOrDefault())
        {
            return;
        }

        this.document = document;
        // A UIDocument is created around the document to read its current selection. Ids are
        // resolved through GetElement before filtering.
        var walls = new UIDocument(this.document).Selection.GetElementIds().Select(GetElement)
            .Where(FilterCache.IsNotNullFilter ??= FilterCache.Instance.bch)
            .Where(FilterCache.IsWallFilter ??= FilterCache.Instance.bci)
            .Where(FilterCache.IsRailingFilter ??= FilterCache.Instance.bcj)
            .Cast<Wall>().ToList();
        // The extra wall filter runs only when ReentryCount is 2021 or more. If it throws, the
        // unfiltered list is kept.
        if (RevitSession.ReentryCount >= 2021)
        {
            try
            {
                walls = walls.Where(FilterCache.IsSelectableWall ??= FilterCache.Instance.bch).ToList();
            }
            catch
            {
            }
        }

        // A single wall is taken directly without grouping, so SharedValue stays empty in this
        // case.
        if (walls.Count.Equals(1))
        {
            SelectedWalls = new List<Wall>
            {
                walls.First()
            };
        }
        else if (walls.Count > 1)
        {
            // SharedValue can be set even when the grouper yields no walls. SelectedWalls is
            // replaced only when CollectionUtil.mc accepts GroupedWalls.
            var grouper = new WallGrouper2(walls);
            if (!string.IsNullOrEmpty(grouper.StatusMessage))
            {
                SharedValue = grouper.StatusMessage;
            }

            if (CollectionUtil.mc(grouper.GroupedWalls))
            {
                SelectedWalls = grouper.GroupedWalls;
            }
        }
        else
        {
            // With nothing usable preselected, the user picks walls through a wall selection
            // filter with a translated prompt. A failed or empty pick leaves both results
            // unchanged.
            var pickedWalls = new List<Wall>();
            var isPicked = WallPicker.TryPickWalls(document, out pickedWalls, new SelectionFilters.WallSelectionFilter(),
                TranslatorLoader.Translate(StringDecoder.aza(117544722)));
            if (isPicked && CollectionUtil.mc(pickedWalls))
            {
                var grouper = new WallGrouper2(pickedWalls);
                if (!string.IsNullOrEmpty(grouper.StatusMessage))
                {
                    SharedValue = grouper.StatusMessage;
                }

                if (CollectionUtil.mc(grouper.GroupedWalls))
                {
                    SelectedWalls = grouper.GroupedWalls;
                }
            }
        }
    }

    /// <summary>
    /// Преобразовать ID элемента в соотв. Element
    /// </summary>
    /// <param name="id">ID элемента</param>
    /// <returns>Соответствующий Element Revit</returns>
    private Element GetElement(ElementId id)
    {
        // Uses the document stored by the constructor to resolve a selected id. Results may be
        // null and are removed by the first cached filter.
        return document.GetElement(id);
    }

    [Serializable]
    private sealed partial class FilterCache
    {
        /// <summary>
        /// The cached delegates are filled with ??= on first use and shared by every WallSelector
        /// instance.
        /// </summary>
        public static readonly FilterCache Instance = new FilterCache();
        public static Func<Element, bool> IsNotNullFilter;
        public static Func<Element, bool> IsWallFilter;
        public static Func<Element, bool> IsRailingFilter;
        public static Func<Wall, bool> IsSelectableWall;
    }
}

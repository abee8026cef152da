using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Common;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater;

internal static class WallChangeUpdaterHandler
{
    /// <summary>
    /// Ссылка на документ активной задачи. Она нужна везде в этом классе. Поэтому она обобщена.
    /// </summary>
    private static Document doc;

    /// <summary>
    /// Собирает группы стен и связанных с ними семейств по измененным элементам
    /// </summary>
    /// <param name="modifiedIds">ИД измененных элементов.</param>
    internal static void Run(Document document, List<ElementId> modifiedIds, out CuttingManager groups)
    {
        doc = document;
        //стены, в которых был произведен сбой модели
        var damaged = modifiedIds.ToElements(doc).ToWalls();
        // These are the family instances that depend on the changed walls. Without any, groups
        // stays empty and no grouping is done.
        var damagedFis = damaged.SelectMany(i => i.GetDependentElements(new ElementClassFilter(typeof(FamilyInstance))))
            .ToList().Select(doc.GetElement).Cast<FamilyInstance>().ToList();

        //стены, фэмили. в которых был произведен сбой модели
        groups = new CuttingManager();

        if (damagedFis.Count == 0) return;
        //метод, который собирает группы, исходя из того, 
        // какие стены связаны через фэмили
        try
        {
            // Errors during grouping are swallowed, so groups may hold only what was built before
            // the error.
            Utility.GenerateWallInstanceList(groups, doc, damaged);
        }
        catch (Exception ex)
        {
            ex.Message.ToString();
        }
    }
}

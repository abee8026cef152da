/*
 * Builds primary and secondary solids for each wall in the static PendingWalls list, using the
 * static ChangeType, and hands every wall that produced any solid to WallEditorAdvanced within one
 * transaction group. Walls whose solid building throws are skipped; when none yield solids, no
 * transaction group is opened and the document is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Data = WallCastCreator.Data;
using WalEditorAdvanced;

internal sealed class WallEditEventHandler : IExternalEventHandler
{
    public static Data.WallChangeType ChangeType;

    public static List<Wall> PendingWalls = new List<Wall>();

    public static Autodesk.Revit.UI.ExternalEvent ExternalEvent;

    public string GetName() { return "Создание стен"; }

    public void Execute(UIApplication uiApp)
    {
        WallSolidBuilder wal = null;

        List<(Wall, 
            List<Solid>, 
            List<Solid>)> wall_Solids_Spaces_Items = new List<(Wall, List<Solid>, List<Solid>)>();

        foreach (Wall wall in PendingWalls.Where(x => true))
        {
            try
            {
                wal = new WallSolidBuilder(ChangeType, wall);
                // A wall is kept when either solid list has elements; walls with both lists empty
                // are dropped.
                bool isContinue = wal.PrimarySolids.HasElements() || wal.SecondarySolids.HasElements();
                if (isContinue)
                {
                    wall_Solids_Spaces_Items.Add((wal.SourceWall, wal.PrimarySolids, wal.SecondarySolids));
                }
            }
            catch (Exception)
            {
            }
        }

        if (!wall_Solids_Spaces_Items.HasElements()) { return; }

        // Создание фигур для размещения экземпляров
        using (TransactionGroup transaction = new TransactionGroup(uiApp.ActiveUIDocument.Document))
        {
            // Старт
            transaction.Start(Data.LanguageData.Tg_AddWall);

            try
            {
                new WalEditorAdvanced.WallEditorAdvanced(uiApp, wall_Solids_Spaces_Items, true, true, true);
            }
            catch (Exception)
            {
            }

            // Runs even when the editor throws, merging whatever transactions it committed into a
            // single undo entry.
            transaction.Assimilate();
        }
    }
}

/*
 * Finds the wall to work on and highlights chains of connected walls in the open views. The
 * constructor uses a single preselected wall if there is one. Otherwise it collects views, loads
 * the highlight color and lets the user pick a wall inside a transaction group that is rolled back
 * afterward. ApplyHighlight later builds chains from TargetWall and halftones the chain at
 * currentIndex. It first records each wall's original view overrides so they can be put back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using HeightWallChanger.Others;

internal sealed class WallHighlightCommand
{
    private UIApplication uiApp;
    private UIDocument uiDoc;
    private Document doc;
    private SavedViewState savedViewState;
    /// <summary>
    /// Stays Cancelled unless the constructor finds a preselected wall or the pick succeeds.
    /// </summary>
    public LineLayouts.HeightMode Mode = LineLayouts.HeightMode.Cancelled;
    public Wall TargetWall;
    private List<View> views = new List<View>();
    /// <summary>
    /// This is the default highlight color, used when the settings file has no value.
    /// </summary>
    private Color color = new Color(0, 59, 189);
    /// <summary>
    /// Holds the original override for each view and wall pair, recorded the first time the pair is
    /// seen.
    /// </summary>
    private List<(View View, OverrideGraphicSettings Ogs, Wall Wal)> savedOverrides = new List<(View View, OverrideGraphicSettings Ogs, Wall Wal)>();
    public uint currentIndex;
    public List<Wall> selectedWalls = new List<Wall>();
    public List<List<Wall>> wallGroups = new List<List<Wall>>();
    public List<Wall> activeWalls = new List<Wall>();

    public WallHighlightCommand(UIApplication uiapp)
    {
        uiApp = uiapp;
        uiDoc = uiApp.ActiveUIDocument;
        doc = uiDoc.Document;
        if (doc == null)
        {
            return;
        }

        // Exactly one qualifying selected wall short-circuits the constructor. In that case views,
        // color and view state are never loaded.
        var list = (from Element v in uiDoc.Selection.GetElementIds().Select(GetElement)
            where v is Wall
            where v is not FamilyInstance
            where v.Location is LocationCurve
            select v).Cast<Wall>().ToList();
        bool flag = list.Count.Equals(1);
        if (flag)
        {
            activeWalls = new List<Wall> { list.First() };
            Mode = LineLayouts.HeightMode.Preselected;
            return;
        }

        // Collects the printable, non-template views of the open UI windows, keeping one entry per
        // view id.
        views = (from View v in uiDoc.GetOpenUIViews().Select(GetElement)
            where v != null
            where v.CanBePrinted
            group v by v.Id
            into v
            select v.First()
            into v
            where !v.IsTemplate
            select v).ToList();
        LoadColor(new IniFile(uiApp));
        ProgressScope progressScope = new ProgressScope(this);
        progressScope.adq(uiApp);
        TransactionGroup transactionGroup = new TransactionGroup(doc);
        try
        {
            transactionGroup.Start(StringDecoder.aza(117543126));
            bool flag2 = WallPicker.TryPickWall(doc, out Wall pickedWall, new SelectionFilters2.WallSelectionFilter(this), StringDecoder.aza(117542964));
            bool flag3 = flag2;
            if (flag3)
            {
                Mode = LineLayouts.HeightMode.Picked;
            }
            else
            {
                Mode = LineLayouts.HeightMode.Cancelled;
            }

            try
            {
                savedViewState = new SavedViewState();
                savedViewState.mk(uiDoc);
            }
            catch
            {
            }

            // Rolling back discards any document changes made during picking; Mode and the picked
            // wall are kept in this object.
            transactionGroup.RollBack();
        }
        finally
        {
            transactionGroup.Dispose();
        }

        progressScope.adq();
        try
        {
            // This runs after the progress scope call and outside the transaction group. An
            // exception is swallowed.
            savedViewState.mk();
        }
        catch
        {
        }
    }

    private void LoadColor(IniFile ini)
    {
        // Reads a packed integer color from the settings, then splits it into bytes.
        string text = ini.ReadSection(IniFile.SectionsIniFile.Colors, StringDecoder.aza(117542950));
        bool flag = !string.IsNullOrEmpty(text);
        if (flag)
        {
            int num = int.Parse(text.Trim());
            // For example, 65280 gives num2 = 0, num3 = 65280/256 % 256 = 255 and num4 = 0, which
            // yields Color(0, 255, 0). The low byte becomes red and the high byte blue.
            int num2 = num / 65536;
            int num3 = num / 256 % 256;
            int num4 = num % 256;
            color = new Color((byte)num4, (byte)num3, (byte)num2);
        }
    }

    /// <summary>
    /// Requires TargetWall to be set and currentIndex to be a valid index into the chains.
    /// Otherwise the indexer throws.
    /// </summary>
    public void ApplyHighlight()
    {
        var builder = new WallChainBuilder(TargetWall);
        // Flattens all chains and removes duplicate walls by id, so every wall that any chain
        // could highlight gets its original overrides saved.
        var list = (from v in (from v in builder.WallChains.SelectMany(v => v)
                    group v by v.Id)
                select v.First()).ToList();
        SaveOverrides(list);
        wallGroups = builder.WallChains;
        activeWalls = wallGroups[(int)currentIndex];
        Transaction transaction = new Transaction(doc);
        try
        {
            transaction.Start(StringDecoder.aza(117542939));
            // Restoring before applying reverts walls highlighted by a previously chosen chain, so
            // only the current chain stays halftoned.
            RestoreOverrides();
            ViewOverrideTools.ApplyHalftoneOverrides(doc, views, activeWalls.Select(v => (Element)v).ToList(), color);
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }

        ViewOverrideTools.HighlightColor = color;
    }

    /// <summary>
    /// Skips pairs already recorded, so a repeated call never overwrites the original override with
    /// a highlight. Views that reject the query are skipped silently.
    /// </summary>
    private void SaveOverrides(List<Wall> list)
    {
        foreach (var view in views)
        {
            foreach (var wall in list)
            {
                bool flag = savedOverrides.Any(v => v.View.Id == view.Id && v.Wal.Id == wall.Id);
                if (!flag)
                {
                    try
                    {
                        OverrideGraphicSettings elementOverrides = view.GetElementOverrides(((Element)wall).Id);
                        savedOverrides.Add((view, elementOverrides, wall));
                    }
                    catch
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// This changes the document, so it must run inside an open transaction, as ApplyHighlight
    /// does. A failure for one pair does not stop the rest.
    /// </summary>
    public void RestoreOverrides()
    {
        foreach (var tuple in savedOverrides)
        {
            try
            {
                tuple.View.SetElementOverrides(((Element)tuple.Wal).Id, tuple.Ogs);
            }
            catch
            {
            }
        }
    }

    private Element GetElement(ElementId id)
    {
        return doc.GetElement(id);
    }

    /// <summary>
    /// Resolves an open UI view to its View element for the view query in the constructor.
    /// </summary>
    private Element GetElement(UIView v)
    {
        return doc.GetElement(v.ViewId);
    }
}

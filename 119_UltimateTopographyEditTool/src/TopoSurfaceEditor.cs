/*
 * Works out how selected Toposolid and TopographySurface elements would change when a set of
 * points is merged in, then hands the resulting TopographyBuilder records to the filter runner.
 * ApplyToSelection runs every edit inside a transaction group that is rolled back, so only the
 * returned records outlive the preview. Replace mode first commits one duplicate surface per kind,
 * built from the points, and then pairs each selected element with its kind's duplicate. Combine
 * mode adds the points to each element itself. Initialise must run first, since it sets the
 * document and the duplicate cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

using SurfaceKind = UltimateTopographyEditTool.Common.EnumsNS.TopoElemType;
using MergeMode = UltimateTopographyEditTool.Common.EnumsNS.MatchReferenceSurfaceType;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoSurfaceEditor : IPointPicker, IDisposable
{
    private readonly ITopographyBuilder m_topographyBuilder;
    private readonly IElementFilterRunner m_elementFilterRunner;
    private readonly IElementEditor m_elementEditor;
    private readonly IToposolidEditor m_toposolidEditor;
    private readonly ICurveSplitResultProvider m_curveSplitResultProvider;
    /// <summary>
    /// m_segmentManager and m_curveIndex are reconfigured for every element processed, so their
    /// results must be read before the next element is handled.
    /// </summary>
    private readonly ISegmentManager m_segmentManager;
    private readonly FailureContext m_failureContext;
    private readonly ISolidFactory m_slabShapeAdapterFactory;
    private readonly ITopoBordersAnalyser m_topoBordersAnalyser;
    private readonly IRTreeXYZComparer m_rTreeXYZComparer;
    private readonly IOptionsHolder m_optionsHolder;
    private readonly ICurveProvider underlyingTerrainGeometryProvider;
    private readonly ICurveIndex m_curveIndex;

    private Document m_currentDocument;
    private UIApplication m_currentUiApplication;
    /// <summary>
    /// Holds at most one duplicate per surface kind, shared by every selected element of that kind;
    /// a null value records a creation that failed and is not retried.
    /// </summary>
    private Dictionary<SurfaceKind, ITopographyElement> m_duplicatedElementsDictionary;

    public TopoSurfaceEditor(
        ITopographyBuilder p_topographyBuilder,
        IElementFilterRunner p_elementFilterRunner,
        IElementEditor p_elementEditor,
        IToposolidEditor p_toposolidEditor,
        ICurveSplitResultProvider p_curveSplitResultProvider,
        ISegmentManager p_segmentManager,
        FailureContext p_failureContext,
        ISolidFactory p_slabShapeAdapterFactory,
        ITopoBordersAnalyser p_topoBordersAnalyser,
        IRTreeXYZComparer p_rTreeXYZComparer,
        IOptionsHolder p_optionsHolder,
        ICurveProvider p_underlyingTerrainGeometryProvider,
        ICurveIndex p_curveIndex)
    {
        m_topographyBuilder = p_topographyBuilder;
        m_elementFilterRunner = p_elementFilterRunner;
        m_elementEditor = p_elementEditor;
        m_toposolidEditor = p_toposolidEditor;
        m_curveSplitResultProvider = p_curveSplitResultProvider;
        m_segmentManager = p_segmentManager;
        m_failureContext = p_failureContext;
        m_slabShapeAdapterFactory = p_slabShapeAdapterFactory;
        m_topoBordersAnalyser = p_topoBordersAnalyser;
        m_rTreeXYZComparer = p_rTreeXYZComparer;
        m_optionsHolder = p_optionsHolder;
        underlyingTerrainGeometryProvider = p_underlyingTerrainGeometryProvider;
        m_curveIndex = p_curveIndex;
    }

    /// <summary>
    /// Stops when the preview yields no records, so the filter runner is only called with a
    /// non-empty list.
    /// </summary>
    private void ApplyToSelection(IList<ElementId> p_selectedElementIds, IList<XYZ> p_pointsToCutToOrPutFromOrCombineWithSelection, MergeMode p_mergeMode)
    {
        IList<TopographyBuilder> revertedElements = PreviewInTransactionGroup(p_selectedElementIds, p_pointsToCutToOrPutFromOrCombineWithSelection, p_mergeMode);

        if (!revertedElements.Any()) return;

        ApplyResults(revertedElements);
    }

    /// <summary>
    /// Passes the same previewed records first to CanApply and then to CanDelete, both with the
    /// current UI application.
    /// </summary>
    private void ApplyResults(IList<TopographyBuilder> p_revertedElements)
    {
        m_elementFilterRunner.CanApply(m_currentUiApplication, p_revertedElements);
        m_elementFilterRunner.CanDelete(m_currentUiApplication, p_revertedElements);
    }

    /// <summary>
    /// The group wraps every transaction the chosen mode commits, including duplicate creation in
    /// DuplicateElements, and rolls them all back once the records are built. The finally block
    /// disposes the group even when collection throws before RollBack.
    /// </summary>
    private IList<TopographyBuilder> PreviewInTransactionGroup(IList<ElementId> p_selectedElementIds, IList<XYZ> p_pointsToCutToOrPutFromOrCombineWithSelection, MergeMode p_mergeMode)
    {
        TransactionGroup innerFeaturesPreviewTransactionGroup = new TransactionGroup(m_currentDocument);

        try
        {
            innerFeaturesPreviewTransactionGroup.Start("Inner features preview transaction group");
            innerFeaturesPreviewTransactionGroup.IsFailureHandlingForcedModal = false;

            IList<TopographyBuilder> innerFeaturesPreview = CollectModifications(p_selectedElementIds, p_pointsToCutToOrPutFromOrCombineWithSelection, p_mergeMode);

            innerFeaturesPreviewTransactionGroup.RollBack();

            return innerFeaturesPreview;
        }
        finally
        {
            innerFeaturesPreviewTransactionGroup.Dispose();
        }
    }

    /// <summary>
    /// Chooses the edit path from the merge mode; any value other than Replace or Combine throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private IList<TopographyBuilder> CollectModifications(IList<ElementId> p_elementIds, IList<XYZ> p_pointsToCutToOrPutFromOrCombineWithSelection, MergeMode p_mergeMode)
    {
        switch (p_mergeMode)
        {
            case MergeMode.Replace:

                return ReplaceSelection(p_elementIds, p_pointsToCutToOrPutFromOrCombineWithSelection);

            case MergeMode.Combine:

                return CombineWithSelection(p_elementIds, p_pointsToCutToOrPutFromOrCombineWithSelection);

            default:

                throw new ArgumentOutOfRangeException(nameof(p_mergeMode),
                                            p_mergeMode, null);
        }
    }

    /// <summary>
    /// Splits the ids into TopographySurface elements and everything else. Except also collapses
    /// duplicate ids, so [A (surface), B, B] becomes [A] and [B]. Terrain records are built first,
    /// outside any inner transaction, and come first in the result.
    /// </summary>
    private IList<TopographyBuilder> CombineWithSelection(IList<ElementId> p_elementIds, IList<XYZ> p_pointsToCutToOrPutFromOrCombineWithSelection)
    {
        List<ElementId>  terrainElementIds = p_elementIds.Where(IsElementTopographySurface).ToList();
        List<ElementId> nonTerrainElementIds = p_elementIds.Except(terrainElementIds).ToList();

        return Enumerable.Concat(CollectTerrainModifications(terrainElementIds, p_pointsToCutToOrPutFromOrCombineWithSelection),
            CollectNonTerrainModifications(nonTerrainElementIds, p_pointsToCutToOrPutFromOrCombineWithSelection)).ToList();
    }

    /// <summary>
    /// Edits non-surface elements inside one transaction that is rolled back, so the edits never
    /// stay in the document; the records are gathered into a list before the rollback. The options
    /// holder is hidden while this runs, and its options are saved afterwards.
    /// </summary>
    private IEnumerable<TopographyBuilder> CollectNonTerrainModifications(List<ElementId> p_nonTerrainElementIds, IList<XYZ> p_pointsToCutToOrPutFromOrCombineWithSelection)
    {
        Transaction innerTransaction = new Transaction(m_currentDocument);

        try
        {
            m_optionsHolder.SetHidden(true);

            innerTransaction.Start(".Inner transaction");

            m_failureContext.Set(innerTransaction);

            // Elements that yield no editable surface come back null and are dropped.
            List<TopographyBuilder> innerTransactionModifications =
                p_nonTerrainElementIds.Select(p_tselectedElementId => AddPointsToElement(p_tselectedElementId, p_pointsToCutToOrPutFromOrCombineWithSelection)).Where(p_geometryModification => p_geometryModification != null).ToList();

            innerTransaction.RollBack();

            m_optionsHolder.SetHidden(false);

            m_optionsHolder.SaveOptions();

            return innerTransactionModifications;
        }
        finally
        {
            innerTransaction.Dispose();
        }
    }

    /// <summary>
    /// Runs AddPointsToElement on each TopographySurface id without an enclosing transaction;
    /// GetTopographyElement opens its own when the document is not modifiable. Null results are
    /// dropped.
    /// </summary>
    private IList<TopographyBuilder> CollectTerrainModifications(List<ElementId> p_terrainElementIds, IList<XYZ> p_pointsToCutToOrPutFromOrCombineWithSelection)
    {
        return p_terrainElementIds.Select(p_tselectedElementId => AddPointsToElement(p_tselectedElementId, p_pointsToCutToOrPutFromOrCombineWithSelection)).Where(p_geometryModification => p_geometryModification != null).ToList();
    }

    /// <summary>
    /// True only for TopographySurface elements; a missing element or a Toposolid gives false.
    /// </summary>
    private bool IsElementTopographySurface(ElementId p_elementId)
    {
        return m_currentDocument.GetElement(p_elementId) is TopographySurface;
    }

    /// <summary>
    /// Builds one Combine-mode record: it loads the element as an editable surface, adds the
    /// reduced point list and bundles the result with its pre-edit borders, segment points and
    /// indexed footprint curves. Returns null when the element has no editable or valid surface.
    /// </summary>
    private TopographyBuilder AddPointsToElement(ElementId p_tselectedElementId, IList<XYZ> p_pointsToInclude)
    {
        // Only non-surface elements are prepared for editing and regenerated after the points are
        // added; TopographySurface elements skip both steps.
        if (!IsElementTopographySurface(p_tselectedElementId))
            m_elementEditor.PrepareForEdit(p_tselectedElementId);

        ITopographyElement editableTerrainElement = GetTopographyElement(p_tselectedElementId);

        if (editableTerrainElement == null || !editableTerrainElement.HasValidSurface())
        {
            return null;
        }

        // Configured with false here, whereas the Replace path passes true.
        m_segmentManager.Configure(editableTerrainElement, false);
        IList<Curve> terrainFootprintCurves = underlyingTerrainGeometryProvider.GetCurves(m_currentDocument, p_tselectedElementId);
        m_curveIndex.GetItems(terrainFootprintCurves);

        // The comparer reduces the point list with a 1e-05 tolerance before the points are added.
        IList<XYZ> uniquePointsToInclude = m_rTreeXYZComparer.InitialiseAndDistinct(p_pointsToInclude, 1e-05, true);
        editableTerrainElement.AddPoints(uniquePointsToInclude);

        IList<Curve> preEditBorders = GetPreEditBorders(p_tselectedElementId);

        if (!IsElementTopographySurface(p_tselectedElementId))
            m_currentDocument.Regenerate();

        // Segment points and indexed items are read now, because the next element reconfigures the
        // same shared segment manager and curve index.
        return new TopographyBuilder(editableTerrainElement, p_tselectedElementId, preEditBorders, m_segmentManager.GetSegmentPoints(), m_curveIndex.GetIndexedItems());
    }

    /// <summary>
    /// Opens a transaction only when none is already open. Inside the rolled-back non-surface
    /// transaction it reuses that one, while on the Combine terrain path it commits its own, which
    /// the enclosing group still undoes.
    /// </summary>
    private ITopographyElement GetTopographyElement(ElementId p_tselectedElementId)
    {
        Transaction transaction = new Transaction(m_currentDocument);

        try
        {
            bool isTransactionNeeded = !m_currentDocument.IsModifiable;

            if (isTransactionNeeded)
            {
                transaction.Start(".Topography element transaction.");
                m_failureContext.Set(transaction);
            }

            ITopographyElement topographyElement = m_topographyBuilder.GetGeometry(m_currentDocument, p_tselectedElementId);

            if (isTransactionNeeded)
            {
                transaction.Commit();
            }

            return topographyElement;
        }
        finally
        {
            transaction.Dispose();
        }
    }

    /// <summary>
    /// Commits the duplicates first so they exist in the document, then builds one record per
    /// selected element inside a transaction that is rolled back. Elements with no usable duplicate
    /// are dropped.
    /// </summary>
    private IList<TopographyBuilder> ReplaceSelection(IList<ElementId> p_selectedElementIds, IList<XYZ> p_pointsToCutToOrPutFromOrCombineWithSelection)
    {
        DuplicateElements(p_selectedElementIds, p_pointsToCutToOrPutFromOrCombineWithSelection);

        Transaction transaction = new Transaction(m_currentDocument);

        try
        {
            m_optionsHolder.SetHidden(true);

            m_failureContext.Set(transaction);

            transaction.Start(".1Inner transaction.");

            List<TopographyBuilder> innerTransactionModifications =
                p_selectedElementIds.Select(CreateReplacement).Where(p_geometryModification => p_geometryModification != null).ToList();

            transaction.RollBack();

            m_optionsHolder.SetHidden(false);

            m_optionsHolder.SaveOptions();

            return innerTransactionModifications;
        }
        finally
        {
            transaction.Dispose();
        }
    }

    /// <summary>
    /// Creates at most one duplicate per surface kind: the first selected element of each kind
    /// decides it and later ones reuse the cached value. For example, two Toposolids and one
    /// TopographySurface give at most two duplicates. Invalid kinds are skipped.
    /// </summary>
    private void DuplicateElements(IList<ElementId> p_selectedElementIds, IList<XYZ> p_pointsToCutToOrPutFromOrCombineWithSelection)
    {
        Transaction transaction = new Transaction(m_currentDocument);

        try
        {
            m_failureContext.Set(transaction);

            transaction.Start(".1Inner transaction.");

            foreach (ElementId p_selectedElementId in p_selectedElementIds)
            {
                SurfaceKind documentElementType = GetSurfaceKind(p_selectedElementId);

                if (!documentElementType.Equals(SurfaceKind.Invalid))
                {
                    GetOrCreateDuplicate(p_selectedElementId, documentElementType, p_pointsToCutToOrPutFromOrCombineWithSelection);
                }
            }

            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }

        // Checked after the commit: if a Toposolid entry exists, even a null one, and the failure
        // context reports a slab shape editor failure, the Toposolid duplicate is rebuilt from the
        // points.
        if (m_duplicatedElementsDictionary.ContainsKey(SurfaceKind.Toposolid) && m_failureContext.IsSlabShapeEditorFailed)
        {
            RecreateToposolid(p_pointsToCutToOrPutFromOrCombineWithSelection);
        }
    }

    /// <summary>
    /// Builds a fresh Toposolid from the reduced points in a committed transaction and replaces the
    /// cached Toposolid entry. If the failure flag is still set after the commit, the entry becomes
    /// null and CreateReplacement skips Toposolid elements.
    /// </summary>
    private void RecreateToposolid(IList<XYZ> p_pointsToInclude)
    {
        Transaction editSubelementTransaction = new Transaction(m_currentDocument);

        try
        {
            m_failureContext.Set(editSubelementTransaction);
            editSubelementTransaction.Start(".Edit slab shape of undecorated subelement transaction.");

            IList<XYZ> uniquePointsToInclude = m_rTreeXYZComparer.InitialiseAndDistinct(p_pointsToInclude, 1e-05, true);
            Toposolid undecoratedTerrain = m_toposolidEditor.BuildToposolid(uniquePointsToInclude);
            editSubelementTransaction.Commit();

            ITopographyElement editOfUndecoratedTerrain;

            if (m_failureContext.IsSlabShapeEditorFailed)
                editOfUndecoratedTerrain = null;
            else
                editOfUndecoratedTerrain = m_slabShapeAdapterFactory.CreateSolid(m_currentDocument, undecoratedTerrain, true);

            m_duplicatedElementsDictionary[SurfaceKind.Toposolid] = editOfUndecoratedTerrain;
        }
        finally
        {
            editSubelementTransaction.Dispose();
        }
    }

    /// <summary>
    /// Pairs a selected element with the cached duplicate of its kind, and returns null for an
    /// invalid kind or when that duplicate is missing or null. Every element of one kind therefore
    /// gets the same edited surface, each with its own borders and footprint curves.
    /// </summary>
    private TopographyBuilder CreateReplacement(ElementId p_tselectedElementId)
    {
        SurfaceKind documentElementType = GetSurfaceKind(p_tselectedElementId);

        if (documentElementType.Equals(SurfaceKind.Invalid))
        {
            return null;
        }

        if (!m_duplicatedElementsDictionary.ContainsKey(documentElementType))
        {
            return null;
        }

        ITopographyElement editableTerrainElement = m_duplicatedElementsDictionary[documentElementType];

        if (editableTerrainElement is null)
        {
            return null;
        }

        m_segmentManager.Configure(editableTerrainElement, true);
        IList<Curve> terrainFootprintCurves = underlyingTerrainGeometryProvider.GetCurves(m_currentDocument, p_tselectedElementId);
        m_curveIndex.GetItems(terrainFootprintCurves);

        IList<Curve>  preEditBorders = GetPreEditBorders(p_tselectedElementId);

        // Toposolid borders are shifted vertically, while TopographySurface elements whose split
        // borders are empty fall back to the borders analyser.
        if (documentElementType.Equals(SurfaceKind.Toposolid))
        {
            preEditBorders = OffsetToposolidBorders(p_tselectedElementId, preEditBorders);
        }

        if (documentElementType.Equals(SurfaceKind.TopographySurface))
        {
            if (!preEditBorders.Any())
            {
                preEditBorders = GetTopographyBorders(p_tselectedElementId);
            }
        }

        // Replace records carry an empty segment point list, unlike Combine records.
        return new TopographyBuilder(editableTerrainElement, p_tselectedElementId, preEditBorders, new List<XYZ>(), m_curveIndex.GetIndexedItems());
    }

    /// <summary>
    /// Moves the borders vertically so the first tessellated point of the first border lands at
    /// level elevation plus height offset. Example: a first point at Z 10, level 100 and offset 2
    /// give a translation of 100 + 2 - 10 = 92. Non-Toposolid elements and empty border lists come
    /// back unchanged, and a missing level, parameter or point counts as 0.
    /// </summary>
    private IList<Curve> OffsetToposolidBorders(ElementId p_tselectedElementId, IList<Curve> preEditBorders)
    {
        Toposolid decoratedTerrain = m_currentDocument.GetElement(p_tselectedElementId) as Toposolid;

        if (decoratedTerrain is null)
        {
            return preEditBorders;
        }
        if(!preEditBorders.Any())
        {
            return preEditBorders;
        }

        double lelevationalOffst =
            preEditBorders.FirstOrDefault()?.Tessellate()?.FirstOrDefault()?.Z ?? 0d;

        double levelLevel = (m_currentDocument.GetElement(decoratedTerrain.LevelId) as Level)?.ProjectElevation ?? 0d;

        double offset = decoratedTerrain.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTOFFSET_PARAM)?.AsDouble() ?? 0d;

        Transform offsettingRange =
            Transform.CreateTranslation(new XYZ(0, 0, levelLevel + offset - lelevationalOffst));


        return preEditBorders.Select(p_border => p_border.CreateTransformed(offsettingRange)).ToList();
    }

    /// <summary>
    /// Flattens the analyser's nested border groups into one curve list; Cast throws
    /// InvalidCastException if an item isn't a Curve. A non-TopographySurface id gives an empty
    /// list.
    /// </summary>
    private IList<Curve> GetTopographyBorders(ElementId p_tselectedElementId)
    {
        TopographySurface topography = m_currentDocument.GetElement(p_tselectedElementId) as TopographySurface;

        if (topography is null)
        {
            return new List<Curve>();
        }

        return m_topoBordersAnalyser.GetBorders(topography).SelectMany(p_elementOut => p_elementOut).Cast<Curve>().ToList();
    }

    /// <summary>
    /// Only the first item of the split result is used.
    /// </summary>
    private IList<Curve> GetPreEditBorders(ElementId p_tselectedElementId)
    {
        var preEditBorders = m_curveSplitResultProvider.SplitCurves(m_currentDocument, p_tselectedElementId).Item1;
        return preEditBorders;
    }

    /// <summary>
    /// Returns the cached duplicate for the kind when present, including a cached null, so a failed
    /// creation is not retried for later elements of that kind.
    /// </summary>
    private ITopographyElement GetOrCreateDuplicate(ElementId p_tselectedElementId, SurfaceKind p_documentElementType, IList<XYZ> p_pointsToCutToOrPutFromOrCombineWithSelection)
    {
        if (m_duplicatedElementsDictionary.ContainsKey(p_documentElementType))
        {
            return m_duplicatedElementsDictionary[p_documentElementType];
        }

        ITopographyElement newEditDuplicate = CreateDuplicate(p_tselectedElementId, p_documentElementType,
            p_pointsToCutToOrPutFromOrCombineWithSelection);

        // Regeneration follows only a successful duplicate of a non-surface source.
        if (!(newEditDuplicate is null))
        {
            if (!IsElementTopographySurface(p_tselectedElementId))
                m_currentDocument.Regenerate();
        }

        m_duplicatedElementsDictionary[p_documentElementType] = newEditDuplicate;

        return newEditDuplicate;
    }

    /// <summary>
    /// Kinds other than TopographySurface and Toposolid give null.
    /// </summary>
    private ITopographyElement CreateDuplicate(ElementId p_tselectedElementId, SurfaceKind p_documentElementType,
        IList<XYZ> p_pointsToCutToOrPutFromOrCombineWithSelection)
    {
        switch (p_documentElementType)
        {
            case SurfaceKind.TopographySurface:

                return DuplicateTopographySurface(p_pointsToCutToOrPutFromOrCombineWithSelection);

            case SurfaceKind.Toposolid:

                return DuplicateToposolid(p_tselectedElementId, p_pointsToCutToOrPutFromOrCombineWithSelection);

            default:

                return null;
        }
    }

    /// <summary>
    /// Prepares the source element for editing and creates a new Toposolid from the reduced points
    /// with no boundary loops. It then wraps the Toposolid as an editable element and configures
    /// the shared segment manager and curve index with the source's footprint curves. Returns null
    /// when creation yields no Toposolid.
    /// </summary>
    private ITopographyElement DuplicateToposolid(ElementId p_tselectedElementId, IList<XYZ> p_pointsToInclude)
    {
        if (!IsElementTopographySurface(p_tselectedElementId))
            m_elementEditor.PrepareForEdit(p_tselectedElementId);

        IList<XYZ> uniquePointsToInclude = m_rTreeXYZComparer.InitialiseAndDistinct(p_pointsToInclude, 1e-05, true);

        Toposolid duplicatedTerrainElement = 
            m_toposolidEditor.CreateToposolidFromPoints(
                m_currentDocument,
                uniquePointsToInclude, 
                new List<CurveLoop>());

        if (duplicatedTerrainElement is null)
        {
            return null;
        }

        ITopographyElement editableTerrainElement = m_slabShapeAdapterFactory.CreateSolid(m_currentDocument, duplicatedTerrainElement, true);
        m_segmentManager.Configure(editableTerrainElement, true);

        IList<Curve> footprintCurves = underlyingTerrainGeometryProvider.GetCurves(m_currentDocument, p_tselectedElementId);
        m_curveIndex.GetItems(footprintCurves);
        
        return editableTerrainElement;
    }

    /// <summary>
    /// Any exception from point reduction, creation or wrapping yields null, which
    /// GetOrCreateDuplicate then caches for the TopographySurface kind.
    /// </summary>
    private ITopographyElement DuplicateTopographySurface(IList<XYZ> p_pointsToInclude)
    {
        try
        {
            IList<XYZ> uniquePointsToInclude = m_rTreeXYZComparer.InitialiseAndDistinct(p_pointsToInclude, 1e-05, true);

            TopographySurface duplicatedTerrainElement = TopographySurface.Create(m_currentDocument,
                uniquePointsToInclude);
             
            return new TopographySurfaceModel(m_currentDocument, duplicatedTerrainElement);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Toposolid is tested before TopographySurface; anything else, including a missing element, is
    /// Invalid.
    /// </summary>
    private SurfaceKind GetSurfaceKind(ElementId p_elementId)
    {
        Element documentElement = m_currentDocument.GetElement(p_elementId);

        if (documentElement is Toposolid)
            return SurfaceKind.Toposolid;

        if (documentElement is TopographySurface)
            return SurfaceKind.TopographySurface;

        return SurfaceKind.Invalid;
    }

    /// <summary>
    /// Takes the document from the active UI document and starts an empty duplicate cache, so
    /// duplicates from an earlier run aren't reused.
    /// </summary>
    private void Initialise(UIApplication p_currentUiApplication)
    {
        m_currentUiApplication = p_currentUiApplication;
        m_currentDocument = p_currentUiApplication.ActiveUIDocument.Document;
        m_duplicatedElementsDictionary = new Dictionary<SurfaceKind, ITopographyElement>();
    }

    /// <summary>
    /// Only replaces the duplicate cache with an empty one; this method does nothing to elements
    /// already created in the document.
    /// </summary>
    public void Dispose()
    {
        m_duplicatedElementsDictionary = new Dictionary<SurfaceKind, ITopographyElement>();
    }
}

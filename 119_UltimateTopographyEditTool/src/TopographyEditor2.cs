/*
 * Replaces topography elements with new ones built from TopographyBuilder objects, carrying the
 * old elements' data across. CanApply resolves reference elements for the builders' host ids and
 * hands that result to every builder. CanDelete then works inside one transaction group: for each
 * builder it moves stored data off the host, creates the replacement, may rebuild or reset its
 * shape, copies data across and deletes the host. After the loop it saves artifacts, runs per-kind
 * actions and touches each new element. Both public methods call Initialize first because every
 * helper reads the cached document and application.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.DataCopierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopographyEditor2 : IElementFilterRunner
{
    /// <summary>
    /// Built-in parameter held as a raw enum value; TouchHeightOffset reads and rewrites it on
    /// toposolids.
    /// </summary>
    private const BuiltInParameter HeightOffsetParameter = (BuiltInParameter)(-1155255);

    private readonly IDataCopier3 _dataCopier;
    private readonly IToolViewController _toolViewController;
    private readonly ISettingsStore _settingsStore;
    private readonly IArtifactStore _artifactStore;
    private readonly IElementEditor _elementEditor;
    private readonly IActionRunner _actionRunner;
    private readonly IViewController _viewController;
    private readonly IElementSettingsAccessor _settingsAccessor;
    private readonly IFinalizer _finalizer;
    private readonly IDataCopierFactory _copierFactory;
    private readonly IToolContext _toolContext;
    private readonly IElementResolver _elementResolver;
    private readonly ISolidBuilder _solidBuilder;
    private readonly IAppLifecycle _appLifecycle;
    /// <summary>
    /// Assigned by Initialize on each public call; helpers used before that would see null.
    /// </summary>
    private Document _document;
    private UIApplication _uiApplication;

    public TopographyEditor2(
        IDataCopier3 dataCopier,
        IToolViewController toolViewController,
        ISettingsStore settingsStore,
        IArtifactStore artifactStore,
        IElementEditor elementEditor,
        IActionRunner actionRunner,
        IViewController viewController,
        IElementSettingsAccessor settingsAccessor,
        IFinalizer finalizer,
        IDataCopierFactory copierFactory,
        IToolContext toolContext,
        IElementResolver elementResolver,
        ISolidBuilder solidBuilder,
        IAppLifecycle appLifecycle)
    {
        _dataCopier = dataCopier;
        _toolViewController = toolViewController;
        _settingsStore = settingsStore;
        _artifactStore = artifactStore;
        _elementEditor = elementEditor;
        _actionRunner = actionRunner;
        _viewController = viewController;
        _settingsAccessor = settingsAccessor;
        _finalizer = finalizer;
        _copierFactory = copierFactory;
        _toolContext = toolContext;
        _elementResolver = elementResolver;
        _solidBuilder = solidBuilder;
        _appLifecycle = appLifecycle;
    }

    /// <summary>
    /// Returns true only after a cancelled solid check, once everything has been rolled back; a
    /// failed check and a completed run both return false.
    /// </summary>
    public bool CanDelete(UIApplication uiApplication, IList<TopographyBuilder> builders)
    {
        Initialize(uiApplication);

        // When no non-null builder has geometry, no transaction is opened at all.
        if (!NeedsEdit(builders))
        {
            return HandleNothingToEdit();
        }

        // Null entries are dropped here; the geometry check has already skipped them.
        var selectedBuilders = builders.Where(b => b != null).ToList();

        // Kinds are read after ApplyKindChanges, so they see whatever that call set.
        ApplyKindChanges(selectedBuilders);
        var surfaceKinds = GetSurfaceKinds(selectedBuilders);
        RefreshBuilders(selectedBuilders);

        using (var transactionGroup = new TransactionGroup(_document))
        {
            // Set before Start; with forced modal handling off, failures raised by the inner
            // transactions are not forced into modal dialogs.
            DisableModalFailureHandling(transactionGroup);
            transactionGroup.Start(Data.GetMainTransactionName());

            var createdIds = new List<ElementId>();

            foreach (var builder in selectedBuilders)
            {
                // Per builder: storages move off the host, the host is prepared (individual match
                // only), the replacement is created, its shape is checked, then data is
                // transferred. A builder whose creation fails gives InvalidElementId, so it is not
                // collected, CheckSolid returns None, and the transfer skips copying and deletion.
                MoveStoragesFrom(builder.GetHostId());

                if (IsIndividualMatch())
                {
                    PrepareHost(builder);
                }

                var createdId = CreateReplacement(builder);

                if (!createdId.Equals(ElementId.InvalidElementId))
                {
                    createdIds.Add(createdId);
                }

                // Cancelled and Failed roll back the whole group, undoing the committed
                // transactions of every builder handled so far, not only this one.
                switch (CheckSolid(createdId, builder))
                {
                    case ContextInfo.Cancelled:
                        transactionGroup.RollBack();
                        return true;
                    case ContextInfo.Failed:
                        transactionGroup.RollBack();
                        return false;
                    // RebuildRequired resets the new toposolid's slab shape, then processing
                    // continues.
                    case ContextInfo.RebuildRequired:
                        ResetSlabShape(createdId);
                        break;
                }

                TransferToReplacement(createdId, builder.GetHostId(), builder.GetKind());
            }

            FinishEditing();

            if (surfaceKinds.Any())
            {
                RunSurfaceActions(surfaceKinds);
            }

            RefreshElements(createdIds);

            // Assimilate merges all committed inner transactions into one undo step.
            transactionGroup.Assimilate();
        }

        return false;
    }

    private void ResetSlabShape(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        // Ids that do not resolve to a toposolid are ignored.
        var toposolid = _document.GetElement(elementId) as Toposolid;

        if (toposolid == null)
        {
            return;
        }

        using (var transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193607176));

            using (var editor = toposolid.GetSlabShapeEditor())
            {
                // A disabled editor is enabled and the document regenerated before the reset is
                // called.
                if (!editor.IsEnabled)
                {
                    editor.Enable();
                    _document.Regenerate();
                }

                editor.ResetSlabShape();
            }

            transaction.Commit();
        }
    }

    /// <summary>
    /// Returns None in individual match mode, for an invalid id, or when the shape shows no
    /// changes; only otherwise does the solid builder decide the outcome.
    /// </summary>
    private ContextInfo CheckSolid(ElementId elementId, TopographyBuilder builder)
    {
        if (_toolContext.GetReferenceMatchMode() == ReferenceMatchMode.MatchReferenceSurfaceIndividualy)
        {
            return ContextInfo.None;
        }

        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return ContextInfo.None;
        }

        if (!RequiresRebuild(elementId, builder))
        {
            return ContextInfo.None;
        }

        return _solidBuilder.BuildSolid(_document);
    }

    private bool RequiresRebuild(ElementId elementId, TopographyBuilder builder)
    {
        var toposolid = _document.GetElement(elementId) as Toposolid;

        if (toposolid == null)
        {
            return false;
        }

        // The probe transaction is always rolled back, so anything HasShapeChanges alters while
        // checking is discarded and only the bool survives.
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193619539));
            var result = HasShapeChanges(toposolid, builder);
            transaction.RollBack();
            return result;
        }
    }

    private bool NeedsEdit(IList<TopographyBuilder> builders)
    {
        // Null builders are skipped.
        return builders.Any(b => b != null && b.HasAnyGeometry());
    }

    /// <summary>
    /// Returns false only when resolution is cancelled; true when no builder has surface points, or
    /// after every edit is applied.
    /// </summary>
    public bool CanApply(UIApplication uiApplication, IList<TopographyBuilder> builders)
    {
        Initialize(uiApplication);

        // Builders with a null point list are dropped; every remaining pair receives the same
        // resolve result.
        var pairs = builders
            .Select(b => (Builder: b, Points: b.GetSurfacePoints()))
            .Where(p => p.Points != null)
            .ToList();

        if (CollectionHelper.IsNullOrEmpty(pairs))
        {
            return true;
        }

        // Invalid host ids are left out of the resolve list, but their builders still get
        // ApplyEdit below.
        var result = _elementResolver.ResolveElements(
            _toolContext.GetReferenceMatchMode(),
            _document,
            pairs
                .Select(p => p.Builder.GetHostId())
                .Where(id => id != ElementId.InvalidElementId)
                .ToList());

        if (result.Equals(BuildResult.Cancelled))
        {
            return false;
        }

        foreach (var pair in pairs)
        {
            pair.Builder.ApplyEdit(result, pair.Points);
        }

        return true;
    }

    /// <summary>
    /// Runs only in individual match mode, before the replacement is created.
    /// </summary>
    private void PrepareHost(TopographyBuilder builder)
    {
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193607262));
            _elementEditor.Prepare(builder.GetHostId());
            transaction.Commit();
        }
    }

    private bool IsIndividualMatch()
    {
        return _toolContext.GetReferenceMatchMode() == ReferenceMatchMode.MatchReferenceSurfaceIndividualy;
    }

    private void RefreshElements(List<ElementId> elementIds)
    {
        using (var transaction = new Transaction(_document))
        {
            // The Toposolid accessor is applied to the transaction before Start, whatever kinds
            // the builders had.
            _settingsAccessor.CreateAccessor(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid).Set(transaction);
            transaction.Start(StringResolver.Lookup2(-1193607285));

            foreach (var elementId in elementIds)
            {
                Regenerate(elementId);
            }

            transaction.Commit();
        }
    }

    private void FinishEditing()
    {
        // Releases the element editor and saves the session's artifacts, committed together.
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193607279));
            ReleaseEditor();
            SaveArtifacts();
            transaction.Commit();
        }
    }

    private void RefreshBuilders(IList<TopographyBuilder> builders)
    {
        foreach (var builder in builders)
        {
            builder.RefreshState();
        }
    }

    private void RunSurfaceActions(IList<UltimateTopographyEditTool.Common.EnumsNS.TopoElemType> surfaceKinds)
    {
        // The view is shown first. The kinds list keeps duplicates, so two toposolid builders run
        // the Toposolid action twice.
        _viewController.ShowViewByName(_document, Data.GetMainTransactionName());

        using (var transaction = new Transaction(_document))
        {
            var options = transaction.GetFailureHandlingOptions();
            options.SetForcedModalHandling(false);
            transaction.SetFailureHandlingOptions(options);
            transaction.Start(StringResolver.Lookup2(-1193622779));

            foreach (var surfaceKind in surfaceKinds)
            {
                _actionRunner.RunWithArgs(_document, surfaceKind);
            }

            transaction.Commit();
        }
    }

    private void ApplyKindChanges(IList<TopographyBuilder> builders)
    {
        foreach (var builder in builders)
        {
            builder.ApplyKindChanges();
        }
    }

    private ElementId CreateReplacement(TopographyBuilder builder)
    {
        // The creation runs in its own group, so a failed attempt leaves nothing behind once
        // rolled back.
        using (var transactionGroup = new TransactionGroup(_document))
        {
            transactionGroup.Start(StringResolver.Lookup2(-1193607579));

            var createdId = CreateElement(builder);

            if (!IsValid(createdId))
            {
                // The finalizer runs on failure only outside individual match mode, before the
                // rollback.
                if (_toolContext.GetReferenceMatchMode() != ReferenceMatchMode.MatchReferenceSurfaceIndividualy)
                {
                    _finalizer.Finish();
                }

                transactionGroup.RollBack();
                return ElementId.InvalidElementId;
            }

            transactionGroup.Assimilate();
            return createdId;
        }
    }

    private ContextInfo BuildSolid()
    {
        return _solidBuilder.BuildSolid(_document);
    }

    private ElementId CreateElement(TopographyBuilder builder)
    {
        // Without geometry no resolver is created.
        if (!builder.HasAnyGeometry())
        {
            return ElementId.InvalidElementId;
        }

        return _copierFactory.CreateResolver(builder.GetKind()).CreateElement(_uiApplication, builder);
    }

    private bool IsValid(ElementId elementId)
    {
        return elementId != null && !elementId.Equals(ElementId.InvalidElementId);
    }

    private void DisableModalFailureHandling(TransactionGroup transactionGroup)
    {
        transactionGroup.IsFailureHandlingForcedModal = false;
    }

    private bool IsSurfaceEdit(bool isEdit, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType surfaceKind)
    {
        return isEdit && surfaceKind == UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface;
    }

    private IList<UltimateTopographyEditTool.Common.EnumsNS.TopoElemType> GetSurfaceKinds(IList<TopographyBuilder> builders)
    {
        // Invalid kinds are dropped and duplicates kept, one entry per builder.
        return builders
            .Where(b => b.GetKind() != UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Invalid)
            .Select(b => b.GetKind())
            .ToList();
    }

    private UltimateTopographyEditTool.Common.EnumsNS.TopoElemType GetKind(TopographyBuilder builder)
    {
        return builder.GetKind();
    }

    private void Initialize(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
        _document = uiApplication.ActiveUIDocument.Document;
        _appLifecycle.OnStart(uiApplication);
    }

    private void MoveStoragesFrom(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        using (var transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193607568));
            // Storages are moved using copy settings built with the Invalid kind.
            _dataCopier.MoveStorages(_document.GetElement(elementId), CopySettings.Create(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Invalid));
            transaction.Commit();
        }
    }

    private void TransferToReplacement(ElementId createdId, ElementId hostId, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType surfaceKind)
    {
        using (var transaction = new Transaction(_document))
        {
            // Settings follow the builder's kind and are applied before Start.
            ApplySettings(transaction, surfaceKind);
            transaction.Start(StringResolver.Lookup2(-1193607587));
            // Copying must precede DeleteHost, because the host element has to exist to be read.
            CopyData(hostId, createdId);
            DeleteHost(createdId, hostId);
            CompleteIfNeeded(hostId);
            transaction.Commit();
        }
    }

    private void ApplySettings(Transaction transaction, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType surfaceKind)
    {
        _settingsAccessor.CreateAccessor(surfaceKind).Set(transaction);
    }

    private void CopyData(ElementId sourceId, ElementId targetId)
    {
        if (sourceId.Equals(ElementId.InvalidElementId) || targetId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        // The version string is parsed to an int and passed to the copier; a non-numeric string
        // gives null.
        var revitVersionNumber = GetRevitVersionNumber();
        // The target's kind comes from its actual element type, not from the builder.
        var surfaceKind = GetSurfaceKind(targetId);

        _dataCopier.CopyData(
            _document.GetElement(sourceId),
            _document.GetElement(targetId),
            CopySettings.Create(surfaceKind),
            revitVersionNumber);
    }

    private UltimateTopographyEditTool.Common.EnumsNS.TopoElemType GetSurfaceKind(ElementId elementId)
    {
        // A TopographySurface maps to TopographySurface, a Toposolid to Toposolid, anything else
        // (including a missing element) to Invalid.
        var element = _document.GetElement(elementId);

        if (element is TopographySurface)
        {
            return UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface;
        }

        if (element is Toposolid)
        {
            return UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid;
        }

        return UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Invalid;
    }

    private int? GetRevitVersionNumber()
    {
        // A numeric string yields its value; anything else yields null instead of throwing.
        if (!int.TryParse(_uiApplication.Application.VersionNumber, out var versionNumber))
        {
            return null;
        }

        return versionNumber;
    }

    /// <summary>
    /// The host is deleted only when both ids are valid and differ; if creation returned the host's
    /// own id, nothing is deleted.
    /// </summary>
    private void DeleteHost(ElementId createdId, ElementId hostId)
    {
        if (hostId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        if (hostId.Equals(createdId))
        {
            return;
        }

        if (createdId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        _document.Delete(hostId);
    }

    private void SaveArtifacts()
    {
        var sessionState = _settingsStore.GetSessionState();
        _artifactStore.SetArtifacts(_document, sessionState);
    }

    /// <summary>
    /// Completes only when the builder had no host and the mode is not individual match.
    /// </summary>
    private void CompleteIfNeeded(ElementId hostId)
    {
        if (!hostId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        if (_toolContext.GetReferenceMatchMode() == ReferenceMatchMode.MatchReferenceSurfaceIndividualy)
        {
            return;
        }

        _elementEditor.Complete();
    }

    private void ReleaseEditor()
    {
        // Calls Prepare with no id, unlike PrepareHost, which passes the host id.
        _elementEditor.Prepare();
    }

    private void Regenerate(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        var element = _document.GetElement(elementId);
        // Pinned elements cannot be moved, so the pin is lifted for the edit and restored after
        // it.
        var wasPinned = element.Pinned;

        if (wasPinned)
        {
            element.Pinned = false;
        }

        // Toposolids get a parameter rewrite and topography surfaces a move; any other element
        // type is left unchanged.
        if (element is Toposolid)
        {
            TouchHeightOffset(element);
        }
        else if (element is TopographySurface)
        {
            Nudge(elementId);
        }

        if (wasPinned)
        {
            element.Pinned = true;
        }
    }

    private void TouchHeightOffset(Element element)
    {
        // If the parameter is missing, the null-conditional yields null and the method returns.
        var height = element.get_Parameter(HeightOffsetParameter)?.AsDouble();

        if (!height.HasValue)
        {
            return;
        }

        // Writes the value and then restores it, e.g. 3.0 becomes 2.0 and then 3.0 again, so the
        // element is modified but ends unchanged.
        element.get_Parameter(HeightOffsetParameter).Set(height.Value - 1d);
        element.get_Parameter(HeightOffsetParameter).Set(height.Value);
    }

    private void Nudge(ElementId elementId)
    {
        // Moves the element up by one internal unit along Z and straight back, leaving its net
        // position unchanged.
        ElementTransformUtils.MoveElement(_document, elementId, XYZ.BasisZ);
        ElementTransformUtils.MoveElement(_document, elementId, XYZ.BasisZ.Negate());
    }
}

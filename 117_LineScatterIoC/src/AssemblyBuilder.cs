/*
 * Places family instances at scattered points inside one transaction group, then can bundle them
 * into an assembly or a group and store the settings on the document and on that element.
 * PlaceElements runs the steps in order: an optional trajectory loop, point scattering, symbol
 * activation, placement by rotation mode, then a vertical move or host alignment, and last
 * CreateElement. CreateAssemblyOrGroup tries to reuse or create an assembly first and falls back
 * to a named group. Each helper starts its own Transaction only when the document is not already
 * modifiable, so it works inside or outside a caller's transaction. Most failures inside the
 * helpers are swallowed and give null or leave the model unchanged.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using Properties = FindMyHost.Properties;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static class AssemblyBuilder
{
    /// <summary>
    /// Returns the id of the new assembly or group when one was made and is valid, otherwise the
    /// ids of the placed instances. If anything throws, all work is undone, an error dialog is
    /// shown and an empty list is returned. _isFromWPF is only passed on to group creation.
    /// </summary>
    public static List<Autodesk.Revit.DB.ElementId> PlaceElements(Document _document,
                                                                  ArrayOptions _settings,
                                                                  bool _isFromWPF)
    {
        // Every inner transaction below (placement, assembly deletion or creation, group creation)
        // runs inside this group. Assimilate merges them into one undo step, and RollBack in the
        // catch undoes them all, committed ones included.
        using (var t = new Autodesk.Revit.DB.TransactionGroup(_document))
        {
            t.Start("Create assembly - DuplicateWithParameters");
            Transaction _transaction = null;
            try
            {
                _transaction = new Transaction(_document);
                // IsModifiable is true when a transaction is already open. Starting a second one
                // then would throw, so this one starts only when none is open.
                bool _started = _document.IsModifiable;
                if (!_started) _transaction.Start("Create assembly - DuplicateWithParameters");
                // The trajectory loop is rebuilt only when related position is requested and the
                // stored family instance still exists. Otherwise the flag is cleared so later
                // steps do not rely on a missing reference. A failure while building the loop is
                // ignored, and the settings keep whatever loop they already held.
                if (_settings.KeepRelatedPosition &&
                    _settings.GetFamilyInstance()?.IsValidObject == true)
                {
                    try { _settings.SetPathLoop((new CurveLoopResolver(_document, _settings)).BuildTrajectoryCurveLoop()); }
                    catch (Exception) { }
                }
                else _settings.KeepRelatedPosition = false;
                // The points are computed once here and handed to ScatterPlacer when it is
                // constructed.
                List<XYZ> FindMyHostFindHost = PointScatterer.ScatterPoints(_document, _settings);
                // The Revit API rejects new instances of a FamilySymbol that is not active. The
                // symbol is therefore activated and the document regenerated before any placement.
                if (!(_settings?.GetFamilySymbol()?.IsActive ?? false))
                {
                    _settings?.GetFamilySymbol()?.Activate();
                    _document?.Regenerate();
                }
                ScatterPlacer findMyHostMatchHostRotateLinear = new ScatterPlacer(_document, _settings, FindMyHostFindHost);

                // SaveStartAngle and RandomRotation share the plain placement path, and
                // RotateWithLine uses oriented placement. Any other mode places nothing and leaves
                // the element ids held by the settings as they were.
                switch (_settings.RotateCondition)
                {
                    case ScatterOptions.RotationMode.SaveStartAngle:
                    case ScatterOptions.RotationMode.RandomRotation:
                        _settings.SetElementIds(findMyHostMatchHostRotateLinear.PlaceInstances());
                        break;
                    case ScatterOptions.RotationMode.RotateWithLine:
                        _settings.SetElementIds(findMyHostMatchHostRotateLinear.PlaceOriented());
                        break;
                }
                // The level offset becomes a plain vertical move only when host finding is off.
                // With host finding on, the offset goes to the host alignment step instead. For
                // example, an OffsetFromLevel of 3.0 moves every placed instance up 3 internal
                // units.
                if (!_settings.IsFindMyHost && _settings.OffsetFromLevel != 0.0)
                {
                    ElementTransformUtils.MoveElements(_document,
                                                       _settings.GetElementIds(),
                                                       new Autodesk.Revit.DB.XYZ(0, 0, _settings.OffsetFromLevel));
                }
                // The placement transaction is committed before host alignment and grouping run.
                // Those steps open their own transactions when the document is not modifiable.
                // HasStarted is false when an outer transaction was already open, so nothing is
                // committed here in that case.
                if (_transaction.HasStarted()) _transaction.Commit();
                if (_settings.IsFindMyHost)
                {
                    // Host alignment is skipped when placement produced no ids.
                    if (CollectionHelper.IsNotNullOrEmpty(_settings.GetElementIds()))
                    {
                        FindMyHostPlacingInstanceBehind(_document,
                                                        _settings.GetElementIds(),
                                                        _settings.OffsetFromLevel);
                    }
                }
                // Grouping runs after the placement commit, so the assembly or group is built from
                // elements already in the model.
                Element _element = CreateElement(_document, _settings, _isFromWPF);
                RevitElementHelper.WriteDocumentData(_document, _settings);
                t.Assimilate();
                // A valid assembly or group is returned alone, in place of its members.
                return _element?.IsValidObject == true ? new List<ElementId> { _element.Id } : _settings.GetElementIds().ToList();
            }
            catch (Exception ex)
            {
                // The inner transaction is rolled back only if it is still open; after Commit its
                // status is no longer Started. Rolling back the group then undoes the committed
                // inner transactions too, so the model returns to its state before the group
                // started.
                if (_transaction != null && _transaction.GetStatus() == TransactionStatus.Started) _transaction.RollBack();
                _transaction?.Dispose();
                t.RollBack();
                Autodesk.Revit.UI.TaskDialog.Show(FindMyHost.Properties.OtherResources.FindMyHostFindHostErrorTitle, FindMyHost.Properties.OtherResources.FindMyHostFindHostErrorBody + ex.ToString());
                return new List<ElementId>();
            }
        }
    }
    #region EXPORT GROUPED ELEMENTS
    /// <summary>
    /// When no assembly is wanted or nothing was placed, the previous host is cleared through
    /// DeleteAssemblyType and null is returned. Otherwise an assembly or group is built. Any
    /// exception also gives null.
    /// </summary>
    public static Element CreateElement(Document _document,
                                        ArrayOptions _settings,
                                        bool _isFromWPF)
    {
        var _element = default(Element);
        try
        {
            switch (_settings.CreateAssembly && CollectionHelper.IsNotNullOrEmpty(_settings.GetElementIds()))
            {
                case false:
                    DeleteAssemblyType(_document, _settings);
                    return null;
            }
            _element = CreateAssemblyOrGroup(_document, _settings, _isFromWPF);
        }
        catch (Exception) { }
        return _element;
    }
    /// <summary>
    /// The assembly path is tried first. A null or invalid result falls back to a group. The
    /// settings are written only onto a valid result, and an exception gives null.
    /// </summary>
    public static Element CreateAssemblyOrGroup(Document _document, ArrayOptions _settings, bool _isFromWPF)
    {
        Element _groupedElement;
        try
        {
            _groupedElement = SetGroupIntoExistedAssembly(_document, _settings);
            if (_groupedElement?.IsValidObject != true)
            {
                _groupedElement = RollbackToGroupInstance(_document, _settings, _isFromWPF);
            }
            if (_groupedElement?.IsValidObject == true)
            {
                RevitElementHelper.WriteElementData(_groupedElement, _settings);
            }
        }
        catch (Exception)
        {
            _groupedElement = null;
        }
        return _groupedElement;
    }
    /// <summary>
    /// When the host is a valid assembly, the instances of its type are counted. If the host is the
    /// only one, its type is deleted and a fresh assembly is created further down. If others share
    /// the type, the host keeps its identity: the new elements become its members and the old
    /// members are deleted. If no valid assembly results from either path, a new one is created
    /// from the placed ids. A content parameter is then ensured and set on the result.
    /// </summary>
    private static AssemblyInstance SetGroupIntoExistedAssembly(Document _document, ArrayOptions _settings)
    {
        var _assemblyReference = default(AssemblyInstance);
        AssemblyInstance _groupedElement;
        var _activeDocument = _document;
        _groupedElement = _settings.GetHostElement() as AssemblyInstance;
        switch (_groupedElement?.IsValidObject == true)
        {
            case true:
                var _assemblyInstanceCol = new FilteredElementCollector(_activeDocument).OfClass(typeof(AssemblyInstance))
                                                                                         .Where(o => o.GetTypeId().Equals(_groupedElement.GetTypeId()));
                var _assemblyCount = _assemblyInstanceCol.Count();
                // Example: a type with 1 instance (the host itself) takes the delete branch, and a
                // type with 3 instances takes the member-swap branch.
                switch (_assemblyCount.Equals(1))
                {
                    case true:
                        Transaction _transaction = new Transaction(_document);
                        switch (_document.IsModifiable)
                        {
                            case false:
                                _transaction.Start(FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionDeleteExistAssembly);
                                break;

                        }
                        // Deleting the type also removes its single instance. _assemblyReference
                        // stays null, so the creation step below makes a new assembly.
                        _document.Delete(_groupedElement.GetTypeId());
                        switch (_transaction.HasStarted())
                        {
                            case true:
                                _transaction.Commit();
                                break;
                        }
                        break;
                    default:
                        // Passing the host id asks whether the placed elements may join that
                        // existing assembly, not whether they can form a new one.
                        var _parameterChosenIsRelocalized = AssemblyInstance.AreElementsValidForAssembly(_document, _settings.GetElementIds(), _groupedElement.Id);
                        switch (_parameterChosenIsRelocalized)
                        {
                            case true:
                                Transaction _parameterChosenIsRelocalizedTransaction = new Transaction(_document);
                                bool _transactionStarted = _document.IsModifiable;
                                if (!_transactionStarted)
                                {
                                    _parameterChosenIsRelocalizedTransaction.Start(FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionMoveToanotherAssembly);
                                }
                                try
                                {
                                    // The old member ids are captured before the new ones are
                                    // added, so only the old members are removed and deleted
                                    // afterwards. Adding before removing keeps the assembly from
                                    // ever having no members in between.
                                    List<ElementId> elementsAlreadyExistedInAssembly = _groupedElement.GetMemberIds().ToList();
                                    _groupedElement.AddMemberIds(_settings.GetElementIds());
                                    _groupedElement.RemoveMemberIds(elementsAlreadyExistedInAssembly);
                                    _document.Delete(elementsAlreadyExistedInAssembly);
                                    // Set only when every step succeeds; a failure leaves it null,
                                    // so a new assembly is created below.
                                    _assemblyReference = _groupedElement;
                                }
                                catch (Exception)
                                {

                                }
                                switch (_parameterChosenIsRelocalizedTransaction.HasStarted())
                                {
                                    case true:
                                        _parameterChosenIsRelocalizedTransaction.Commit();
                                        break;
                                }
                                break;
                        }
                        break;
                }
                break;
        }
        switch (_assemblyReference?.IsValidObject == true)
        {
            case false:
                _assemblyReference = CreateMethodOfAssemblyCategory(_document, _settings.GetElementIds());
                break;
        }
        switch (_assemblyReference?.IsValidObject == true)
        {
            case true:
                try
                {
                    // The parameter is checked a second time because silent creation of the
                    // default settings may not succeed. The value is set only when the parameter
                    // really exists.
                    switch (AssemblyContentParameterSettings.Common.ParameterUtils.CheckIfParameterExist(_document))
                    {
                        case false:
                            AssemblyContentParameterSettings.MainBL.Main.SilentCreatingDefaultSettings(_document);
                            break;
                    }
                    switch (AssemblyContentParameterSettings.Common.ParameterUtils.CheckIfParameterExist(_document))
                    {
                        case true:
                            AssemblyContentParameterSettings.Common.ParameterUtils.SetParameterValue(_document, _assemblyReference.Id, false);
                            break;
                    }
                }
                catch (Exception)
                {

                }
                break;
        }
        return _assemblyReference;
    }

    /// <summary>
    /// Creates a new assembly only for a non-empty list that the API accepts as a new assembly
    /// (InvalidElementId means no existing one). Returns null when the check fails or creation
    /// throws; the transaction is committed either way.
    /// </summary>
    private static AssemblyInstance CreateMethodOfAssemblyCategory(Document _document, IList<ElementId> _elementIds)
    {
        var _assemblyInstance = default(AssemblyInstance);
        var _insertCondition = _elementIds.Any() && AssemblyInstance.AreElementsValidForAssembly(_document, _elementIds, ElementId.InvalidElementId);
        switch (_insertCondition)
        {
            case true:
                Transaction _transaction = new Transaction(_document);
                bool _started = _document.IsModifiable;
                if (!_started) _transaction.Start(FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionCreateAssembly);
                try
                {
                    // The assembly's naming category is taken from the first element's category.
                    _assemblyInstance = AssemblyInstance.Create(_document, _elementIds, _document.GetElement(_elementIds.FirstOrDefault())?.Category?.Id);
                }
                catch (Exception) { }
                switch (_transaction.HasStarted())
                {
                    case true:
                        _transaction.Commit();
                        break;
                }
                break;
        }
        return _assemblyInstance;
    }
    /// <summary>
    /// Clears the old host first. When called from the WPF window, a failure check runs with the
    /// suppressor off, and null is returned if it fails. The group type name joins resource texts,
    /// the family instance name when it is valid, and a random number from 1 to 999,999,999 (Next's
    /// upper bound is excluded). For example, a draw of 42 gives first text + instance name +
    /// second text + "42" + fourth text.
    /// </summary>
    private static Element RollbackToGroupInstance(Document _document,
                                                   ArrayOptions _settings,
                                                   bool _isFromWPF)
    {
        DeleteAssemblyType(_document, _settings);
        if (_isFromWPF)
        {
            // The suppressor is turned off only for the check, so failures are reported to the
            // check instead of hidden, and it is turned back on right after.
            FailureSuppressor.Enabled = false;
            bool _transactionSucceeded = FailureReporter3.RunAndCheckTransaction(_document);
            FailureSuppressor.Enabled = true;
            if (!_transactionSucceeded) return null;
        }
        string _alertToNotCreatedDefinitionGroup = string.Empty;
        switch ((_settings.GetFamilyInstance()?.IsValidObject == true))
        {
            case true:
                var _findMyHostTypeNamedToNotCreatedDefinitionGroup = (new Random()).Next(1, 1000000000);
                _alertToNotCreatedDefinitionGroup = FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionAllTimeExecuteTransactionFirstSubtask + _settings.GetFamilyInstance().Name.ToString() + FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionAllTimeExecuteTransactionSecondSubtask +
                    _findMyHostTypeNamedToNotCreatedDefinitionGroup.ToString() + FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionFourthSubtask;
                break;
            default:
                _alertToNotCreatedDefinitionGroup = FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionAllTimeExecuteTransactionFirstSubtask +
                    (new Random()).Next(1, 1000000000).ToString() + FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionFourthSubtask;
                break;
        }
        Transaction _tryRollbackCreateGroup = new Transaction(_document);
        bool _started = _document.IsModifiable;
        if (!_started) _tryRollbackCreateGroup.Start(FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionAllTimeExecuteTransactionTitle);
        Group _exportGroup = null;
        try
        {

            _exportGroup = _document.Create.NewGroup(_settings.GetElementIds());
            // If the rename throws, for example on a name already in use, the group still exists
            // under its default type name and is still returned.
            _exportGroup.GroupType.Name = _alertToNotCreatedDefinitionGroup;
        }
        catch (Exception)
        {

        }
        switch (_tryRollbackCreateGroup.HasStarted())
        {
            case true:
                _tryRollbackCreateGroup.Commit();
                break;
        }
        return _exportGroup;
    }
    #endregion
    #region DISASSEMBLE ELEMENT
    /// <summary>
    /// Deletes the host element itself, or the host's assembly type when fewer than two assemblies
    /// use that type. Example: a type with 1 instance has the type deleted, which removes the
    /// instance too; a type with 2 instances has only the host instance deleted. Hosts that are not
    /// assemblies, such as groups, are deleted directly. Nothing happens when the host is missing
    /// or invalid.
    /// </summary>
    public static void DeleteAssemblyType(Document _activeDocument, ArrayOptions _settings)
    {
        switch ((_settings?.GetHostElement()?.IsValidObject == true))
        {
            case false:
                break;
            default:
                var _typeName = _settings.GetHostElement().Id;
                if (_settings.GetHostElement() is AssemblyInstance _assemblyHost)
                {
                    var _instancesNumber = new FilteredElementCollector(_activeDocument).OfClass(typeof(AssemblyInstance))
                                                                                         .Where(x => x.GetTypeId().Equals(_assemblyHost.GetTypeId()));
                    switch ((_instancesNumber)?.Count() < 2)
                    {
                        case true:
                            _typeName = _settings.GetHostElement().GetTypeId();
                            break;
                    }
                }
                Transaction t = new Transaction(_activeDocument);
                switch (_activeDocument.IsModifiable)
                {
                    case false:
                        t.Start(FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionAllTimeExecuteTransactionTitle);
                        break;
                }
                try { _activeDocument.Delete(_typeName); }
                catch (Exception) { }
                switch (t.HasStarted())
                {
                    case true:
                        t.Commit();
                        break;
                }
                break;
        }
    }
    /// <summary>
    /// Breaks the host assembly or group into its members and returns their ids; an invalid host
    /// gives an empty list. The type id is captured before the host is dissolved and deleted only
    /// when the host was its last instance. A failure in this process is swallowed, and whatever
    /// ids were already collected are returned.
    /// </summary>
    public static List<ElementId> DisassembleOrUngroup(Document _activeDocument, ArrayOptions _settings)
    {
        switch ((_settings?.GetHostElement()?.IsValidObject == true))
        {
            case false:
                return new List<ElementId>();
        }
        List<ElementId> listToReturn = new List<ElementId>();
        Transaction t = new Transaction(_activeDocument);
        {
            switch (_activeDocument.IsModifiable)
            {
                case false:
                    t.Start(FindMyHost.Properties.OtherResources.FindMyHostCommandTransactionAllTimeExecuteTransactionTitle);
                    break;
            }
            try
            {
                ElementId _typeName = ElementId.InvalidElementId;
                if (_settings.GetHostElement() is AssemblyInstance _originalHostIcluded)
                {
                    var _instancesNumber = new FilteredElementCollector(_activeDocument).OfClass(typeof(AssemblyInstance))
                                                                                         .Where(x => x.GetTypeId().Equals(_originalHostIcluded.GetTypeId()));
                    switch ((_instancesNumber)?.Count() < 2)
                    {
                        case true:
                            _typeName = _settings.GetHostElement().GetTypeId();
                            break;
                    }
                    listToReturn = _originalHostIcluded?.Disassemble().ToList();
                }
                else if (_settings.GetHostElement() is Group _originalHostGroup)
                {
                    var instancesNumber = new FilteredElementCollector(_activeDocument).OfClass(typeof(Group))
                                                                                        .Where(x => x.GetTypeId().Equals(_originalHostGroup.GetTypeId()));
                    switch ((instancesNumber)?.Count() < 2)
                    {
                        case true:
                            _typeName = _settings.GetHostElement().GetTypeId();
                            break;
                    }
                    listToReturn = _originalHostGroup?.UngroupMembers().ToList();
                }

                // InvalidElementId here means the type is still used by other instances, so it is
                // kept.
                switch (_typeName.Equals(ElementId.InvalidElementId))
                {
                    case false:
                        _activeDocument.Delete(_typeName);
                        break;
                }
            }
            catch (Exception)
            {
            }
            switch (t.HasStarted())
            {
                case true:
                    t.Commit();
                    break;
            }
        }
        // Entries equal to InvalidElementId (integer value -1) are dropped from the result.
        return listToReturn.Where(o => o.IntegerValue != -1)?.ToList();
    }
    #endregion
    #region BEHIND FIND MY HOST
    /// <summary>
    /// Host alignment is delegated to the handler from the container; a null handler skips the
    /// step.
    /// </summary>
    private static void FindMyHostPlacingInstanceBehind(Document _activeDocument, List<ElementId> _elements, double _levelOffset)
    {
        DependencyContainer.GetSurfaceAlignHandler()?.OffsetElements(_activeDocument, _elements, _levelOffset);
    }
    #endregion
}

/*
 * Scatters family instances over host elements in a Revit document and can wrap the result in an
 * assembly or group. PlaceFamilies runs everything inside one transaction group: it isolates the
 * host or base elements in a temporary 3D view and asks PlacementGenerator for points. At each
 * point it creates or copies an instance, applies in-place offset and rotation, and records the id
 * in the settings' selected-id list, then optionally aligns to hosts and builds the container. The
 * container helpers try an assembly first and fall back to a group. DisassembleOrUngroup and
 * DeleteAssemblyType take a previous container apart, deleting its type when no other instance
 * uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AssemblyContentParameterSettings.Common;
using AssemblyContentParameterSettings.MainBL;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

internal static partial class PlacementTools
{
    /// <summary>
    /// One shared generator, so successive random rotations within a run come from the same
    /// sequence.
    /// </summary>
    private static Random random = new Random();
    /// <summary>
    /// Replaced on every PlaceFamilies run, then narrowed to the points that actually received an
    /// element.
    /// </summary>
    public static List<PlacementPoint> PlacedItems = new List<PlacementPoint>();

    /// <summary>
    /// The host elements that the settings name by the stable representations of their references;
    /// names that no longer resolve are left out.
    /// </summary>
    public static List<Element> CollectElementsByFamilyNames(Document doc, IList<string> familyNames)
    {
        // GetElement returns null for ids that no longer exist, and the `== true` test drops those
        // as well as invalid elements.
        return ScatterViewModel.ParseReferences(doc, familyNames)
            .Select(doc.GetElement)
            .Where(element => element?.IsValidObject == true)
            .ToList();
    }
    public static List<ElementId> PlaceFamilies(Document doc, DisperseSettings settings)
    {
        // Declared outside the loop, so each iteration overwrites them rather than reusing a
        // previous point's value.
        FamilySymbol symbol = default;
        FamilyInstance template = default;
        // The group bundles every inner transaction, including those opened by the alignment and
        // container helpers, so that it can be assimilated into one undo step or rolled back as a
        // whole.
        var transactionGroup = new TransactionGroup(doc);
        try
        {
            transactionGroup.Start(ConstantPool.GetString(469151951));
            Transaction transaction = new Transaction(doc);
            try
            {
                // A transaction is started only when none is open. If the caller already holds
                // one, the work joins it, and HasStarted stays false so this method never commits
                // it.
                bool startTransaction = !doc.IsModifiable;
                if (startTransaction)
                {
                    transaction.Start(ConstantPool.GetString(469151951));
                }
                // Isolation falls back to the base element and is replaced by the named host
                // elements when at least one of them still resolves.
                List<ElementId> isolatedIds = new List<ElementId>() { settings.GetBaseElement().Id };
                var familyElements = CollectElementsByFamilyNames(doc, settings.GetFamilyNames());
                bool hasFamilyElements = familyElements.HasItems();
                if (hasFamilyElements)
                {
                    isolatedIds = familyElements.Select(element => element.Id).ToList();
                }
                var viewFamilyType = new FilteredElementCollector(doc)
                     .OfClass(typeof(ViewFamilyType))
                     .Cast<ViewFamilyType>()
                     .FirstOrDefault(type => type.ViewFamily == ViewFamily.ThreeDimensional);
                // The throwaway isometric view gives PlacementGenerator a view in which only the
                // isolated elements are shown; it is deleted again further down.
                var view = View3D.CreateIsometric(doc, viewFamilyType.Id);
                view.IsolateElementsTemporary(isolatedIds);
                PlacedItems = PlacementGenerator.GeneratePlacements(doc, view, settings);
                // A null result from the generator counts as no items, and the loop is skipped.
                bool? check = PlacedItems?.HasItems();
                bool hasItems = check.GetValueOrDefault();
                if (hasItems)
                {
                    foreach (PlacementPoint item in PlacedItems)
                    {
                        // Each point has its own catch, so one failing placement does not stop the
                        // remaining points.
                        try
                        {
                            bool copyTemplate = false;
                            // The target element is copied only in custom-spacing mode and only
                            // when it is a valid FamilyInstance; otherwise a fresh instance is
                            // created from the point's symbol.
                            if (settings.GetUseCustomSpacing())
                            {
                                template = settings.GetTargetElement() as FamilyInstance;
                                if (template != null)
                                {
                                    check = template?.IsValidObject;
                                    copyTemplate = check.GetValueOrDefault();
                                }
                            }
                            if (copyTemplate)
                            {
                                // The copy is shifted by the point minus the template's location.
                                // For example, a template at (10,0,0) and a point at (15,5,0) give
                                // an offset of (5,5,0), which puts the copy's location on the
                                // point.
                                var offset = item.Position.Subtract(((LocationPoint)template.Location).Point);
                                item.hostElementId = ElementTransformUtils.CopyElement(doc, template.Id, offset).FirstOrDefault();
                                // A copy that produced no id is skipped. Its hostElementId stays
                                // null, so the later filter drops this point.
                                bool notCopied = item.hostElementId == null;
                                if (notCopied)
                                {
                                    continue;
                                }
                                var copy = doc.GetElement(item.hostElementId) as FamilyInstance;
                                check = copy?.Symbol?.Family?.IsInPlace;
                                bool isInPlace = check.GetValueOrDefault();
                                if (isInPlace)
                                {
                                    // In-place family copies are shifted by the horizontal offset
                                    // between a reference instance's location and its bounding-box
                                    // centre.
                                    ElementTransformUtils.MoveElement(doc, copy.Id, GetInPlaceOffset(copy.Symbol, settings));
                                }
                                ApplyRotation(doc, copy.Id, settings, item.Position);
                                // Adding to the selected-id list is what marks this point as
                                // placed, both for the filter below and for the container step.
                                settings?.GetSelectedElementIds()?.Add(copy.Id);
                            }
                            else
                            {
                                var symbolElement = doc.GetElement(item.GetFamilySymbolId());
                                check = symbolElement?.IsValidObject;
                                bool noSymbol;
                                if (check.GetValueOrDefault())
                                {
                                    symbol = symbolElement as FamilySymbol;
                                    noSymbol = !(symbol != null);
                                }
                                else
                                {
                                    noSymbol = true;
                                }
                                var skip = noSymbol;
                                if (skip)
                                {
                                    continue;
                                }
                                // An inactive symbol is activated and the document regenerated
                                // before NewFamilyInstance uses it.
                                bool inactive = !symbol.IsActive;
                                if (inactive)
                                {
                                    symbol.Activate();
                                    doc.Regenerate();
                                }
                                FamilyInstance instance = null;
                                try
                                {
                                    // The instance is placed at the point on the settings'
                                    // reference level. If creation throws, instance stays null and
                                    // the point is skipped below.
                                    instance = doc.GetElement(doc.Create.NewFamilyInstance(item.Position, symbol, settings.GetReferenceLevel(), StructuralType.UnknownFraming).Id) as FamilyInstance;
                                }
                                catch (Exception)
                                { }
                                check = instance?.IsValidObject;
                                bool notCreated = !check.GetValueOrDefault();
                                if (notCreated)
                                {
                                    continue;
                                }
                                item.hostElementId = instance.Id;
                                check = symbol?.Family?.IsInPlace;
                                bool isInPlace = check.GetValueOrDefault();
                                if (isInPlace)
                                {
                                    ElementTransformUtils.MoveElement(doc, instance.Id, GetInPlaceOffset(symbol, settings));
                                }
                                ApplyRotation(doc, instance.Id, settings, item.Position);
                                settings?.GetSelectedElementIds()?.Add(instance.Id);
                            }
                        }
                        catch (Exception)
                        { }
                    }
                }
                // Keeps only the points whose created element id made it into the selected-id
                // list, so that PlacedItems matches what exists in the model.
                PlacedItems = PlacedItems.Where(item => settings.GetSelectedElementIds().Contains(item.hostElementId)).ToList();
                check = view?.IsValidObject;
                bool viewValid = check.GetValueOrDefault();
                if (viewValid)
                {
                    doc.Delete(view.Id);
                }
                // The inner transaction is committed before alignment and container creation. With
                // no transaction open the document is not modifiable, so those helpers start and
                // commit their own.
                bool started = transaction.HasStarted();
                if (started)
                {
                    transaction.Commit();
                }
                // Host alignment runs only when FindMyHost is set and at least one element was
                // placed, and it receives every selected id together with the offset from level.
                bool alignToHosts = settings.IsFindMyHost && settings.GetSelectedElementIds().Any();
                if (alignToHosts)
                {
                    new HostAligner()?.AlignToHosts(doc, settings.GetSelectedElementIds().ToList(), settings.OffsetFromLevel);
                }
                var container = PlaceElement(doc, settings);
                PlacementSettingsStore.SaveSettings(doc, settings);
                // Assimilate merges all transactions committed inside the group into a single undo
                // entry.
                transactionGroup.Assimilate();
                check = container?.IsValidObject;
                // A valid container is returned as the only id; otherwise the caller gets all
                // placed element ids.
                List<ElementId> result = !check.GetValueOrDefault() ? settings.GetSelectedElementIds().ToList() : new List<ElementId>() { container.Id };
                return result;
            }
            catch (Exception exception)
            {
                // On failure the open inner transaction is rolled back first, because the group
                // cannot roll back while one of its transactions is still open; then everything
                // done in the group is undone.
                bool started = transaction.HasStarted();
                if (started)
                {
                    transaction.RollBack();
                }
                transactionGroup.RollBack();
                // The main window is disabled while the dialog is shown and enabled again
                // afterwards. The message combines translated text with the full exception text.
                ScatterEventHandler.MainWindow?.Disable();
                TaskDialog.Show(LocalizationHelper.Translate(ConstantPool.GetString(469151995)), LocalizationHelper.Translate(ConstantPool.GetString(469151982)) + exception?.ToString());
                ScatterEventHandler.MainWindow?.Enable();
                List<ElementId> result = new List<ElementId>();
                return result;
            }
        }
        finally
        {
            // Dispose runs on both the success path and the failure path; by then the group has
            // already been assimilated or rolled back.
            transactionGroup.Dispose();
        }
    }

    /// <summary>
    /// Returns a horizontal vector from a reference instance's bounding-box centre to its location
    /// point for in-place families, and zero for all other families or if any step throws.
    /// </summary>
    private static XYZ GetInPlaceOffset(FamilySymbol symbol, DisperseSettings settings)
    {
        FamilyInstance instance;
        BoundingBoxXYZ box;
        XYZ offset = XYZ.Zero;
        bool isInPlace = symbol.Family.IsInPlace;
        if (isInPlace)
        {
            try
            {
                instance = null;
                bool? valid = settings.GetTargetElement()?.IsValidObject;
                // The reference instance is the target element when it is a valid FamilyInstance;
                // otherwise it is the first instance of this symbol found in the document.
                bool useTarget = valid.GetValueOrDefault() &&
                    settings.GetTargetElement() is FamilyInstance;
                if (useTarget)
                {
                    instance = settings.GetTargetElement() as FamilyInstance;
                }
                else
                {
                    instance = new FilteredElementCollector(symbol.Document)
                    .OfClass(typeof(FamilyInstance))
                    .Cast<FamilyInstance>()
                    .Where(candidate => candidate.Symbol.Id.Equals(symbol.Id))
                    .FirstOrDefault();
                }
                // A null view gives the model bounding box. Its Min and Max are mapped through the
                // box transform into model coordinates.
                box = instance.get_BoundingBox(null);
                var min = box.Transform.OfPoint(box.Min);
                var max = box.Transform.OfPoint(box.Max);
                // Both points are flattened to Z = 0 so that only the plan offset remains. For
                // example, min (0,0,0) and max (4,2,3) give centre (2,1,0); a location of (1,1,5)
                // becomes (1,1,0), and the offset is (-1,0,0).
                var center = ((min + max) / 2d).WithZ(0d);
                var location = ((LocationPoint)instance.Location).Point.WithZ(0d);
                offset = location - center;
            }
            catch
            {
            }
        }
        var result = offset;
        return result;
    }


    public static void ApplyRotation(Document doc, ElementId elementId, DisperseSettings settings, XYZ origin)
    {
        // A random angle lies in [0, π) radians. Otherwise the fixed angle from the settings is
        // used.
        double angle = settings.IsRandomRotation ? random.NextDouble() * Math.PI : settings.RotationAngle;
        // An angle of exactly zero skips the rotate call.
        bool noRotation = angle.Equals(0d);
        if (noRotation)
        {
            return;
        }
        // The rotation axis is vertical and passes through the placement point, so the element
        // turns in place.
        ElementTransformUtils.RotateElement(doc, elementId, Line.CreateUnbound(origin, XYZ.BasisZ), angle);
    }

    /// <summary>
    /// Returns the new container, or null when no container is requested, nothing was placed, or
    /// creation fails.
    /// </summary>
    public static Element PlaceElement(Document doc, DisperseSettings settings)
    {
        Element container = null;
        try
        {
            // When no assembly is wanted or nothing was placed, the previous container (or its
            // type) is removed rather than left holding stale members.
            bool noContainer = !settings.CreateAssembly || !settings.GetSelectedElementIds().Any();
            if (noContainer)
            {
                DeleteAssemblyType(doc, settings);
                var none = (Element)null;
                return none;
            }
            // The value true means that, if the assembly step fails, the user is asked before a
            // group is created.
            container = PlaceAssemblyOrGroup(doc, settings, true);
        }
        catch (Exception)
        { }
        var result = container;
        return result;
    }

    public static Element PlaceAssemblyOrGroup(Document doc, DisperseSettings settings, bool askForGroup)
    {
        try
        {
            // An assembly is tried first. A null or invalid result falls through to group
            // creation.
            Element container = ReuseOrCreateAssembly(doc, settings);
            bool? valid = container?.IsValidObject;
            bool notValid = !valid.GetValueOrDefault();
            if (notValid)
            {
                container = CreateGroup(doc, settings, askForGroup);
            }
            valid = container?.IsValidObject;
            bool isValid = valid.GetValueOrDefault();
            if (isValid)
            {
                // The settings are written onto the container that was finally created, whether it
                // is an assembly or a group.
                PlacementSettingsStore.SaveSettingsToElement(container, settings);
            }
            var result = container;
            return result;
        }
        catch (Exception)
        { }
        var none = (Element)null;
        return none;
    }

    /// <summary>
    /// Reuses the host assembly when its type is shared and the new elements fit it; otherwise it
    /// creates a fresh assembly. The result is then stamped with a parameter value.
    /// </summary>
    private static AssemblyInstance ReuseOrCreateAssembly(Document doc, DisperseSettings settings)
    {
        Transaction deleteTransaction;
        Transaction updateTransaction;
        AssemblyInstance created;
        AssemblyInstance assembly = null;
        var host = settings.GetHostElement();
        var existing = host as AssemblyInstance;
        bool hasExisting = existing != null && existing.IsValidObject;
        if (hasExisting)
        {
            var sameType = new FilteredElementCollector(doc)
                .OfClass(typeof(AssemblyInstance))
                .Where(element => element.GetTypeId()
                .Equals(existing.GetTypeId()));
            // When the host is the only instance of its type, the type is deleted and a new
            // assembly is built below; `assembly` stays null here.
            bool onlyOne = sameType.Count().Equals(1);
            if (onlyOne)
            {
                deleteTransaction = new Transaction(doc);
                bool startTransaction = !doc.IsModifiable;
                if (startTransaction)
                {
                    deleteTransaction.Start(ConstantPool.GetString(469151872));
                }
                doc.Delete(existing.GetTypeId());
                bool started = deleteTransaction.HasStarted();
                if (started)
                {
                    deleteTransaction.Commit();
                }
            }
            else
            {
                bool validForAssembly;
                // Checks whether the selected elements may join the existing assembly instance.
                validForAssembly = AssemblyInstance.AreElementsValidForAssembly(doc, settings.GetSelectedElementIds(), existing.Id);
                bool canUpdate = validForAssembly;
                if (canUpdate)
                {
                    updateTransaction = new Transaction(doc);
                    bool startTransaction = !doc.IsModifiable;
                    if (startTransaction)
                    {
                        updateTransaction.Start(ConstantPool.GetString(469151907));
                    }
                    try
                    {
                        // The new members are added before the old ones are removed, so the
                        // assembly always has members during the swap. The old member elements are
                        // then deleted from the model.
                        List<ElementId> oldMembers = existing.GetMemberIds().ToList();
                        existing.AddMemberIds(settings.GetSelectedElementIds());
                        existing.RemoveMemberIds(oldMembers);
                        doc.Delete(oldMembers);
                        assembly = existing;
                    }
                    catch (Exception)
                    { }
                    bool started = updateTransaction.HasStarted();
                    if (started)
                    {
                        updateTransaction.Commit();
                    }
                }
            }
        }
        // A null assembly makes `?.` yield null, which `?? true` turns into "not valid", so that
        // case also falls through to creating a new one.
        bool notValid = !assembly?.IsValidObject ?? true;
        if (notValid)
        {
            assembly = CreateAssembly(doc, settings.GetSelectedElementIds());
        }
        created = assembly;
        bool isValid = created?.IsValidObject ?? false;
        if (isValid)
        {
            try
            {
                bool parameterExists;
                // Default settings are created only when the parameter is missing. The check runs
                // again afterwards, and the value is set only if the parameter now exists.
                parameterExists = ParameterUtils.CheckIfParameterExist(doc);
                bool createDefaults = !parameterExists;
                if (createDefaults)
                {
                    Main.SilentCreatingDefaultSettings(doc);
                }
                parameterExists = ParameterUtils.CheckIfParameterExist(doc);
                bool setValue = parameterExists;
                if (setValue)
                {
                    ParameterUtils.SetParameterValue(doc, assembly.Id, false);
                }
            }
            catch (Exception)
            { }
        }
        var result = assembly;
        return result;
    }


    /// <summary>
    /// Returns null when the list is empty, when the elements cannot form a new assembly
    /// (InvalidElementId means no existing assembly), or when Create throws.
    /// </summary>
    private static AssemblyInstance CreateAssembly(Document doc, IList<ElementId> elementIds)
    {
        AssemblyInstance assembly = null;
        bool canCreate = elementIds.Any() && AssemblyInstance.AreElementsValidForAssembly
            (doc, elementIds, ElementId.InvalidElementId);
        Transaction transaction;
        bool startTransaction, started;
        if (canCreate)
        {
            transaction = new Transaction(doc);
            startTransaction = !doc.IsModifiable;
            if (startTransaction)
            {
                transaction.Start(ConstantPool.GetString(469151830));
            }
            try
            {
                // The assembly's naming category is taken from the first element in the list.
                assembly = AssemblyInstance.Create(doc, elementIds, doc.GetElement(elementIds.FirstOrDefault()).Category.Id);
            }
            catch (Exception)
            { }
            started = transaction.HasStarted();
            if (started)
            {
                transaction.Commit();
            }
        }
        var result = assembly;
        return result;
    }



    /// <summary>
    /// Removes the previous host container, asks for confirmation when requested, and groups the
    /// selected ids under a type name with a random suffix. Returns null if the user declines or
    /// grouping fails.
    /// </summary>
    private static Element CreateGroup(Document doc, DisperseSettings settings, bool askForGroup)
    {
        DeleteAssemblyType(doc, settings);
        string groupName;
        Transaction transaction;
        Group group;
        Element result;
        Random nameRandom;
        bool ask = askForGroup;
        if (ask)
        {
            // The suppressor is turned off while the message is posted, so the confirmation can
            // reach the user, and is turned back on immediately after.
            FailureSuppressor.IsEnabled = false;
            var confirmed = FailurePoster.PostGroupCreationMessage(doc);
            FailureSuppressor.IsEnabled = true;
            bool declined = !confirmed;
            if (declined)
            {
                result = null;
                return result;
            }
        }
        nameRandom = new Random();
        // The suffix runs from 1 to 999,999,999, since Next excludes its upper bound, so repeated
        // runs usually get distinct group type names.
        int suffix = nameRandom.Next(1, 1000000000);
        groupName = string.Empty;
        // The name contains translated text for multiple families, the target element's name when
        // there is a single valid target, or neither.
        bool multipleFamilies = settings.IsMultipleFamilies;
        if (multipleFamilies)
        {
            groupName = ConstantPool.GetString(469151861) +
                LocalizationHelper.Translate(ConstantPool.GetString(469155473)) +
                ConstantPool.GetString(469151845) +
                suffix.ToString() +
                ConstantPool.GetString(469154722);
        }
        else
        {
            bool? valid = settings.GetTargetElement()?.IsValidObject;
            bool hasTarget = valid.GetValueOrDefault();
            if (hasTarget)
            {
                groupName = ConstantPool.GetString(469151861) + settings.GetTargetElement().Name.ToString() + ConstantPool.GetString(469151845) +
                    suffix.ToString() + ConstantPool.GetString(469154722);
            }
            else
            {
                groupName = ConstantPool.GetString(469151852) + suffix.ToString() + ConstantPool.GetString(469154722);
            }
        }
        transaction = new Transaction(doc);
        bool startTransaction = !doc.IsModifiable;
        if (startTransaction)
        {
            transaction.Start(ConstantPool.GetString(469151773));
        }
        group = null;
        try
        {
            group = doc.Create.NewGroup(settings.GetSelectedElementIds());
            // The group type is renamed inside the same try as its creation, so a failure at
            // either step leaves `group` as whatever was reached.
            group.GroupType.Name = groupName;
        }
        catch (Exception)
        { }
        bool started = transaction.HasStarted();
        if (started)
        {
            transaction.Commit();
        }
        result = group;
        return result;
    }

    /// <summary>
    /// Does nothing when the host is missing or invalid. Otherwise it deletes the host element, or
    /// its whole assembly type when fewer than two instances use that type.
    /// </summary>
    public static void DeleteAssemblyType(Document doc, DisperseSettings settings)
    {
        bool? valid = settings?.GetHostElement()?.IsValidObject;
        bool notValid = !valid.GetValueOrDefault();
        if (notValid)
        {
            return;
        }
        ElementId idToDelete;
        idToDelete = settings.GetHostElement().Id;
        var assembly = settings.GetHostElement() as AssemblyInstance;
        bool isAssembly = assembly != null;
        if (isAssembly)
        {
            var sameType = new FilteredElementCollector(doc)
               .OfClass(typeof(AssemblyInstance))
               .Where(element => element.GetTypeId()
               .Equals(assembly.GetTypeId()));
            // With a count of 1, the host is the last of its type, so the type is deleted instead
            // of just the instance.
            bool lastOfType = sameType.Count() < 2;
            if (lastOfType)
            {
                idToDelete = assembly.GetTypeId();
            }
        }
        var transaction = new Transaction(doc);
        bool startTransaction = !doc.IsModifiable;
        if (startTransaction)
        {
            transaction.Start(ConstantPool.GetString(469151759));
        }
        try
        {
            doc.Delete(idToDelete);
        }
        catch (Exception)
        { }
        bool started = transaction.HasStarted();
        if (started)
        {
            transaction.Commit();
        }
    }

    /// <summary>
    /// Disassembles an assembly host or ungroups a group host and returns the freed member ids. An
    /// invalid host yields an empty list; any other kind of host yields an empty list and deletes
    /// nothing.
    /// </summary>
    public static List<ElementId> DisassembleOrUngroup(Document doc, DisperseSettings settings)
    {
        ElementId typeToDelete;
        List<ElementId> memberIds;
        Transaction transaction;
        Element host;
        var hostValid = settings?.GetHostElement()?.IsValidObject;
        List<ElementId> result;
        bool notValid = !hostValid.GetValueOrDefault();
        if (notValid)
        {
            result = new List<ElementId>();
        }
        else
        {
            memberIds = new List<ElementId>();
            transaction = new Transaction(doc);
            bool startTransaction = !doc.IsModifiable;
            if (startTransaction)
            {
                transaction.Start(ConstantPool.GetString(469151790));
            }
            try
            {
                typeToDelete = ElementId.InvalidElementId;
                host = settings.GetHostElement();
                var assembly = host as AssemblyInstance;
                bool isAssembly = assembly != null;
                if (isAssembly)
                {
                    var sameAssemblies = new FilteredElementCollector(doc)
                    .OfClass(typeof(AssemblyInstance))
                    .Where(element => element.GetTypeId()
                    .Equals(assembly.GetTypeId()));
                    // The type is marked for deletion only when this host is its last instance, so
                    // that no orphan type is left behind.
                    bool lastAssembly = sameAssemblies.Count() < 2;
                    if (lastAssembly)
                    {
                        typeToDelete = assembly.GetTypeId();
                    }
                    memberIds = assembly?.Disassemble().ToList();
                }
                else
                {
                    host = settings.GetHostElement();
                    var group = host as Group;
                    bool isGroup = group != null;
                    if (isGroup)
                    {
                        var sameGroups = new FilteredElementCollector(doc)
                            .OfClass(typeof(Group))
                            .Where(element => element.GetTypeId()
                            .Equals(group.GetTypeId()));
                        bool lastGroup = sameGroups.Count() < 2;
                        if (lastGroup)
                        {
                            typeToDelete = group.GetTypeId();
                        }
                        memberIds = group?.UngroupMembers().ToList();
                    }
                }
                // InvalidElementId here means the type is still used elsewhere or the host was
                // neither an assembly nor a group.
                bool deleteType = !typeToDelete.Equals(ElementId.InvalidElementId);
                if (deleteType)
                {
                    doc.Delete(typeToDelete);
                }
            }
            catch (Exception)
            { }
            bool started = transaction.HasStarted();
            if (started)
            {
                transaction.Commit();
            }
            // Only ids that still resolve to elements are returned, since deletions in this
            // transaction may have removed some.
            result = memberIds.Where(id => doc.GetElement(id) != null).ToList();
        }
        return result;
    }
}

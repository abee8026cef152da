/*
 * Copies element types between Revit documents in two directions: from an open document into a new
 * project file it creates and saves, or from a project file on disk into an open document. Each
 * public entry clears the shared log and keeps the application. It turns any exception into an
 * empty result that carries the log text. Both paths meet in CopyElementTypes, where the injected
 * ITypeCopier decides whether the source must first be changed inside a transaction that is later
 * rolled back. The result lists the names of the types that reached the target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using PlantingAreaSchedule.PublicClasses;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ElementTypeCopier
    : IElementTypeCopier
{
    private readonly ITitleSetter _logger;
    private readonly ITypeSetProcessor _elementCopierLogic;
    private readonly IElementBatchUpdater _elementCleaner;
    private readonly ITypeCopier _documentShareCoordinatesProvider;
    /// <summary>
    /// Set by SetVars on every public call; CreateNewDocument and OpenDocument read it, so they
    /// only work after SetVars.
    /// </summary>
    private Autodesk.Revit.ApplicationServices.Application _revitApplication;

    public ElementTypeCopier(
        ITitleSetter logger,
        ITypeSetProcessor elementCopierLogic,
        IElementBatchUpdater elementCleaner,
        ITypeCopier documentShareCoordinatesProvider)
    {
        _logger = logger;
        _elementCopierLogic = elementCopierLogic;
        _elementCleaner = elementCleaner;
        _documentShareCoordinatesProvider = documentShareCoordinatesProvider;
    }
    #region Document->Document
    /// <summary>
    /// Copy element type from the revit document to the new one.
    /// </summary>
    public ElementTypeCopierResult CopyTypesToNewDocument(
        Document sourceRevitDocument,
        IList<string> ids,
        string newDocumentFullPath)
    {
        try
        {
            // Must come first: it stores the application CreateNewDocument uses and empties the
            // log, so the returned text holds only this call's lines.
            SetVars(sourceRevitDocument);

            return TryCopyTypeStruct(
                sourceRevitDocument,
                ids,
                newDocumentFullPath);
        }
        catch (Exception ex)
        {
            // Any failure, including one while creating or saving the new file, gives an empty
            // name list; the message and stack trace reach the caller through the log text.
            _logger.AppendLine(ex.Message);
            _logger.AppendLine(ex.StackTrace);
            return new ElementTypeCopierResult(new List<string>(), _logger.GetText());
        }
    }

    private void SetVars(Document sourceRevitDocument)
    {
        _revitApplication = sourceRevitDocument.Application;
        _logger.Clear();
    }

    private ElementTypeCopierResult TryCopyTypeStruct(
        Document sourceRevitDocument,
        IList<string> ids,
        string newDocumentFullPath)
    {
        // Created before the try, so a failure here skips the finally; once the document exists,
        // the finally closes it and saves changes, even when a later step throws.
        var newRevitDocument = CreateNewDocument(newDocumentFullPath);
        try
        {
            // The cleaner works on the new document before anything is copied into it, and it gets
            // the source elements for comparison.
            CleanupTargetDocument(newRevitDocument, sourceRevitDocument, ids);
            // Ids are looked up as strings. An id with no element leaves a null slot, which
            // TryCopyElementTypes skips. An element that is not an ElementType makes Cast throw,
            // and that ends in the public method's catch.
            var newElementTypeSource = GetElementTypeSource(sourceRevitDocument, ids);
            var newElementTypeStubs = CopyElementTypes(
                sourceRevitDocument,
                newElementTypeSource,
                newRevitDocument);
            // Runs after the copy and gets the ids together with the copied types in the same
            // order.
            RetrieveTypeValues(newRevitDocument,
                ids,
                newElementTypeStubs,
                sourceRevitDocument);
            // A null slot in newElementTypeStubs, from a skipped or failed copy, is left out.
            return new ElementTypeCopierResult(newElementTypeStubs.Where(z => z != null).Select(z => z.Name).ToList(), _logger.GetText());
        }
        finally
        {
            newRevitDocument?.Close(true);
        }
    }

    private void CleanupTargetDocument(
        Document docTo,
        Document docFrom,
        IList<string> ids)
    {
        // Ids that resolve to no element are dropped, so the cleaner sees only existing source
        // elements.
        var sourceElements = ids
            .Select(docFrom.GetElement)
            .Where(z => z != null)
            .ToArray();
        _elementCleaner.CleanupElements(docTo, sourceElements);
    }

    private void RetrieveTypeValues(
        Document revitDocument,
        IList<string> ids,
        ElementType[] sourceElementTypes,
        Document sourceDocument)
    {
        _elementCopierLogic.CloneEachType(revitDocument, ids, sourceElementTypes, sourceDocument);
    }

    /// <summary>
    /// Initialize must come before IsUpdateRequired, since that call decides the path
    /// from the state set here.
    /// </summary>
    private ElementType[] CopyElementTypes(
        Document sourceRevitDocument,
        ElementType[] elementTypeArray,
        Document targetDocument)
    {
        _documentShareCoordinatesProvider.Initialize(sourceRevitDocument, elementTypeArray, targetDocument);
        if (_documentShareCoordinatesProvider.IsUpdateRequired())
        {
            // An already modifiable document has an open transaction, and Revit will not start a
            // second Transaction there, so a SubTransaction is used in that case.
            if (sourceRevitDocument.IsModifiable)
                return CopyElementTypes_Revit19ModifiedSource(sourceRevitDocument, elementTypeArray, targetDocument);

            return CopyElementTypes_Revit19NotModifiedSource(sourceRevitDocument, elementTypeArray, targetDocument);
        }

        return TryCopyElementTypes(sourceRevitDocument, elementTypeArray, targetDocument);
    }

    private ElementType[] CopyElementTypes_Revit19NotModifiedSource(
        Document sourceRevitDocument,
        ElementType[] elementTypeArray,
        Document targetDocument)
    {
        var transaction = new Transaction(sourceRevitDocument);
        try
        {
            transaction.Start("RecreateCoordinates");

            // These source edits exist only for the copy to see. Regenerate applies them before
            // copying, and the RollBack afterwards undoes them, leaving the source as it was.
            EliminateRoomCoordinatesOnDocument();

            sourceRevitDocument.Regenerate();

            var result = TryCopyElementTypes(sourceRevitDocument, elementTypeArray, targetDocument);

            transaction.RollBack();

            return result;
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private ElementType[] CopyElementTypes_Revit19ModifiedSource(
        Document sourceRevitDocument,
        ElementType[] elementTypeArray,
        Document targetDocument)
    {
        var subTransaction = new SubTransaction(sourceRevitDocument);
        try
        {
            subTransaction.Start();

            EliminateRoomCoordinatesOnDocument();

            sourceRevitDocument.Regenerate();

            var result = TryCopyElementTypes(sourceRevitDocument, elementTypeArray, targetDocument);

            // Rolling back the sub-transaction discards only its own changes and leaves the
            // caller's outer transaction open.
            subTransaction.RollBack();

            return result;
        }
        finally
        {
            subTransaction.Dispose();
        }
    }

    private ElementType[] TryCopyElementTypes(
        Document sourceRevitDocument,
        ElementType[] elementTypeArray,
        Document targetDocument)
    {
        // Read before anything starts: if the target already has an open transaction, the copies
        // join it and are neither started nor committed here.
        var isModifiable = targetDocument.IsModifiable;
        var trans = new Transaction(targetDocument);
        try
        {
            var failOpts = trans.GetFailureHandlingOptions();
            failOpts.SetForcedModalHandling(false);
            trans.SetFailureHandlingOptions(failOpts);

            if (!isModifiable)
            {
                trans.Start("CopyElements");
            }

            // Parallel to the input: slot i holds the copy of input i, or stays null when the
            // input is null or the copy yields no ElementType. Input [A, null, B], where B yields
            // none, gives [A', null, null].
            var result = new ElementType[elementTypeArray.Length];
            var copyOptions = new CopyPasteOptions();
            copyOptions.SetDuplicateTypeNamesHandler(new KeepDestinationDuplicateHandler());
            for (var i = 0; i < elementTypeArray.Length; i++)
            {
                var elementType = elementTypeArray[i];
                if (elementType != null)
                {
                    // Each type is copied on its own so its copy can be matched to its slot; of
                    // the returned ids, the first that resolves to an ElementType is kept.
                    var copidedElem = ElementTransformUtils
                        .CopyElements(
                            sourceRevitDocument,
                            new List<ElementId> { elementType.Id },
                            targetDocument,
                            Transform.Identity,
                            copyOptions)
                        .Select(targetDocument.GetElement)
                        .OfType<ElementType>()
                        .FirstOrDefault();
                    if (copidedElem != null)
                    {
                        result[i] = copidedElem;
                    }
                }
            }

            if (!isModifiable)
            {
                trans.Commit();
            }

            return result;
        }
        finally
        {
            trans.Dispose();
        }
    }

    private void EliminateRoomCoordinatesOnDocument()
    {
        _documentShareCoordinatesProvider.RenameConflictingElements();
        _documentShareCoordinatesProvider.AssignDefaultMaterials();
    }
    private ElementType[] GetElementTypeSource(Document sourceRevitDocument, IList<string> ids)
    {
        return ids
            .Select(sourceRevitDocument.GetElement)
            .Cast<ElementType>()
            .ToArray();
    }

    private Document CreateNewDocument(string filePath)
    {
        // The new project uses metric units and is saved at once, replacing any file at that path,
        // so the later Close(true) writes to that path.
        var newRevitDocument = _revitApplication.NewProjectDocument(UnitSystem.Metric);
        newRevitDocument.SaveAs(filePath, new SaveAsOptions { OverwriteExistingFile = true });
        return newRevitDocument;
    }
    #endregion
    #region File->Document
    public ElementTypeCopierResult CopyTypesFromFile(
        string sourceFileFullPath,
        IList<string> typeIds,
        Document targetRevitDocument)
    {
        try
        {
            SetVars(targetRevitDocument);

            return TryCopyTypeStruct(
                sourceFileFullPath,
                typeIds,
                targetRevitDocument);
        }
        catch (Exception ex)
        {
            _logger.AppendLine(ex.Message);
            _logger.AppendLine(ex.StackTrace);
            return new ElementTypeCopierResult(new List<string>(), _logger.GetText());
        }
    }

    private ElementTypeCopierResult TryCopyTypeStruct(
        string newFileFullPath,
        IList<string> typeIds,
        Document targetDocument)
    {
        // Closed without saving in the finally, so the file on disk keeps none of the edits,
        // including any temporary ones CopyElementTypes makes and rolls back.
        var newRevitDocument = OpenDocument(newFileFullPath);
        // OpenDocument has already logged the missing file; the caller gets an empty list with
        // that log.
        if (newRevitDocument == null)
        {
            return new ElementTypeCopierResult(new List<string>(), _logger.GetText());
        }
        try
        {
            var typeElements = GetTypeElements(newRevitDocument, typeIds);
            var typeStubs = CopyElementTypes(
                newRevitDocument,
                typeElements,
                targetDocument);
            return new ElementTypeCopierResult(typeStubs.Where(z => z != null).Select(z => z.Name).ToList(), _logger.GetText());
        }
        finally
        {
            newRevitDocument?.Close(false);
        }
    }

    private ElementType[] GetTypeElements(
        Document revitDocument,
        IList<string> typeIds)
    {
        return _elementCopierLogic.GetMainEnvironmentType(revitDocument, typeIds);
    }

    private Document OpenDocument(string documentFullPath)
    {
        if (!File.Exists(documentFullPath))
        {
            _logger.AppendLine("File wasn't found: ");
            return null;
        }

        return _revitApplication.OpenDocumentFile(documentFullPath);
    }
    #endregion

}

/*
 * Lets the user pick a CAD import, in the host document or in a loaded Revit link, by clicking
 * temporary shapes built around it. Select gathers the imports once per Init and caches them.
 * Inside a transaction it creates the shapes, runs a point pick filtered to their ids, then rolls
 * everything back. The picked shape id is mapped back to the import's reference. Init must run
 * before Select, because Select uses the document and selection that Init captures.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.IoC;
using Line = Autodesk.Revit.DB.Line;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.Exceptions;
using View = Autodesk.Revit.DB.View;


namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

internal class CadSelector : ICadSelector
{
    private readonly IFiltersFactory _filtersFactory;
    private readonly IViewNavigator _viewNavigator;
    private readonly ICadVisibilityDefiner _cadVisibilityDefiner;
    /// <summary>
    /// Cache of candidate imports. Null means not built yet. Init resets it to null, and
    /// GetBoundingBoxElementsList fills it on the next Select.
    /// </summary>
    private IList<BoundingBoxElement> _boundingBoxElements;
    private Document _doc;
    private Selection _selection;
    private UIDocument _uiDoc;
    private UIApplication _uiApp;


    public CadSelector(IFiltersFactory filtersFactory, IViewNavigator viewNavigator,
        ICadVisibilityDefiner cadVisibilityDefiner)
    {
        _filtersFactory = filtersFactory;
        _viewNavigator = viewNavigator;
        _cadVisibilityDefiner = cadVisibilityDefiner;
    }

    public void Init(UIApplication uiApp)
    {
        Initialise(uiApp);
        _boundingBoxElements = null;
    }

    /// <summary>
    /// Returns the chosen import's reference. Returns null when no import exists (after an error
    /// dialog), when the pick fails or is cancelled, or when no cached element owns the picked id.
    /// </summary>
    public Reference Select()
    {
        Reference reference = null;
        GetBoundingBoxElementsList();
        if (CheckCount() == false)
            return ExitWithMessage();


        // The shapes only need to exist during the pick. Rolling back removes them, along with any
        // other change made in this transaction, so the model is left unchanged.
        using (var trans = new Transaction(_doc))
        {
            trans.Start("Восстановление CAD под Toposolid&Mesh");
            CreateBoxes();
            var result = StartSelection();
            // The view state is saved after the pick, while the shapes still exist. Restore runs
            // after the rollback.
            _viewNavigator.Save(_uiDoc);
            trans.RollBack();
            _viewNavigator.Restore();
            reference = result;
        }

        return reference;
    }

    private Reference ExitWithMessage()
    {
        var warningMessage = IoCContainer
            .ResolveMain<IMultiLangManager>()
            .GetValue(MultiLangKey.TextBlockError);

        TaskDialog.Show("Error", warningMessage);
        return null;
    }

    private bool CheckCount() => _boundingBoxElements.Any();

    private Reference StartSelection()
    {
        var reference = default(Reference);
        // GetAllowedIds always returns a list, even an empty one, so this branch is always taken.
        if (GetAllowedIds() is { } allowedIds)
        {
            var warningMessage = IoCContainer
                .ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.AddLinesCADSelectorMessage);
            try
            {
                reference = _selection.PickObject(
                    ObjectType.PointOnElement,
                    _filtersFactory.GetAddLinesCADBoundingBoxSelectionFilter(allowedIds),
                    warningMessage);
                return GetFinalReference(reference);
            }
            catch
            {
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the element whose DirShapeIds contains the picked id and returns that element's own
    /// Reference. For example, if the picked id belongs to the second element's shapes, the second
    /// element's Reference is returned. If no element matches, the result is null.
    /// </summary>
    private Reference GetFinalReference(Reference reference)
    {
        var firstOrDefault =
            _boundingBoxElements.FirstOrDefault(x => x.DirShapeIds.Contains(reference.ElementId));
        if (firstOrDefault is null)
            return null;

        return firstOrDefault.Reference;
    }

    private IList<ElementId> GetAllowedIds() =>

        _boundingBoxElements.SelectMany(s => s.DirShapeIds).ToList();

    /// <summary>
    /// Regenerate makes the new shapes part of the model before PickObject runs.
    /// </summary>
    private void CreateBoxes()
    {
        foreach (var boundingBoxElement in _boundingBoxElements)
        {
            boundingBoxElement.Create();
        }

        _doc.Regenerate();
    }

    private void GetBoundingBoxElementsList()
    {
        if (_boundingBoxElements is not null)
        {
            return;
        }

        _boundingBoxElements = CreateBoundingBoxElements();
    }

    /// <summary>
    /// Host imports are added first, then the imports of each loaded link. Elements whose IsValid
    /// is false are dropped.
    /// </summary>
    private IList<BoundingBoxElement> CreateBoundingBoxElements()
    {
        var elements = new List<BoundingBoxElement>();

        var collectImportInstances = CollectImportInstancesInDocument(_doc);
        var baseReferences =
            collectImportInstances.Select(s => new BoundingBoxElement(_uiDoc, s)).Where(x => x.IsValid).ToList();
        elements.AddRange(baseReferences);
        foreach (var revitLinkInstance in CollectRevitLinkInstances())
        {
            var linkReferences = CollectImportInstancesInDocument(revitLinkInstance.GetLinkDocument());
            // A reference from a link document is converted with CreateLinkReference so that it
            // can be used in the host document.
            var convertedReferences = linkReferences.Select(s => s.CreateLinkReference(revitLinkInstance));
            var newReferences = convertedReferences.Select(s => new BoundingBoxElement(_uiDoc, s)).Where(x => x.IsValid)
                .ToList();
            elements.AddRange(newReferences);
        }

        return elements;
    }

    private IList<RevitLinkInstance> CollectRevitLinkInstances() =>
        new FilteredElementCollector(_doc)
            .OfClass(typeof(RevitLinkInstance))
            .Cast<RevitLinkInstance>()
            .Where(x => x.GetLinkDocument() is not null)
            .ToList();

    private IList<Reference> CollectImportInstancesInDocument(Document doc) =>
        new FilteredElementCollector(doc)
            .OfClass(typeof(ImportInstance))
            .Where(IsLoaded)
            .Select(s => new Reference(s))
            .ToList();

    /// <summary>
    /// Returns true when the import's type is not an external file reference. Otherwise it returns
    /// true only for the four statuses listed, so any other linked-file status excludes the import.
    /// </summary>
    private bool IsLoaded(Element element)
    {
        var type = element.Document.GetElement(element.GetTypeId());
        if (!type.IsExternalFileReference())
            return true;
        var data = type.GetExternalFileReference()
            .GetLinkedFileStatus();

        return data.Equals(LinkedFileStatus.Loaded)
               || data.Equals(LinkedFileStatus.Unloaded)
               || data.Equals(LinkedFileStatus.NotFound)
               || data.Equals(LinkedFileStatus.Invalid);
    }
    /// <summary>
    /// Captures the active UI document, its document and its selection; every later call in Select
    /// relies on these.
    /// </summary>
    private void Initialise(UIApplication uiApp)
    {
        _doc = uiApp.ActiveUIDocument.Document;
        _uiDoc = uiApp.ActiveUIDocument;
        _uiApp = uiApp;
        _selection = uiApp.ActiveUIDocument.Selection;
    }
}

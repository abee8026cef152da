/*
 * Lets the user pick an import instance from the host document or from its Revit links.
 * SetupUIApplication must run first: it caches the document, selection, UI document and
 * application, and clears the wrapper list. SelectPicture builds the wrapper list lazily, wrapping
 * each valid import in the host and in every valid link in a ViewSolidBuilder. When no import
 * exists it uses SelectRevitPicture. Otherwise the selection runs inside a transaction that is
 * rolled back afterwards, with the view state saved before the rollback and restored after it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using AutodeskUtils;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ImportLinkSelectionTool : IReferenceSource
{
    private readonly ISelectionFilterFactory selectionManger;
    private readonly IViewNavigator viewNavigator;
    private readonly IReportBuilder _reportBuilder;
    /// <summary>
    /// Null means the list has not been built yet; it is rebuilt on the next SelectPicture.
    /// </summary>
    private IList<ViewSolidBuilder> _imageWrapper;
    private    Document _doc;
    private Selection _selection;
    private UIDocument _uiDoc;
    private UIApplication _uiApp;

    public ImportLinkSelectionTool(ISelectionFilterFactory managger, IViewNavigator navigator, IReportBuilder reportBuilder)
    {
        selectionManger = managger;
        viewNavigator = navigator;
        _reportBuilder = reportBuilder;
    }

    public void SetupUIApplication(UIApplication uiApp)
    {
        SetDoc(uiApp);
        _imageWrapper = null;
    }

    public   Reference SelectPicture()
    {
        InitializeProperties();

        if (!HaveImages())
            return SelectRevitPicture();

        // Changes made during selection stay inside this transaction and are discarded by
        // RollBack. The view state is saved before the rollback and restored once it has finished.
        using (var transaction = new Transaction(_doc))
        {
            transaction.Start(StringResolver.Lookup2(-1193619683));
            GenerateCommonPicturesViewNames();
            var referenceFromLink = SelectPictureFromRevitLinks();
            viewNavigator.Save(_uiDoc);
            transaction.RollBack();
            viewNavigator.Restore();
            return referenceFromLink;
        }
    }

    private bool HaveImages()
    {
        return _imageWrapper.Any();
    }

    private Reference GetReferenceByUniqueId(Reference reference)
    {
        // Returns null when no wrapper claims the given reference.
        var image = _imageWrapper.FirstOrDefault(wrap => wrap.IsMyReference(reference));
        return image?.GetReference();
    }

    private IList<ElementId> GetImageIds()
    {
        return _imageWrapper.SelectMany(image => image.GetTemporaryOnOrOffViewsIds()).ToList();
    }

    private void GenerateCommonPicturesViewNames()
    {
        // The returned ids are discarded here; Regenerate makes the document reflect the wrappers'
        // work before selection starts.
        foreach (var image in _imageWrapper) image.GetTemporaryOnOrOffViewsIds();
        _doc.Regenerate();
    }

    private void InitializeProperties()
    {
        if (_imageWrapper is null)
            _imageWrapper = GetExistingImages();
    }

    private IList<ViewSolidBuilder> GetExistingImages()
    {
        var wrappers = new List<ViewSolidBuilder>();
        // Host imports come first, then those of each link, and only wrappers whose reference is
        // valid are kept.
        var revitImages = GetRevitImages(_doc).Select(reference => new ViewSolidBuilder(_uiDoc, reference))
            .Where(wrap => wrap.IsReferenceValid()).ToList();
        wrappers.AddRange(revitImages);
        foreach (var link in GetRevitLinks())
        {
            // Imports found in a link document are turned into link references so they can be
            // addressed from the host.
            var linkImages = GetRevitImages(link.GetLinkDocument()).Select(reference =>
                    reference.CreateLinkReference(link)).Select(reference =>
                    new ViewSolidBuilder(_uiDoc, reference)).Where(wrap => wrap.IsReferenceValid())
                .ToList();
            wrappers.AddRange(linkImages);
        }

        return wrappers;
    }

    private IList<RevitLinkInstance> GetRevitLinks()
    {
        return new FilteredElementCollector(_doc).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
            .Where(linkRvt => linkRvt.IsValid()).ToList();
    }

    private IList<Reference> GetRevitImages(Document doc)
    {
        // Each accepted ImportInstance becomes a Reference to that element.
        return new FilteredElementCollector(doc).OfClass(typeof(ImportInstance))
            .Where(ImportIsValid).Select(element => new Reference(element))
            .ToList();
    }

    private bool ImportIsValid(Element elemId)
    {
        // Only imports whose type element references an external file are considered.
        var type = elemId.Document.GetElement(elemId.GetTypeId());
        if (!type.IsExternalFileReference())
            return false;

        var status = type.GetExternalFileReference().GetLinkedFileStatus();

        // Loaded, Invalid, Unloaded and NotFound statuses are accepted; any other status is
        // rejected.
        return status.Equals(LinkedFileStatus.Loaded) ||
               status.Equals(LinkedFileStatus.Invalid) || 
                               status.Equals(LinkedFileStatus.Unloaded)||
               status.Equals(LinkedFileStatus.NotFound);
    }

    private void SetDoc(UIApplication uiApp)
    {
        _doc = uiApp.ActiveUIDocument.Document;
        _selection =uiApp.ActiveUIDocument.Selection;
        _uiDoc = uiApp.ActiveUIDocument;
        _uiApp = uiApp;
    }
}

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Hides categories in every open view, then collects imported drawing layer references from each
/// view and passes them to the zone builder.
/// </summary>
internal sealed class CategoryExporter : IReportBuilder
{
    private readonly IViewDataProvider _viewDataProvider;
    private readonly IZoneBuilder _zoneBuilder;
    private UIApplication _uiApplication;
    private Document _document;
    private UIDocument _uiDocument;
    private List<SelectionContext> _selections;

    public CategoryExporter(IViewDataProvider viewDataProvider, IZoneBuilder zoneBuilder)
    {
        _viewDataProvider = viewDataProvider;
        _zoneBuilder = zoneBuilder;
    }

    public IList<LinkedElementGeometry> GetLayers(UIApplication uiApplication)
    {
        // Khởi tạo dữ liệu ban đầu
        Initialize(uiApplication);

        IList<View> views = GetOpenedViews(); // Lấy các views đang được mở
        IList<Category> categories = GetLinkedCADCategories(); // Lấy các category cần ẩn
        // Runs before the export loop so the exporter sees only the imported drawings in each
        // view.
        NotIncludeAreView(views, categories); // Ẩn các category này trong các view đang mở

        foreach (View view in views)
        {
            // Lấy các cadLayer có trong View
            IList<(Reference curveRef, IList<Reference> leaveRef)> cadLayers = GetCADLayers(view);
            if (cadLayers.Any())
            {
                List<SelectionContext> selections = cadLayers
                    .SelectMany(pair => pair.leaveRef.Select(reference => new SelectionContext(view, pair.curveRef, reference)))
                    .ToList();
                // Each pair expands to one context per leaf reference, and each context keeps its
                // view and curve reference.
                _selections.AddRange(selections);
            }
        }

        // Trả về danh sách kết quả
        return _zoneBuilder.BuildZones(_document, _selections);
    }

    private void NotIncludeAreView(IList<View> views, IList<Category> smallerCategories)
    {
        using (Transaction trans = new Transaction(_document))
        {
            // Clearing view templates and hiding categories change the views, so they need an open
            // transaction.
            trans.Start("giấu đi các layer trong area view");

            foreach (View v in views)
            {
                ActivateView(v, smallerCategories);
            }

            trans.Commit();
        }
    }

    private IList<Category> GetLinkedCADCategories()
    {
        HashSet<ElementId> importCategory = new HashSet<ElementId>();
        IList<Category> allCategories = GetAllRevitCategories();
        // Replaces the empty set made above; the result holds the import categories plus the Revit
        // links category.
        importCategory = allCategories.Select(e => e.Id).ToHashSet();
        importCategory.Add(new ElementId(BuiltInCategory.OST_RvtLinks));
        // The categories passed in are removed from the document list before filtering by the set.
        return GetSameLevelCategories(allCategories).Where(e => importCategory.Contains(e.Id)).ToList();
    }

    /// <summary>
    /// Lấy ra danh sách các Layer đang bị linking và layers đang "hiện diện" trong view đó
    /// Phải có document và uiapplication
    /// </summary>
    /// <param name="view">View đang đc chọn </param>
    /// <returns></returns>
    private IList<(Reference curveRef, IList<Reference> leaveRef)> GetCADLayers(View view)
    {
        ReferenceExportContext exporter = _viewDataProvider.GetViewData(view);
        try
        {
            // A view that fails to export adds no layers instead of stopping the whole run.
            new CustomExporter(view.Document, exporter).Export(view);
            return exporter.GetReferences();
        }
        catch
        {
            return new List<(Reference, IList<Reference>)>();
        }
    }

    /// <summary>
    /// Lấy ra các category còn lại trong document
    /// </summary>
    /// <param name="smallerCategories">Các Categories nhỏ</param>
    /// <returns></returns>
    private IList<Category> GetSameLevelCategories(IList<Category> smallerCategories) 
        => _document.Settings.Categories.Cast<Category>()
        .Except(smallerCategories)
        .Where(e => !e.IsParentLevel()).ToList();

    private bool IsCategoryValid(Element element)
    {
        Element cadType = element.Document.GetElement(element.GetTypeId());

        if (!(cadType is CADLinkType))
        {
            return false;
        }

        if (cadType.Category == null)
        {
            return false;
        }
        else
        {
            if (cadType.IsExternalFileReference())
            {
                LinkedFileStatus linkedStatus = cadType.GetExternalFileReference().GetLinkedFileStatus();
                // Any of these four statuses counts as valid, whether or not the file is currently
                // loaded.
                return linkedStatus.Equals(LinkedFileStatus.Unloaded) || linkedStatus.Equals(LinkedFileStatus.Loaded) || linkedStatus.Equals(LinkedFileStatus.LocallyUnloaded) || linkedStatus.Equals(LinkedFileStatus.NotFound);
            }
            return true;
        }
    }

    /// <summary>
    /// Lấy các category của các CAD link hợp lệ trong file Revit
    /// </summary>
    /// <returns>Revit</returns>
    private IList<Category> GetAllRevitCategories()
    {
        return new FilteredElementCollector(_document)
            .OfClass(typeof(ImportInstance))
            .Where(IsCategoryValid)
            .Select(e => e.Category)
            .ToList();
    }

    private void NotActiveViewTemplate(View v)
    {
        // Templates are detached first because a template can control category visibility, which
        // would block the hiding done next.
        v.ViewTemplateId = ElementId.InvalidElementId;
    }

    private void ActivateView(View v, IList<Category> smallerCategories)
    {
        NotActiveViewTemplate(v);
        OverrideSmallerCategories(v, smallerCategories);
    }

    /// <summary>
    /// Ẩn các category có trong view
    /// </summary>
    /// <param name="v">View</param>
    private void OverrideSmallerCategories(View v, IList<Category> smallerCategories)
    {
        foreach (Category category in smallerCategories)
        {
            // Categories that cannot be hidden are skipped, and ones already hidden are not set
            // again.
            if (v.CanCategoryBeHidden(category.Id))
            {
                if (!v.GetCategoryHidden(category.Id))
                {
                    v.SetCategoryHidden(category.Id, true);
                }
            }
        }

    }

    /// <summary>
    /// Lấy danh sách các View đang mở
    /// </summary>
    /// <returns>IList<View></returns>
    private IList<View> GetOpenedViews()
        =>
        _uiDocument.GetOpenUIViews()
        .Select(e => e.ViewId)
        .Select(_document.GetElement)
        .OfType<View>()
        .ToList();

    private void Initialize(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
        _document = uiApplication.ActiveUIDocument.Document;
        _uiDocument = uiApplication.ActiveUIDocument;
        // A fresh list on every call, so results from earlier calls are not carried over.
        _selections = new List<SelectionContext>();
    }
}

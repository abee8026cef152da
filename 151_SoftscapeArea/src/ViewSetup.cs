namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// The document and view the tool draws in, set up when it starts (RequestHandler) and again when
/// the planting manager closes (RequestController.FinishAndRefresh): the filled region type the
/// areas are drawn with, and a view without template that shows the tool's regions and shapes. The
/// view's changes come after the session's marker, so closing the tool undoes them.
/// </summary>
internal static class ViewSetup
{
    /// <summary>
    /// The document's first filled region type; InvalidElementId when it has none (no areas are drawn).
    /// </summary>
    internal static ElementId RegionTypeId = ElementId.InvalidElementId;

    internal static void PrepareDocument(Document document, Autodesk.Revit.DB.View view)
    {
        RegionTypeId = new FilteredElementCollector(document).OfClass(typeof(FilledRegionType)).FirstElementId() ?? ElementId.InvalidElementId;
    }

    internal static void PrepareView(Document document, Autodesk.Revit.DB.View view)
    {
        using Transaction transaction = new Transaction(document, AppConfig.GetDisplayName());
        transaction.Start();
        view.ViewTemplateId = ElementId.InvalidElementId;
        // Filled regions are detail items; edges and vertex markers are generic model shapes.
        foreach (BuiltInCategory category in new List<BuiltInCategory> { BuiltInCategory.OST_DetailComponents, BuiltInCategory.OST_GenericModel })
        {
            ElementId categoryId = new ElementId(category);
            if (view.CanCategoryBeHidden(categoryId))
            {
                view.SetCategoryHidden(categoryId, false);
            }
        }
        transaction.Commit();
    }

    internal static void Apply(Document document, Autodesk.Revit.DB.View view)
    {
        PrepareDocument(document, view);
        PrepareView(document, view);
    }
}

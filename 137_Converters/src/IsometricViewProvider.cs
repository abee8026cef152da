/*
 * Creates one isometric 3D view per provider instance on first request and caches it. The first
 * creation works whether or not a transaction is already open: if the document is modifiable the
 * view is created directly, and otherwise it is wrapped in a transaction of its own. The new view
 * loses its view template and shows the toposolid contour, secondary contour, split line, hidden
 * line, folding line, opening and link categories. The document is then regenerated before the
 * view is returned.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static EnvExtractSurfaceContours.Configs.CommonValues;

internal sealed class IsometricViewProvider : ActiveViewProvider
{
  private View _view;

  public View GetView(Document document)
  {
    // The document argument is used only on the first call; later calls return the cached view
    // regardless of the document passed.
    return _view ?? (_view = CreateView(document));
  }

  private View CreateView(Document document)
  {
    // IsModifiable is true while a transaction is open, so the view can be created without
    // starting another one.
    if (document.IsModifiable)
    {
      return CreateViewWithTransaction(document);
    }

    return CreateViewWithoutTransaction(document);
  }

  private View CreateViewWithTransaction(Document document)
  {
    var viewId = new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)).OfType<ViewFamilyType>()
      .FirstOrDefault(a => a.ViewFamily == ViewFamily.ThreeDimensional).Id;
    var view3D = View3D.CreateIsometric(document, viewId);
    // Clearing the template leaves the category visibility set below under the view's own control.
    view3D.ViewTemplateId = ElementId.InvalidElementId;
    var listStringView = new List<BuiltInCategory>();
    listStringView.Add(BuiltInCategory.OST_ToposolidContours);
    listStringView.Add(BuiltInCategory.OST_ToposolidSecondaryContours);
    listStringView.Add(BuiltInCategory.OST_ToposolidSplitLines);
    listStringView.Add(BuiltInCategory.OST_ToposolidHiddenLines);
    listStringView.Add(BuiltInCategory.OST_ToposolidFoldingLines);
    listStringView.Add(BuiltInCategory.OST_ToposolidOpening);
    listStringView.Add(BuiltInCategory.OST_ToposolidLink);
    var categories = listStringView.Select(a => new ElementId(a)).ToList();
    foreach (var catid in categories)
    {
      view3D.SetCategoryHidden(catid, false);
    }

    // Regenerating makes the new view and its category settings current before the view is handed
    // out.
    document.Regenerate();
    return view3D;
  }

  private View CreateViewWithoutTransaction(Document document)
  {
    var transMod = new Transaction(document);
    try
    {
      // Starting a transaction here gives the creation the modifiable document it needs; the
      // commit keeps the new view in the model.
      transMod.Start(TransactionName);
      var view3D = CreateViewWithTransaction(document);
      transMod.Commit();
      return view3D;
    }
    finally
    {
      transMod.Dispose();
    }
  }
}

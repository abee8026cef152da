using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.RevitWindowNS.FilterWindowNS.MVVM.View;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Shows the found elements' levels and categories in <see cref="FilterWindowView"/> at the given place, and gives
/// back the elements that the ticked levels and categories keep.
/// </summary>
internal sealed class ElementPicker : IElementPicker
{
    private double _top;
    private double _left;
    private FilterCriteriaViewModel _viewModel;

    public void SetLocation(double top, double left)
    {
        _top = top;
        _left = left;
    }

    public bool Show(UIApplication application, IList<ElementId> elementIds)
    {
        Document document = application.ActiveUIDocument.Document;
        IList<Element> elements = elementIds.Select(document.GetElement).ToList();
        // Elements without a level pass the level filter, so only real levels are listed.
        IList<ElementId> levelIds = elements.Select(_ => _.LevelId)
            .Where(_ => !_.Equals(ElementId.InvalidElementId))
            .Distinct()
            .ToList();
        IList<Category> categories = elements.Select(_ => _.Category).Distinct(new CategoryIdComparer()).ToList();
        _viewModel = new FilterCriteriaViewModel(document, levelIds, categories, elements);
        var view = new FilterWindowView { DataContext = _viewModel };
        new WindowInteropHelper(view) { Owner = application.MainWindowHandle };
        // Manual startup location is required, otherwise Top and Left are ignored.
        view.WindowStartupLocation = WindowStartupLocation.Manual;
        view.Top = _top;
        view.Left = _left;
        view.ShowDialog();
        return _viewModel.WasConfirmed();
    }

    public IList<ElementId> GetSelectedIds(Document document, IList<ElementId> elementIds)
    {
        return _viewModel._FilteredItems(elementIds.Select(document.GetElement).ToList())
            .Select(_ => _.Id)
            .ToList();
    }
}

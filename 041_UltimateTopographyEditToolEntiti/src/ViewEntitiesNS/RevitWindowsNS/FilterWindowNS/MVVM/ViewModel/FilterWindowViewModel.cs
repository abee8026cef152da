/*
 * Groups the currently highlighted topography elements into categories for a filter window, lets
 * the user check or uncheck each category, and sends that choice back to the highlight manager.
 * The constructor resolves the highlight and topo managers from the IoC container and builds the
 * category list once. It then computes the checked total and whether the Check All and Check None
 * buttons are enabled. Each item's IsCheckedChanged event re-runs those three calculations, so the
 * bound properties follow every checkbox change. Apply and Ok both push Accept or Remove for every
 * category and then redraw; Ok also closes the window.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using System.Reflection;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc.ExtendedCommonToolsNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;
#pragma warning disable CS8618, CS0067

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.ViewModel;

internal class FilterWindowViewModel : INotifyPropertyChanged
{
    private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
    private readonly ITopoManager _topoManager;

    private IList<ListViewItem> _items;
    private int _wholeCount;
    private bool _isCheckAllActive;
    private bool _isCheckNoneActive;

    private readonly Document _doc;
    private readonly UIDocument _uiDoc;

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
	    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Each read of these properties builds a new command object wrapping the handler below.
    /// </summary>
    public RelayCommand CheckAllCommand => new(CheckAll);
    public RelayCommand CheckNoneCommand => new(CheckNone);
    public RelayCommand<ICloseable> CancelCommand => new(Cancel);
    public RelayCommand<ICloseable> OkCommand => new(Ok);
    public RelayCommand ApplyCommand => new(Apply);
    public string IconUri => $"{Assembly.GetExecutingAssembly().GetName()}.resources.images.IconsPng.UltToolWindowIcon.png";

    private void Apply(object obj)
    {
        RehighlightSelectedCategories();
    }
    
    private void RehighlightSelectedCategories()
    {
        foreach (var listViewItem in Items)
        {
            // Every category is processed: checked ones get Accept and unchecked ones are sent
            // Remove rather than skipped.
            var action = listViewItem.IsChecked
                ? Common.EnumsNS.HighlightAction.Accept
                : Common.EnumsNS.HighlightAction.Remove;

            _highlightedTopoElementsManager.ProcessHighlightedElements(listViewItem.Elements,
                action);
        }

        // The document is regenerated before the active view is refreshed, so the redraw reflects
        // the highlight changes.
        _doc.Regenerate();
        _uiDoc.RefreshActiveView();
    }

    private void Ok(ICloseable? obj)
    {
        RehighlightSelectedCategories();
        obj?.Close();
    }
    private void Cancel(ICloseable? obj)
    {
	    obj?.Close();
    }
    private void CheckNone(object? obj)
    {
	    foreach (var listViewItem in Items)
            listViewItem.IsChecked = false;
    }
    private void CheckAll(object? obj)
    {
	    foreach (var listViewItem in Items)
            listViewItem.IsChecked = true;
    }
    public FilterWindowViewModel(UIApplication uiApp)
    {
        _doc = uiApp.ActiveUIDocument.Document;

        _uiDoc = uiApp.ActiveUIDocument;

        _highlightedTopoElementsManager = IoCContainer.ResolveMain<IHighlightedTopoElementsManager>();

        _topoManager = IoCContainer.ResolveMain<ITopoManager>();

        var topoHighlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();

        // Items must be assigned before the three calls below, because each of them enumerates
        // Items.
        Items = CollectItems(topoHighlightedElements);

        CalculateWholeCount();

        CheckIsCheckAllActive();

        CheckIsCheckNoneActive();
    }

    private void CalculateWholeCount()
    {
        // Only checked categories count: a checked border group of 3 and an unchecked point group
        // of 5 give 3.
        WholeCount = Items
            .Where(x => x.IsChecked)
            .Sum(x => x.Count);
    }

    private IList<ListViewItem> CollectItems(IList<IHighlightElement> topoHighlightedElements)
    {
        var elements = new List<ListViewItem>();

        // These are selected by Type rather than by ITopoPoint, so they are left out of the point
        // groups below.
        var pointsNotOnPointCloudCurve = topoHighlightedElements
            .Where(x => x.Type.Equals(TopoHighlightedElementType.PointNotOnCurve)).ToList();

        // Border points are taken from what is left after removing the not-on-curve elements, and
        // only from entries that are ITopoPoint.
        var topoHighlightedElementBorderPoints = CollectBorderPoints(topoHighlightedElements
            .Except(pointsNotOnPointCloudCurve).ToList());

        // Removing the border points here puts each point in at most one group. For example, 10
        // elements with 2 not on a curve and 3 of the other 8 on the boundary give groups of 3, 5
        // and 2. Elements that are neither ITopoPoint nor not-on-curve land in no group.
        var topoHighlightedElementPoints = topoHighlightedElements.Except(pointsNotOnPointCloudCurve)
            .OfType<ITopoPoint>()
            .Except(topoHighlightedElementBorderPoints).ToList();

        // Empty groups get no row, so the list holds between zero and three items.
        if (topoHighlightedElementBorderPoints.Any())
            elements.Add(
                new ListViewItem(FilterWindowCategories.BorderPoints,
                    topoHighlightedElementBorderPoints.Cast<IHighlightElement>().ToList()));

        if (topoHighlightedElementPoints.Any())
            elements.Add(
                new ListViewItem(FilterWindowCategories.Points,
                    topoHighlightedElementPoints.Cast<IHighlightElement>().ToList()));

        if (pointsNotOnPointCloudCurve.Any())
            elements.Add(
                new ListViewItem(FilterWindowCategories.PointsNotOnTopoCurve,
                    pointsNotOnPointCloudCurve));

        foreach (var item in elements)
            item.IsCheckedChanged += ItemIsCheckedChanged;

        return elements;
    }

    private void ItemIsCheckedChanged()
    {
        CheckIsCheckAllActive();
        CalculateWholeCount();
        CheckIsCheckNoneActive();
    }

    private IList<ITopoPoint> CollectBorderPoints(IList<IHighlightElement> topoHighlightedElements)
    {
        // The points tree stays alive only for this method's scope. ToList forces every
        // IsBoundaryPoint call to run before the editor is disposed.
        using var slabShapeEditor = _topoManager.GetTopoElement().InitPointsTree();
        return topoHighlightedElements.OfType<ITopoPoint>()
            .Where(x => _topoManager.IsBoundaryPoint(x.XYZPoint)).ToList();
    }

    public IList<ListViewItem> Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChanged();
        }
    }

    public int WholeCount
    {
        get => _wholeCount;
        set
        {
            _wholeCount = value;
            OnPropertyChanged();
        }
    }

    public bool IsCheckAllActive
    {
        get => _isCheckAllActive;
        set
        {
            _isCheckAllActive = value;
            OnPropertyChanged();
        }
    }

    public bool IsCheckNoneActive
    {
        get => _isCheckNoneActive;
        set
        {
            _isCheckNoneActive = value;
            OnPropertyChanged();
        }
    }

    private void CheckIsCheckAllActive()
    {
        // Check All is enabled while at least one item is unchecked. With no items, both flags are
        // false.
        IsCheckAllActive = Items.Any(x => x.IsChecked == false);
    }
    private void CheckIsCheckNoneActive()
    {
        // Check None is enabled while at least one item is checked.
        IsCheckNoneActive = Items.Any(x => x.IsChecked);
    }
}

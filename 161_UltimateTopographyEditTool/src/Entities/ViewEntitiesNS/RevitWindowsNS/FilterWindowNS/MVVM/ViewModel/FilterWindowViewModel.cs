/*
 * Backs a Revit filter dialog that sorts the currently highlighted topography elements into up to
 * three categories (border points, internal points, blocked points) and lets the user choose which
 * categories stay highlighted. The constructor resolves the highlight and topo managers from the
 * IoC container, builds the category items, and then works out the checked total and whether the
 * check-all and check-none buttons are enabled. Each item's IsCheckedChanged event recomputes
 * those three values. Apply and Ok push every item's checked state to the highlight manager, then
 * regenerate the document and refresh the active view. Ok and Cancel also close the window passed
 * to them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.ViewModel
{
    internal class FilterWindowViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
        private readonly ITopoManager _topoManager;
        private IList<ListViewItem> _items;
        private int _wholeCount;
        private bool _isCheckAllActive;
        private bool _isCheckNoneActive;
        private readonly Document _doc;
        private readonly UIDocument _uiDoc;

        /// <summary>
        /// A new command object is created each time this property is read.
        /// </summary>
        public RelayCommand CheckAllCommand
        {
            get
            {
                return new RelayCommand(this.CheckAll, null);
            }
        }

        public RelayCommand CheckNoneCommand
        {
            get
            {
                return new RelayCommand(this.CheckNone, null);
            }
        }

        public RelayCommand<ICloseable> CancelCommand
        {
            get
            {
                return new RelayCommand<ICloseable>(this.Cancel);
            }
        }

        public RelayCommand<ICloseable> OkCommand
        {
            get
            {
                return new RelayCommand<ICloseable>(this.Ok);
            }
        }

        public RelayCommand ApplyCommand
        {
            get
            {
                return new RelayCommand(this.Apply, null);
            }
        }

        public string IconUri
        {
            get
            {
                // AssemblyName.ToString yields the assembly's display name (name, version,
                // culture, public key token), not a file path.
                var version = Assembly.GetExecutingAssembly().GetName();
                return $"{version}";
            }
        }

        private void Apply(object obj)
        {
            RehighlightSelectedCategories();
        }

        private void RehighlightSelectedCategories()
        {
            // Every item is processed, checked or not, so unchecked categories are actively
            // unhighlighted rather than left as they were.
            foreach (var item in Items)
            {
                var highlightAction = item.IsChecked ? HighlightAction.Highlight : HighlightAction.NotHighlight;
                _highlightedTopoElementsManager.ProcessHighlightedElements(item.Elements, highlightAction);
            }
            // Regenerate updates the model after the highlight changes, then RefreshActiveView
            // redraws the view so the new state is visible.
            _doc.Regenerate();
            _uiDoc.RefreshActiveView();
        }

        private void Ok(ICloseable obj)
        {
            RehighlightSelectedCategories();
            // When no window is passed, the highlights are still applied and nothing is closed.
            obj?.Close();
        }

        private void Cancel(ICloseable obj)
        {
            obj?.Close();
        }

        private void CheckNone(object obj)
        {
            foreach (var item in Items)
            {
                item.IsChecked = false;
            }
        }

        private void CheckAll(object obj)
        {
            foreach (var item in Items)
            {
                item.IsChecked = true;
            }
        }

        public FilterWindowViewModel(UIApplication uiApp)
        {
            // ActiveUIDocument is dereferenced directly, so a document must be open in Revit when
            // this view model is created.
            _doc = uiApp.ActiveUIDocument.Document;
            _uiDoc = uiApp.ActiveUIDocument;
            _highlightedTopoElementsManager = IoCContainer.ResolveMain<IHighlightedTopoElementsManager>();
            _topoManager = IoCContainer.ResolveMain<ITopoManager>();
            var hightlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();
            // Items must be assigned before the three calls below, because each of them reads
            // Items.
            Items = CollectItems(hightlightedElements);
            CalculateWholeCount();
            CheckIsCheckAllActive();
            CheckIsCheckNoneActive();
        }

        private void CalculateWholeCount()
        {
            // Only checked items count. For example, a checked border item with Count 5 and an
            // unchecked internal item with Count 12 give 5.
            WholeCount = Items.Where(x => x.IsChecked).Sum(x => x.Count);
        }

        private IList<ListViewItem> CollectItems(IList<IHighlightElement> topoHighlightedElements)
        {
            var items = new List<ListViewItem>();
            var borderPoints = CollectBorderPoints(topoHighlightedElements);
            // Internal points are the ITopoPoint elements that are not on the boundary, so border
            // and internal points never overlap.
            var internalPoints = topoHighlightedElements.OfType<ITopoPoint>().Except(borderPoints).ToList();
            // Blocked points are selected by Type alone, so an ITopoPoint whose type is
            // BlockedPoint also appears in the border or internal list.
            var blockedPoints = topoHighlightedElements.Where(x => x.Type.Equals(TopoHighlightedElementType.BlockedPoint)).ToList();
            // Empty categories are skipped, so Items can be empty. In that case WholeCount is 0
            // and both button flags are false.
            if (borderPoints.Any())
                items.Add(new ListViewItem(FilterWindowCategories.BorderPoints, borderPoints.Cast<IHighlightElement>().ToList()));
            if (internalPoints.Any())
                items.Add(new ListViewItem(FilterWindowCategories.InternalPoints, internalPoints.Cast<IHighlightElement>().ToList()));
            if (blockedPoints.Any())
                items.Add(new ListViewItem(FilterWindowCategories.BlockedPoints, blockedPoints));
            foreach (var item in items)
            {
                // This subscription is what keeps WholeCount and the button states in step with
                // the checkboxes after construction.
                item.IsCheckedChanged += ItemIsCheckedChanged;
            }
            return items;
        }

        private void ItemIsCheckedChanged()
        {
            CheckIsCheckAllActive();
            CheckIsCheckNoneActive();
            CalculateWholeCount();
        }

        private IList<ITopoPoint> CollectBorderPoints(IList<IHighlightElement> topoHighlightedElements)
        {
            // The boundary checks run while the points tree is still alive. ToList forces them to
            // run before the using block disposes the tree, which a lazily evaluated query
            // returned from here would not do.
            using (var loops = _topoManager.GetTopoElement().InitPointsTree())
            {
                var points = topoHighlightedElements.OfType<ITopoPoint>().Where(x => _topoManager.IsBoundaryPoint(x.XYZPoint)).ToList();
                return points;
            }
        }

        public IList<ListViewItem> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged(); }
        }

        public int WholeCount
        {
            get { return _wholeCount; }
            set { _wholeCount = value; OnPropertyChanged(); }
        }

        public bool IsCheckAllActive
        {
            get { return _isCheckAllActive; }
            set { _isCheckAllActive = value; OnPropertyChanged(); }
        }

        public bool IsCheckNoneActive
        {
            get { return _isCheckNoneActive; }
            set { _isCheckNoneActive = value; OnPropertyChanged(); }
        }

        private void CheckIsCheckAllActive()
        {
            // Check-all is enabled when at least one item is unchecked.
            IsCheckAllActive = Items.Any(x => x.IsChecked == false);
        }

        private void CheckIsCheckNoneActive()
        {
            // Check-none is enabled when at least one item is checked.
            IsCheckNoneActive = Items.Any(x => x.IsChecked == true);
        }
    }
}

/*
 * Code-behind for a WPF control that lists the layers and objects of one Rhino file in a DataGrid
 * tree and links user actions to the Revit document and to ExternalCivilDataViewModel. Expand and
 * show buttons change flags on LayerElement rows. The show button also sends the new Show/Hide
 * state up to ancestors and down to descendants, then loads objects not yet enabled into Revit
 * through the view model. The other handlers open modal settings dialogs, filter rows by text,
 * cache the current selection, or pass reload and remove requests to the view model. The handlers
 * share the Revit document given to the constructor, and they require the DataContext to be an
 * ExternalCivilDataViewModel.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using OperationCanceledException = System.OperationCanceledException;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls
{
    /// <summary>
    /// Interaction logic for RhinoFileControl.xaml
    /// </summary>
    public partial class RhinoFileControl : UserControl
    {
        /// <summary>
        /// Revit document used for transactions, regeneration and element lookup, and passed on to
        /// the settings window.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Holds the Rhino objects from the latest non-empty grid selection, set in
        /// RhinoObjectsDatagrid_SelectionChanged.
        /// </summary>
        private List<RhinoObject> rhinoObjects;
        /// <summary>
        /// Descendant count above which expanding or collapsing forces a full grid refresh.
        /// Example: 5 children with 6 children each gives 5 + 30 = 35, which is more than 32, so
        /// the grid refreshes.
        /// </summary>
        private readonly int _refreshRowsCount = 32;

        /// <summary>
        /// Stores only the document. Handlers cast DataContext to ExternalCivilDataViewModel, so
        /// that view model must be the DataContext before any of them runs.
        /// </summary>
        public RhinoFileControl(Document doc)
        {
            _doc = doc;
            InitializeComponent();
            var col = RevitCategoryDataCell;
            var tpl = col.CellTemplate;
            FindName("RevitCatCombobox");
        }

        /// <summary>
        /// A left click on the button opens its context menu, which otherwise opens only on right
        /// click.
        /// </summary>
        private void contextMenuButton_Click(object sender, RoutedEventArgs args)
        {
            ((Button)sender).ContextMenu.IsOpen = true;
        }
        
        /// <summary>
        /// Works like an accordion: it collapses the expanders of every other RhinoFileControl in
        /// the same ListView, then asks the view model to preview this grid's elements. Any
        /// exception is ignored, for example when the parent is not a ListView.
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs args)
        {
            try
            {
                // Expects the expander to be this control's direct content, so its Parent is the
                // RhinoFileControl.
                RhinoFileControl curr = ((Expander)sender).Parent as RhinoFileControl;
                ListView view = curr.Parent as ListView;
                view.Items.OfType<RhinoFileControl>().Where(x => x != curr).ToList().ForEach(x => x.expander.IsExpanded = false);
                ((ExternalCivilDataViewModel)this.DataContext).ChangeElementsPreview(RhinoObjectsDatagrid);
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Hidden direct children become visible, and visible ones are hidden together with their
        /// whole subtree. Expanding therefore reveals one level, while collapsing hides every
        /// descendant.
        /// </summary>
        private void expandButton_Click(object sender, RoutedEventArgs args)
        {
            var layerElement = (LayerElement)((Button)sender).DataContext;
            foreach (LayerElement item in layerElement.Items)
            {
                if (item.IsVisible == false)
                {
                    item.IsVisible = true;
                }
                else
                {
                    HideTree(item);
                }
            }
            // Collapsing folds the whole subtree. A child expanded earlier starts folded when its
            // parent is expanded again.
            if (layerElement.IsExpanded == false)
            {
                layerElement.IsExpanded = true;
            }
            else
            {
                FoldTree(layerElement);
            }
            // Counts every descendant, not only the direct children, to decide whether the item
            // refresh is needed.
            var count = 0;
            GetChildCount(layerElement, ref count);
            if (count > _refreshRowsCount)
            {
                RhinoObjectsDatagrid.Items.Refresh();
            }
        }

        /// <summary>
        /// Recursively clears IsVisible on the node and on every node below it.
        /// </summary>
        private void HideTree(LayerElement layerElement)
        {
            layerElement.IsVisible = false;
            foreach (var item in layerElement.Items)
            {
                HideTree(item);
            }
        }
        
        /// <summary>
        /// Recursively clears IsExpanded on the node and on every node below it.
        /// </summary>
        private void FoldTree(LayerElement layerElement)
        {
            layerElement.IsExpanded = false;
            foreach (var item in layerElement.Items)
            {
                FoldTree(item);
            }
        }
        
        /// <summary>
        /// Adds the direct item count at each level, so the node itself is not counted. Example: 3
        /// children, one of which has 2 children, gives 3 + 2 = 5.
        /// </summary>
        private void GetChildCount(LayerElement layerElement, ref int count)
        {
            count += layerElement.Items.Count;
            foreach (var item in layerElement.Items)
            {
                GetChildCount(item, ref count);
            }
        }

        /// <summary>
        /// Hide changes to Show, and Show or ByObject changes to Hide. The new state goes to
        /// ancestors and descendants. Objects of the selected rows, not just the clicked row, are
        /// then shown, hidden or loaded.
        /// </summary>
        private void showButton_Click(object sender, RoutedEventArgs args)
        {
            var layerElement = (LayerElement)((Button)sender).DataContext;

            if (layerElement.ShowLayerRow == ShowLayerRow.Hide)
            {
                layerElement.ShowLayerRow = ShowLayerRow.Show;
            }
            else if (layerElement.ShowLayerRow == ShowLayerRow.Show || layerElement.ShowLayerRow == ShowLayerRow.ByObject)
            {
                layerElement.ShowLayerRow = ShowLayerRow.Hide;
            }

            // Ancestors take a state built from their children, and descendants copy this
            // element's state. Both calls read only the clicked element's value, so their order
            // does not change the result.
            ChangeParentsVisibility(layerElement);
            ChangeChildsVisibility(layerElement);
            var dataContext = (ExternalCivilDataViewModel)this.DataContext;
            var button = (Button)sender;
            // Walks up the visual tree to the enclosing DataGrid. The handler relies on the button
            // sitting inside a DataGrid row.
            var parent = VisualTreeHelper.GetParent(button);
            while (parent != null && parent.GetType() != typeof(DataGrid))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            DataGrid dataGrid = (DataGrid)parent;

            List<ElementId> elementIds = new List<ElementId>();
            // The selected rows decide which objects are shown, hidden or loaded.
            var allLayerElements = dataGrid.SelectedItems.Cast<LayerElement>().ToList();
            List<RhinoObject> selectedRhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(allLayerElements);

            // Every row in the grid is used to find the element group and the reference point.
            var allLayerElements1 = dataGrid.Items.Cast<LayerElement>().ToList();
            List<RhinoObject> rhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(allLayerElements1);

            var group = Utilities.GetElementGroups(rhinoObjects);
            XYZ groupPoint = new XYZ();
            var ReferencePoint = Utilities.GetGroupReferencePoint(group);
            // With no group, GetRhinoCentralPoint is called on the shapes of enabled objects
            // inside a transaction. An exception from that call is caught, so the transaction is
            // still committed.
            if (group == null)
            {
                foreach (var rhinoObject in rhinoObjects)
                {
                    if (rhinoObject.IsEnabled)
                    {
                        elementIds.AddRange(rhinoObject.Shapes);
                    }
                }
                Transaction pointTransaction = new Transaction(_doc);
                pointTransaction.Start("delete");
                try
                {
                    Utilities.GetRhinoCentralPoint(elementIds);
                }
                catch (Exception)
                {
                    var a = rhinoObjects.FirstOrDefault().CentralPoint;
                }
                pointTransaction.Commit();
            }
            else
            {
                // With a group, the reference point element's location is read as a point.
                LocationPoint location = ReferencePoint.Location as LocationPoint;
                var a = location.Point;
            }

            // One 3dm model is read from the first selected object's file path and used for every
            // load below. An empty or missing path leaves the model null.
            Rhino.FileIO.File3dm model = null;
            if (!string.IsNullOrEmpty(selectedRhinoObjects.FirstOrDefault()?.FilePath))
            {
                model = Rhino.FileIO.File3dm.Read(selectedRhinoObjects.FirstOrDefault().FilePath);
            }
            foreach (RhinoObject rhinoObject in selectedRhinoObjects)
            {
                // The object's Visisbility flag follows the element's new state: true for Show,
                // false otherwise.
                if (layerElement.ShowLayerRow == ShowLayerRow.Show)
                {
                    rhinoObject.Visisbility = true;
                }
                else
                {
                    rhinoObject.Visisbility = false;
                }
                if (layerElement.ShowLayerRow == ShowLayerRow.Show)
                {
                    // Only objects that are not yet enabled are loaded into Revit. Enabled ones
                    // just get the visibility change applied at the end.
                    if (rhinoObject.IsEnabled == false)
                    {
                        var filepath = selectedRhinoObjects.FirstOrDefault().FilePath;
                        // The check uses the first selected object's path. If that file is
                        // missing, a dialog is shown and the handler returns. SetVisibility and
                        // the grid refresh are then skipped, and objects handled earlier in the
                        // loop keep their changes.
                        if (!File.Exists(filepath))
                        {
                            TaskDialog taskDialog = new TaskDialog("Error");
                            taskDialog.MainInstruction = "The file " + filepath + " was not found anymore";
                            taskDialog.MainContent = "The file " + filepath + " was not found anymore";
                            taskDialog.Show();
                            return;
                        }
                        // Without a group, the object is loaded relative to the reference point.
                        // With a group, it is also transformed to the reference point and its
                        // geometry is cached.
                        if (group == null)
                        {
                            dataContext.LoadRhiboObject(rhinoObject,ReferencePoint, model);
                        }
                        else
                        {
                            LocationHelper.GetRevitRotation(ReferencePoint, out var rotx, out var roty, out var rotz);
                            dataContext.LoadRhiboObject(rhinoObject, ReferencePoint, model);

                            if (ReferencePoint != null)
                            {
                                Transaction transaction = new Transaction(_doc, "delete");
                                transaction.Start();
                                try
                                {
                                    ((ExternalCivilDataViewModel)this.DataContext).ApplyTransformToElement(rhinoObject, ReferencePoint);
                                    // Regenerates so the geometry read below reflects the
                                    // transform just applied.
                                    _doc.Regenerate();
                                    // The cache is rebuilt from scratch, with one ShapeGeom
                                    // holding the geometry of each shape id.
                                    rhinoObject.GeomObjects = new List<ShapeGeom>();
                                    foreach (ElementId shape in rhinoObject.Shapes)
                                    {
                                        Element element = _doc.GetElement(shape);
                                        ShapeGeom geomOb = new ShapeGeom();
                                        geomOb.ShapeId = shape;
                                        geomOb.GeometryObjects = Utilities.GetGeometryObjects(shape);
                                        rhinoObject.GeomObjects.Add(geomOb);
                                        // isApplytransForm is cleared for DirectShape elements and
                                        // for objects in the Topography category.
                                        if (element is DirectShape)
                                        {
                                            rhinoObject.isApplytransForm = false;
                                        }
                                        if (rhinoObject.RevitCategory == "Topography")
                                        {
                                            rhinoObject.isApplytransForm = false;
                                        }
                                    }
                                    transaction.Commit();
                                }
                                catch (Exception e)
                                {
                                    var a = e.Message;
                                    // Any failure rolls back the transform. The loop goes on, and
                                    // the object is still marked enabled below.
                                    transaction.RollBack();
                                }
                            }
                        }
                        // These flags stop a later Show from loading the same object again.
                        rhinoObject.IsEnabled = true;
                        rhinoObject.IsChanged = true;
                        rhinoObject.IsSetVisible = true;
                    }
                }
                else
                {
                    var a = rhinoObject.Visisbility;
                }
            }
            // The view model applies visibility to the grid. The pending row edit is then
            // committed and the items are refreshed and laid out again.
            dataContext.SetVisibility(dataGrid);
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            dataGrid.Items.Refresh();
            dataGrid.UpdateLayout();
        }
        
        /// <summary>
        /// Recurses up to the root. A single child's state is copied to the parent. With several
        /// children, the parent takes the clicked state if every sibling matches the first sibling,
        /// otherwise ByObject. Example: siblings Show and Hide make the parent ByObject, and the
        /// grandparent is then judged with that value.
        /// </summary>
        private void ChangeParentsVisibility(LayerElement layerElement)
        {
            if (layerElement.Parent == null)
            {
                return;
            }
            var parentLayerElement = layerElement.Parent;
            if (parentLayerElement.Items.Count.Equals(1))
            {
                parentLayerElement.ShowLayerRow = layerElement.ShowLayerRow;
            }
            else if (parentLayerElement.Items.Count > 1)
            {
                var bool123 = parentLayerElement.Items.All(x => x.ShowLayerRow.Equals(parentLayerElement.Items.First().ShowLayerRow));
                if (bool123)
                {
                    parentLayerElement.ShowLayerRow = layerElement.ShowLayerRow;
                }
                else
                {
                    parentLayerElement.ShowLayerRow = ShowLayerRow.ByObject;
                }
            }
            
            ChangeParentsVisibility(parentLayerElement);
        }
        
        /// <summary>
        /// Pushes the state to every descendant. Null or empty Items ends the recursion, so the
        /// whole subtree ends up with the same state.
        /// </summary>
        private void ChangeChildsVisibility(LayerElement layerElement)
        {
            if (layerElement.Items?.Any() != true)
            {
                return;
            }
            foreach(var item in layerElement.Items)
            {
                item.ShowLayerRow = layerElement.ShowLayerRow;
                ChangeChildsVisibility(item);
            }
        }

        /// <summary>
        /// Opens ImportRhinoSettingsWindow modally for the selected rows' objects. It receives the
        /// grid, the document, the RhinoStuffWindow ancestor and the view model. The setup calls
        /// run before ShowDialog.
        /// </summary>
        private void Settings_Button_Click(object sender, RoutedEventArgs e)
        {
            var settingsButton = (Button)sender;
            var parent = VisualTreeHelper.GetParent(settingsButton);
            while (parent != null && parent.GetType() != typeof(DataGrid))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            var rhinoStuffParent = VisualTreeHelper.GetParent(parent);
            // If no RhinoStuffWindow is found above the grid, the walk ends at null and the window
            // receives null.
            while (rhinoStuffParent != null && rhinoStuffParent.GetType() != typeof(RhinoStuffWindow))
            {
                rhinoStuffParent = VisualTreeHelper.GetParent(rhinoStuffParent);
            }
            DataGrid dataGrid = (DataGrid)parent;
            var elements = dataGrid.SelectedItems.Cast<LayerElement>().ToList();
            List<RhinoObject> rhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(elements);
            var window = new ImportRhinoSettingsWindow(rhinoObjects, dataGrid, _doc, (RhinoStuffWindow)rhinoStuffParent, this.DataContext);
            window.InitializeComponent();
            window.SetFamilyCombobox();
            window.SetInitialValues();
            window.ShowDialog();
            // Counts IsChanged among the selected objects. The flag may already have been set
            // elsewhere, such as when showButton_Click loads an object, not only by this dialog.
            var countChanged = rhinoObjects.Where(x => x.IsChanged).ToList().Count();
            if (countChanged > 0)
            {
                // Each selected row's category becomes the CUSTOM_CATEGORY entry, or null if its
                // list has no such entry.
                foreach (var element in elements)
                {
                    var instance = element.CategoriesForGrid.Where(x=>x.Name == ExternalCivilDataViewModel.CUSTOM_CATEGORY).FirstOrDefault();
                    element.SelectedCategoryInstance = instance;
                }
            }
        }
        
        private void GroupMenu_Click(object sender, RoutedEventArgs e)
        {
            // Only swaps the menu header between "Group" and "Ungroup". Any other header text is
            // left as it is.
            if (GroupMenu.Header.ToString() == "Ungroup")
            {
                GroupMenu.Header = "Group";
            }
            else if (GroupMenu.Header.ToString() == "Group")
            {
                GroupMenu.Header = "Ungroup";
            }
        }
        
        private void RhinoObjectsDatagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged is a bubbling routed event, so a ComboBox inside a cell raises
                // it too. Only events from the grid itself are handled.
                if (e.OriginalSource is DataGrid)
                {
                    DataGrid grid = (DataGrid)sender;
                    if (grid.SelectedItems.Count > 0)
                    {
                        var list = grid.SelectedItems.Cast<LayerElement>().ToList();
                        List<RhinoObject> rhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(list);
                        if (rhinoObjects != null && rhinoObjects.Count > 0)
                        {
                            // Caches the objects and asks the view model to select them. An empty
                            // selection, or rows with no objects, leaves the cache unchanged.
                            this.rhinoObjects = rhinoObjects;
                            ((ExternalCivilDataViewModel)this.DataContext).SelectElements(rhinoObjects);
                        }
                    }
                }
                // Marks the event handled so it does not bubble further. Any exception in the
                // handler is ignored.
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }
        
        private void ReloadMenu_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = (ExternalCivilDataViewModel)this.DataContext;
            // Climbs five logical Parent levels to reach the container the view model expects. Any
            // change in how this control is nested changes what is passed, or throws if a level is
            // missing.
            var content = ((FrameworkElement)((FrameworkElement)((FrameworkElement)((FrameworkElement)this.Parent).Parent).Parent).Parent).Parent;
            // The Rhino file path comes from the text box shown in this control.
            viewModel.Reload(content, this, rhinoFilePath.Text);
        }

        private void ReloadFromMenu_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = (ExternalCivilDataViewModel)this.DataContext;
            var content = ((FrameworkElement)((FrameworkElement)((FrameworkElement)((FrameworkElement)this.Parent).Parent).Parent).Parent).Parent;
            // Uses the same five-level climb as Reload but passes no file path.
            viewModel.ReloadFrom(content, this);
        }

        private void RemoveMenu_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = (ExternalCivilDataViewModel)this.DataContext;
            var content = ((FrameworkElement)((FrameworkElement)((FrameworkElement)((FrameworkElement)this.Parent).Parent).Parent).Parent).Parent;
            // Uses the same five-level climb to find the container that the view model removes
            // this control from.
            viewModel.Delete(content, this);
        }

        private void LayerCategoryComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            // A closed category combo box ignores the mouse wheel, so rolling over a row does not
            // change its category. Once the drop-down is open, the wheel works as usual.
            if (!comboBox.IsDropDownOpen)
            {
                e.Handled = true;
            }
        }
        
        private void filterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty text box removes the filter. Otherwise the layer ids to keep are collected
            // and a new predicate replaces the old one.
            var defaultView = System.Windows.Data.CollectionViewSource.GetDefaultView(RhinoObjectsDatagrid.ItemsSource);
            string filterText = filterTextBox.Text;
            if (defaultView != null && !string.IsNullOrEmpty(filterText))
            {
                List<Guid> FilteredLayerIds = new List<Guid>();
                foreach (LayerElement item in RhinoObjectsDatagrid.ItemsSource)
                {
                    // Both sides are lower-cased, so the match is a case-insensitive substring
                    // check on the title, the grid name, the name and the Revit category text.
                    if (item.Title.ToLower().Contains(filterText.ToLower())
                        || item.RhinoObject.NameForGrid.ToLower().Contains(filterText.ToLower())
                        || item.RhinoObject.Name.ToLower().Contains(filterText.ToLower())
                        || item.RhinoObject.RevitCategoryForGrid.ToLower().Contains(filterText.ToLower()))
                    {
                        FilteredLayerIds.Add(item.LayerId);
                        // Up to eight ancestor ids are added so a matching row keeps its path in
                        // the tree. Ancestors beyond eight levels are not added. Repeated ids do
                        // not affect the Contains lookups.
                        if (item.Parent != null)
                        {
                            var parent1 = item.Parent;
                            FilteredLayerIds.Add(parent1.LayerId);
                            if (parent1.Parent != null)
                            {
                                var parent2 = parent1.Parent;
                                FilteredLayerIds.Add(parent2.LayerId);
                                if (parent2.Parent != null)
                                {
                                    var parent3 = parent2.Parent;
                                    FilteredLayerIds.Add(parent3.LayerId);
                                    if (parent3.Parent != null)
                                    {
                                        var parent4 = parent3.Parent;
                                        FilteredLayerIds.Add(parent4.LayerId);
                                        if (parent4.Parent != null)
                                        {
                                            var parent5 = parent4.Parent;
                                            FilteredLayerIds.Add(parent5.LayerId);
                                            if (parent5.Parent != null)
                                            {
                                                var parent6 = parent5.Parent;
                                                FilteredLayerIds.Add(parent6.LayerId);
                                                if (parent6.Parent != null)
                                                {
                                                    var parent7 = parent6.Parent;
                                                    FilteredLayerIds.Add(parent7.LayerId);
                                                    if (parent7.Parent != null)
                                                    {
                                                        var parent8 = parent7.Parent;
                                                        FilteredLayerIds.Add(parent8.LayerId);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Descendant ids are added down to eight levels below the match, skipping
                        // ids already in the list.
                        if (item.Items.Count > 0)
                        {
                            foreach (LayerElement layer1 in item.Items)
                            {
                                if (!FilteredLayerIds.Contains(layer1.LayerId))
                                {
                                    FilteredLayerIds.Add(layer1.LayerId);
                                }

                                if (layer1.Items.Count > 0)
                                {
                                    foreach (LayerElement layer2 in layer1.Items)
                                    {
                                        if (!FilteredLayerIds.Contains(layer2.LayerId))
                                        {
                                            FilteredLayerIds.Add(layer2.LayerId);
                                        }

                                        if (layer2.Items.Count > 0)
                                        {
                                            foreach (LayerElement layer3 in layer2.Items)
                                            {
                                                if (!FilteredLayerIds.Contains(layer3.LayerId))
                                                {
                                                    FilteredLayerIds.Add(layer3.LayerId);
                                                }

                                                if (layer3.Items.Count > 0)
                                                {
                                                    foreach (LayerElement layer4 in layer3.Items)
                                                    {
                                                        if (!FilteredLayerIds.Contains(layer4.LayerId))
                                                        {
                                                            FilteredLayerIds.Add(layer4.LayerId);
                                                        }

                                                        if (layer4.Items.Count > 0)
                                                        {
                                                            foreach (LayerElement layer5 in layer4.Items)
                                                            {
                                                                if (!FilteredLayerIds.Contains(layer5.LayerId))
                                                                {
                                                                    FilteredLayerIds.Add(layer5.LayerId);
                                                                }

                                                                if (layer5.Items.Count > 0)
                                                                {
                                                                    foreach (LayerElement layer6 in layer5.Items)
                                                                    {
                                                                        if (!FilteredLayerIds.Contains(layer6.LayerId))
                                                                        {
                                                                            FilteredLayerIds.Add(layer6.LayerId);
                                                                        }

                                                                        if (layer6.Items.Count > 0)
                                                                        {
                                                                            foreach (LayerElement layer7 in layer6.Items)
                                                                            {
                                                                                if (!FilteredLayerIds.Contains(layer7.LayerId))
                                                                                {
                                                                                    FilteredLayerIds.Add(layer7.LayerId);
                                                                                }

                                                                                if (layer7.Items.Count > 0)
                                                                                {
                                                                                    foreach (LayerElement layer8 in layer7.Items)
                                                                                    {
                                                                                        if (!FilteredLayerIds.Contains(layer8.LayerId))
                                                                                        {
                                                                                            FilteredLayerIds.Add(layer8.LayerId);
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                defaultView.Filter = o =>
                                     {
                                         var itm = o as LayerElement;

                                         // Because && binds tighter than ||, a row passes in two
                                         // cases. Either its own layer id is collected and its
                                         // object has an empty Category, or its object's layer id
                                         // is collected and the object's own name or category text
                                         // contains the filter.
                                         return FilteredLayerIds.Contains(itm.LayerId) && string.IsNullOrEmpty(itm.RhinoObject.Category)
                                                || FilteredLayerIds.Contains(itm.RhinoObject.LayerId)
                                                && (itm.RhinoObject.NameForGrid.ToLower().Contains(filterText.ToLower())
                                                    || itm.RhinoObject.Name.ToLower().Contains(filterText.ToLower())
                                                    || itm.RhinoObject.RevitCategoryForGrid.ToLower().Contains(filterText.ToLower()));
                                     };
                // Refresh re-evaluates the predicate, which captures this keystroke's id list and
                // text.
                defaultView.Refresh();
            }
            else
            {
                // Setting the Filter to null shows every row again.
                defaultView.Filter = null;
            }
        }

        private void SetGroupWorksetMenu_Click(object sender, RoutedEventArgs e)
        {
            // Opens the workset dialog modally for this file's path. It shares the view model as
            // DataContext, and SetDefault runs before it is shown.
            var addWorkSet = new AddWorkSet(rhinoFilePath.Text);
            addWorkSet.DataContext = this.DataContext;
            addWorkSet.SetDefault();
            addWorkSet.ShowDialog();
        }

        private void SetGroupParametersMenu_Click(object sender, RoutedEventArgs e)
        {
            // Opens the parameter dialog modally for this file's path. It shares the view model as
            // DataContext, and SetDefault runs before it is shown.
            var addComment = new AddComment(rhinoFilePath.Text);
            addComment.DataContext = this.DataContext;
            addComment.SetDefault();
            addComment.ShowDialog();
        }
    }
}

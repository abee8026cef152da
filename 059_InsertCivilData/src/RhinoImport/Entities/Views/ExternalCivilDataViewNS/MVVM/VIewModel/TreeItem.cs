/*
 * Holds the view-model side of the import dialog. WarningSwallower drops warning-level failures
 * during a Revit transaction, and WindowsData keeps the dialog's choices in static properties that
 * any code can read or set. TreeItem models one node of a checkbox tree bound to the UI, with
 * nodes linked through Children. Initialize must run on the root so each child gets its _parent,
 * which the tri-state check logic uses to push a change up to the ancestors. Checking a node
 * cascades the value down, and each parent becomes true, false or null (mixed) from its children,
 * while the search methods return pruned shallow copies instead of altering the tree.
 */
using Autodesk.Revit.DB;
using g3;

using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

using Newtonsoft.Json.Linq;

using Rhino.Geometry;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Controls.Data;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using Material = Autodesk.Revit.DB.Material;
namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    public class WarningSwallower : IFailuresPreprocessor
    {
        public WarningSwallower()
        {
        }

        /// <summary>
        /// Runs inside a transaction's failure handling. Every warning-severity message is passed to
        /// DeleteWarning, so warnings raised while the model is changed are dropped without being
        /// shown to the user.
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // The empty list is replaced on the next line by the accessor's own collection.
            IList<FailureMessageAccessor> failList = new List<FailureMessageAccessor>();
            // Get all warnings
            failList = failuresAccessor.GetFailureMessages();
            foreach (FailureMessageAccessor failure in failList)
            {
                FailureDefinitionId failID = failure.GetFailureDefinitionId();

                // Only warnings are deleted; error-severity failures stay in the accessor and are
                // handled by Revit as usual.
                if (failure.GetSeverity() == FailureSeverity.Warning)
                    failuresAccessor.DeleteWarning(failure);
               
            }
            // Continue lets the transaction carry on with whatever failures remain after the
            // warnings are removed.
            return FailureProcessingResult.Continue;
        }
    }
    /// <summary>
    /// Static state shared by the dialog's windows and controls; reference-type properties are null
    /// until some code assigns them.
    /// </summary>
    public static class WindowsData
    {
        public static List<RhinoFileControl> RhinoControls { get; set; }
        public static List<RhinoObject> RhinoObjects { get; set; }
        public static bool IsImportAsCategoryChecked { get; set; }
        public static bool IsimportAsFamilyChecked { get; set; }
        public static bool IsDuplicateChecked { get; set; }
        public static string SelectedCategoryName { get; set; }
        public static string AppliedMaterialName { get; set; }
        public static string TopoTypeName { get; set; }
        public static bool ApplySystemFamily { get; set; }
        public static long SelectedFamilyInstance { get; set; }
        public static bool IsNewFamilyWindowOpen { get; set; }
        public static string NewFamilyName { get; set; }
        public static string NewFamilyCategoryName { get; set; }
        public static string NewFAmilyAppliedMaterialName { get; set; }
        public static List<RhinoStyle> RhinoRevitMaterialsList { get; set; }
        public static List<RhinoStyle> RhinoRevitLineStylesList { get; set; }
        public static Dictionary<string,Workset>WorksetFilesDictionary {get; set; }
        public static Dictionary<string, string> CommentFilesDictionary { get; set; }

    }
}

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Controls.Data
{
    /// <summary>
    /// Bindable node of the checkbox tree; every property setter raises PropertyChanged so a WPF
    /// tree view updates.
    /// </summary>
    public class TreeItem : INotifyPropertyChanged
    {
      
        /// <summary>
        /// Set only by Initialize; while it is null, a change to IsChecked is not propagated
        /// upward.
        /// </summary>
        public TreeItem _parent;

        /// <summary>
        /// Three states: true, false, or null for a parent whose children disagree.
        /// </summary>
        private bool? _isChecked = false;
        private bool isExpanded;
        private bool isEnabled;
        private bool visibility;

        private string name;


        private System.Windows.Media.Brush _foregroundColor = System.Windows.Media.Brushes.Black;

 

       



        /// <summary>
        /// The field, not the property, is used for isEnabled, so no change event fires during
        /// construction.
        /// </summary>
        public TreeItem(string name)
        {
            Name = name;
            Children = new List<TreeItem>();
            // Children was just created empty, so Count always starts at 1 here.
            Count = Children.Count == 0 ? 1 : Children.Count;
            Visibility = false;
            isEnabled = true;
        }
        /// <summary>
        /// Gets the immediate children of this node
        /// </summary>
        public List<TreeItem> Children { get; set; }
        /// <summary>
        /// Determines whether this node was initially selected.
        /// </summary>
        public bool IsInitiallySelected { get; set; }
        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count { get; set; }

        /// <summary>
        /// Compared by GetCheckedOnlyChildredItems to pick checked nodes of one kind.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Searches through the structure of underlying items
        /// </summary>
        /// <param name="predicate">The function to match on</param>
        /// <returns>Returns a tree that matches the predicate. If non match, null</returns>
        public TreeItem Search(Func<TreeItem, bool> predicate)
        {
            // A leaf is kept only if it matches itself.
            if (Children == null || Children.Count == 0)
            {
                return predicate(this) ? this : null;
            }
            else
            {

                // A matching inner node is returned whole, with all its children, even those that
                // do not match.
                if (predicate(this))
                {
                    return this;
                }

                // Each child is searched recursively; nulls are dropped so only branches with a
                // match remain.
                List<TreeItem> a = Children.Select(i => i.Search(predicate)).Where(i => i != null).ToList();
                if (a.Any())
                {
                    // MemberwiseClone is a shallow copy, so the clone shares Entity, _parent and
                    // the child nodes with the original; only its Children list is replaced,
                    // leaving the real tree unchanged.
                    var clone = (TreeItem)MemberwiseClone();
                    clone.Children = a;
                    return clone;
                }

                return null;
            }
        }

        /// <summary>
        /// Like Search, but an inner node is not tested against the predicate itself: it survives
        /// only as a pruned copy holding matching descendants. A leaf is still tested directly.
        /// </summary>
        public TreeItem SearchOnlyChild(Func<TreeItem, bool> predicate)
        {
            if (Children == null || Children.Count == 0)
            {
                if (predicate(this))
                {
                    return this;
                }
                else
                {
                    return null;
                }
            }
            else
            {

                // Children go through Search, not SearchOnlyChild, so a matching child is kept
                // with its whole subtree.
                List<TreeItem> a = Children.Select(i => i.Search(predicate)).Where(i => i != null).ToList();
                if (a.Any())
                {
                    var clone = (TreeItem)MemberwiseClone();
                    clone.Children = a;
                    return clone;
                }

                return null;
            }
        }

        /// <summary>
        /// Collects checked descendants of node depth-first, parent before its children; node
        /// itself is never included.
        /// </summary>
        public IList<TreeItem> GetCheckedItems(TreeItem node)
        {
            List<TreeItem> checkedItems = new List<TreeItem>();
            ProcessNode(node, checkedItems);
            return checkedItems;
        }

        private void ProcessNode(TreeItem node, IList<TreeItem> checkedItems)
        {
            foreach (TreeItem child in node.Children)
            {
                // Only true counts; a mixed (null) node is skipped, but its subtree is still
                // walked, so checked grandchildren appear.
                if (child.IsChecked == true)
                {
                    checkedItems.Add(child);
                }
                // Recursively process child nodes
                ProcessNode(child, checkedItems);
            }
        }

        public IList<TreeItem> GetCheckedOnlyChildredItems(TreeItem node,string type)
        {
            List<TreeItem> checkedItems = new List<TreeItem>();
            ProcessChildNode(node, checkedItems, type);
            return checkedItems;
        }

        private void ProcessChildNode(TreeItem node, IList<TreeItem> checkedItems, string type)
        {
            foreach (TreeItem child in node.Children)
            {
                // Both conditions must hold; a node failing them is still descended into.
                if (child.IsChecked == true && child.Type == type)
                {
                    checkedItems.Add(child);
                    
                }
                // Recursively process child nodes
                ProcessChildNode(child, checkedItems,type);
            }
        }

        /// <summary>
        /// Setting child.IsChecked goes through the property setter, so each uncheck also cascades
        /// to that child's children and re-evaluates its parents.
        /// </summary>
        public void UnCheckNode(TreeItem node)
        {
            foreach (TreeItem child in node.Children)
            {
                if (child.IsChecked == true)
                {
                    child.IsChecked = false;
                    // This event is raised on the instance the method is called on, not on child,
                    // whose own setter has already notified.
                    OnPropertyChanged("IsChecked");
                }
                if (child.Children.Count>0)
                {
                    UnCheckNode(child);
                }
                

            }
        }
        /// <summary>
        /// Only checked descendants change visibility; unchecked ones keep their current value,
        /// though their subtrees are still visited.
        /// </summary>
        public void SetVisibilityNode(TreeItem node,bool value)
        {
            foreach (TreeItem child in node.Children)
            {
                if (child.IsChecked == true)
                {
                    child.Visibility = value;
                    OnPropertyChanged("Visibility");
                }
                if (child.Children.Count > 0)
                {
                    SetVisibilityNode(child,value);
                }


            }
        }
        /// <summary>
        /// Sets one node; the extra event is raised on the instance the method is called on.
        /// </summary>
        public void SetVisibility(TreeItem node, bool value)
        {
               node.Visibility = value;
                OnPropertyChanged("Visibility");
        }
        /// <summary>
        /// A leaf returns sum unchanged, and each child adds its Count, the running sum, and the
        /// result of recursing with a seed of Count plus sum.
        /// </summary>
        public int CountCildren(TreeItem node, int sum)
        {
            
            foreach (TreeItem child in node.Children)
            {

                // Trace: two leaf children with Count 1 and sum 0 give 1+0+1 = 2 after the first,
                // then 1+2+3 = 6 after the second, so 6 is returned.
                sum = child.Count + sum + CountCildren(child, child.Count + sum);
                
            }
            return sum;
        }


        /// <summary>
        /// Immediately uncheck the children. Recursive
        /// </summary>
        public void UnCheckNode()
        {
            foreach (TreeItem child in Children)
            {
                if (child.IsChecked == true)
                {
                    child.IsChecked = false;
                    OnPropertyChanged("IsChecked");
                }

                // Recurses into every child, checked or not.
                child.UnCheckNode();

            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TreeItem"/> is expanded.
        /// </summary>
        /// <value><c>true</c> if this <see cref="TreeItem"/> is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // Notifies only on a real change, which keeps two-way bindings from looping.
                if (value != this.isExpanded)
                {
                    this.isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }

            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TreeItem"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if this <see cref="TreeItem"/> is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (value != this.isEnabled)
                {
                    this.isEnabled = value;
                    this.OnPropertyChanged("IsEnabled");
                }

            }
        }
        public bool Visibility
        {
            get { return visibility; }
            set
            {
                if (value != this.visibility)
                {
                    this.visibility = value;
                    this.OnPropertyChanged("Visibility");
                }

            }
        }


        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }


        /// <summary>
        /// Gets or sets the entity.
        /// </summary>
        private LayerElement entity { get; set; }

        /// <summary>
        /// Unlike the bool properties, this setter notifies even when the same value is assigned
        /// again.
        /// </summary>
        public LayerElement Entity
        {
            get { return entity; }
            set
            {
                entity = value;
                this.OnPropertyChanged("Entity");
            }
        }
       

        public System.Windows.Media.Brush ForegroundColor
        {
            get { return _foregroundColor; }
            set
            {
                _foregroundColor = value;
                this.OnPropertyChanged("ForegroundColor");
            }
        }


        /// <summary>
        /// Call once on the root after the tree is built, and again if Children lists are replaced;
        /// it links every node to its parent recursively.
        /// </summary>
        public void Initialize()
        {
            foreach (TreeItem child in this.Children)
            {
                child._parent = this;
                child.Initialize();
            }
        }

       

        #region >>> Tree Specific Members <<<<

        /// <summary>
        /// Gets or sets a value indicating whether this instance is checked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is checked; otherwise, <c>false</c>.
        /// </value>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Cascades down and reports to the parent; the extra notification fires even when
                // SetIsChecked returned early for an unchanged value.
                this.SetIsChecked(value, true, true);
                this.OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// updateChildren pushes the value down, and updateParent lets the parent recompute its
        /// state.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // This early return stops parent and child updates from bouncing back and forth
            // forever.
            if (value == _isChecked)
                return;

            _isChecked = value;

            OnPropertyChanged("IsChecked");

            // A null (mixed) value is never pushed down, so children keep their own states.
            // Children are updated with updateParent false, so the parent is re-checked once here,
            // not once per child.
            if (updateChildren && _isChecked.HasValue)
                Children.ForEach(c => c.SetIsChecked(_isChecked, true, false));
      

            // Walks upward: VerifyCheckState calls SetIsChecked with updateParent true, so each
            // ancestor is recomputed in turn.
            if (updateParent && _parent != null)
                _parent.VerifyCheckState();
            OnPropertyChanged("IsChecked");
        }
        /// <summary>
        /// Derives this node's state from its direct children: all equal gives that value, any
        /// difference gives null. Example: children true, true gives true; true, false gives null.
        /// </summary>
        private void VerifyCheckState()
        {
            // With no children the loop does not run, so the node becomes null.
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }

            }
            // updateChildren is false so the derived state does not overwrite the children it came
            // from.
            this.SetIsChecked(state, false, true);
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="prop">The prop.</param>
        private void OnPropertyChanged(string prop)
        {
            // Checked so that raising the event with no subscribers does not throw.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        #endregion


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged Members
    }
}

/*
 * Models one node in a tree of selectable items. Each node carries a view projection, a display
 * style and a detail level, plus the option lists offered for each. Selection is tri-state:
 * setting IsSelected pushes the value down to every child and recomputes each ancestor as true,
 * false, or null when its children differ. Changing a view setting copies it down to the node's
 * selected non-end children and, when the parent is selected, merges the children's values into
 * the parent, which shows ByType or a ViewOptionMapper result when they disagree. Derived classes
 * react through ChangeSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FamilyThumbnail.UI.Base;
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using PluginLib.Utils;
using TreeGridView.Tree;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;

public abstract partial class AbstractTreeItem : ViewModelBase, ITreeModel
{
    private string _name;
    private ObservableCollection<AbstractTreeItem> _childs;
    private static bool _setProp;
    protected Action<AbstractTreeItem> _settingsChanged;
    private AbstractTreeItem _parent;
    protected bool? _isSelected;
    /// <summary>
    /// Static, so one switch governs every item. While it is false, the setters skip ChangeSettings
    /// and SetValueForParent leaves ancestors untouched.
    /// </summary>
    private static bool _enabledUpdates = true;

    protected AbstractTreeItem()
    {
    }

    /// <summary>
    /// Defaults for a new item: Top projection, Shading style and, below, Fine detail level.
    /// </summary>
    private ViewProjection _viewProjection = ViewProjection.Top;
    private DisplayStyleX _displayStyle = DisplayStyleX.Shading;

    /// <summary>
    /// Each instance builds its own option lists, so adding a ByType or Various entry to one item's
    /// list leaves other items' lists untouched.
    /// </summary>
    private ObservableCollection<ViewProjection> _viewProjections = CreateViewProjections();
    private ObservableCollection<ViewDetailLevelX> _viewDetailLevels = CreateDetailLevels();
    private ObservableCollection<DisplayStyleX> _displayStyles = CreateDisplayStyles();

    private static ObservableCollection<ViewProjection> CreateViewProjections() =>
        new ObservableCollection<ViewProjection>(new[]
        {
            ViewProjection.Back,
            ViewProjection.Front,
            ViewProjection.Right,
            ViewProjection.Left,
            ViewProjection.Top,
            ViewProjection.View3D,
            ViewProjection.Section
        });
    private static ObservableCollection<ViewDetailLevelX> CreateDetailLevels() => new ObservableCollection<ViewDetailLevelX>(new[]
    {
        ViewDetailLevelX.Coarse,
        ViewDetailLevelX.Medium,
        ViewDetailLevelX.Fine
    });

    private static ObservableCollection<DisplayStyleX> CreateDisplayStyles()
    {
        var res =  new ObservableCollection<DisplayStyleX>(new[]

        {
            DisplayStyleX.Wireframe,
            DisplayStyleX.HLR,
            DisplayStyleX.Shading,
            DisplayStyleX.FlatColors,
            DisplayStyleX.Realistic,
        });

        // Textures is offered only when RevitContext.GetRevitYear reports 2024 or later, so the
        // list has five or six entries.
        if (RevitContext.GetRevitYear() >= 2024)
            res.Add(DisplayStyleX.Textures);
        
        return res;
    }
    private ViewDetailLevelX _viewDetailLevel = ViewDetailLevelX.Fine;

    private void ResetViewDetailLevels(ViewDetailLevelX viewDetailLevelX)
    {
        // Various, ByFamily and ByType are placeholder values that describe children rather than a
        // concrete level.
        List<ViewDetailLevelX> dtl = new List<ViewDetailLevelX>
        { ViewDetailLevelX.Various, ViewDetailLevelX.ByFamily, ViewDetailLevelX.ByType };
        // When a concrete level is chosen, the default list is rebuilt, which drops any
        // placeholder entry that ChangeSelectedDetailLevelForItem added. The rebuild is skipped if
        // the current list holds only placeholders.
        if (!dtl.Contains(viewDetailLevelX) && DetailLevels.Any(x => !dtl.Contains(x)))
            DetailLevels = CreateDetailLevels();
    }

    private void ResetDisplayStyles(DisplayStyleX displayStyleX)
    {
        List<DisplayStyleX> dtl = new List<DisplayStyleX>
        { DisplayStyleX.Various, DisplayStyleX.ByFamily, DisplayStyleX.ByType };
        // Same rule as ResetViewDetailLevels, applied to display styles.
        if (!dtl.Contains(displayStyleX) && DisplayStyles.Any(x => !dtl.Contains(x)))
            DisplayStyles = CreateDisplayStyles();
    }

    private void ResetViewProjections(ViewProjection viewProjection)
    {
        List<ViewProjection> dtl = new List<ViewProjection>
        { ViewProjection.Various, ViewProjection.ByFamily, ViewProjection.ByType };
        // Same rule as ResetViewDetailLevels, applied to projections.
        if (!dtl.Contains(viewProjection) && ViewProjections.Any(x => !dtl.Contains(x)))
            ViewProjections = CreateViewProjections();
    }
    public virtual IEnumerable GetChildren(object parent)
    {
        // The parent argument is ignored; the result is this item's own Children, which may be
        // null.
        return Children;
    }

    public static void EnableUpdates(bool value)
    {
        _enabledUpdates = value;
    }

    public AbstractTreeItem Parent { get => _parent; set => _parent = value; }

    public virtual bool HasChildren(object parent)
    {
        // Expects Children to be set; a null collection makes the Count access throw.
        var result = Children.Count > 0;
        return result;
    }

    public virtual void Selected()
    {
        IsSelected = true;
    }

    /// <summary>
    /// Writes the field directly instead of going through SelectedViewProjection. This means the
    /// downward copy never runs ResetViewProjections or the upward merge in
    /// SelectItemViewProjection again for each child.
    /// </summary>
    private void SetSelectedViewProjections(ViewProjection viewProjection)
    {
        _viewProjection = viewProjection;
        OnPropertyChanged(nameof(SelectedViewProjection));
        if (_enabledUpdates)
            ChangeSettings();
        // Only children that are selected and are not end elements receive the value, and the same
        // rule applies at every level below.
        if (Children?.Count > 0)
            foreach (var item in Children.Where(x => !x.IsEndElement).Where(x => x.IsSelected == true))
                item.SetSelectedViewProjections(viewProjection);
    }

    private void SelectItemViewProjection(ViewProjection viewProjection)
    {

        // Records on FamilySymbolModel whether the item being changed has children.
        FamilySymbolModel.IsSelectedParent = Children?.Any() == true;
        var isSelectedParent = Parent?.IsSelected == true;
        if (isSelectedParent)
        {
            // A lone child decides the parent's value by itself.
            if (Parent.Children.Count == 1)
            {
                Parent.ChangeSelectedViewPropertiesForItem(SelectedViewProjection);
            }
            else
            {
                var count = Parent.Children.Where(x => !x.IsEndElement)
                    .Select(x => x.SelectedViewProjection).Distinct().Count();
                // With several children, when the non-end children disagree the parent gets the
                // value that ViewOptionMapper derives for this item; otherwise it gets their shared value.
                if (count > 1)
                {
                    var result = ViewOptionMapper.GetViewProjection(this);
                    Parent.ChangeSelectedViewPropertiesForItem(result);
                }
                else
                {
                    Parent.ChangeSelectedViewPropertiesForItem(SelectedViewProjection);
                }
            }
        }

        // Placeholder values describe a mix and are not copied down, so children keep their own
        // concrete projections.
        if (viewProjection is ViewProjection.Various or ViewProjection.ByType or ViewProjection.ByFamily)
            return;
        if (Children?.Count > 0)
            foreach (var item in Children.Where(x => !x.IsEndElement).Where(x => x.IsSelected == true))
                item.SetSelectedViewProjections(viewProjection);
    }

    private void SelectItemDisplayStyle(DisplayStyleX displayStyle)
    {
        FamilySymbolModel.IsSelectedParent = Children?.Any() == true;
        var isSelectedParent = Parent?.IsSelected == true;
        if (isSelectedParent)
        {
            // When the parent already holds this style, nothing is sent up. A child changed by the
            // downward copy below therefore does not push back into the parent that set it.
            if (Parent._displayStyle != displayStyle)
                if (Parent.Children.Count == 1)
                {
                    Parent.ChangeSelectedDisplayStyleForItem(SelectedDisplayStyle);
                }
                else

                {
                    var count = Parent.Children.Where(x => !x.IsEndElement)
                        .Select(x => x.SelectedDisplayStyle).Distinct().Count();
                    // Unlike the projection case, agreeing children send nothing up here; only a
                    // disagreement reaches the parent.
                    if (count > 1)
                    {
                        var result = ViewOptionMapper.GetDisplayStyle(this);
                        Parent.ChangeSelectedDisplayStyleForItem(result);
                    }
                }
        }

        // The enum's default value and the placeholders are not copied down.
        if (displayStyle is default(DisplayStyleX) or DisplayStyleX.Various or DisplayStyleX.ByType or DisplayStyleX.ByFamily)
            return;
        // Children are updated through the public setter, so each child runs the same reset, merge
        // and descent, and its ChangeSettings fires when updates are enabled.
        if (Children?.Count > 0)
            foreach (var item in Children.Where(x => !x.IsEndElement).Where(x => x.IsSelected == true))
                item.SelectedDisplayStyle = displayStyle;
    }

    private void SelectItemViewDetailLevel(ViewDetailLevelX viewDetailLevelX)
    {
        FamilySymbolModel.IsSelectedParent = Children?.Any() == true;
        var isSelectedParent = Parent?.IsSelected == true;
        if (isSelectedParent)
        {
            // The same guard as the display style one stops a child updated from above from
            // feeding back into its parent.
            if (Parent.SelectedDetailLevel != viewDetailLevelX)
                if (Parent.Children.Count == 1)
                {
                    Parent.ChangeSelectedDetailLevelForItem(SelectedDetailLevel);
                }
                else

                {
                    var count = Parent.Children.Where(x => !x.IsEndElement).Select(x => x.SelectedDetailLevel).Distinct()
                        .Count();
                    if (count > 1)
                    {
                        var result = ViewOptionMapper.GetDetailLevel(this);
                        Parent.ChangeSelectedDetailLevelForItem(result);
                    }
                }
        }

        // Placeholder and default levels stay on this item and are not pushed to children.
        if (viewDetailLevelX is default(ViewDetailLevelX) or ViewDetailLevelX.Various or ViewDetailLevelX.ByType or ViewDetailLevelX.ByFamily)
            return;
        if (Children?.Count > 0)
            foreach (var item in Children.Where(x => !x.IsEndElement).Where(x => x.IsSelected == true))
                item.SelectedDetailLevel = viewDetailLevelX;
    }

    /// <summary>
    /// Applies a merged value from a child without calling the public setter, so children are not
    /// overwritten with it.
    /// </summary>
    private void ChangeSelectedDetailLevelForItem(ViewDetailLevelX viewDetailLevelX)
    {
        // The value is added to the option list first so a placeholder such as ByType can be shown
        // as the current selection. Reassigning the list through the property raises its change
        // notification.
        DetailLevels.AddUnic(viewDetailLevelX);
        DetailLevels = DetailLevels.ToObservCollection();
        _viewDetailLevel = viewDetailLevelX;
        OnPropertyChanged(nameof(SelectedDetailLevel));
        // The merge climbs through every selected ancestor. The parent receives ByType unless all
        // its children already hold this value, as checked by ItemsCountLessThanTwo.
        if (this.Parent?.IsSelected == true)
            if ((viewDetailLevelX != ViewDetailLevelX.ByFamily ||
                 viewDetailLevelX != ViewDetailLevelX.ByType) &&
                !ItemsCountLessThanTwo(viewDetailLevelX))
                Parent.ChangeSelectedDetailLevelForItem(ViewDetailLevelX.ByType);
            else
                Parent.ChangeSelectedDetailLevelForItem(viewDetailLevelX);
    }

    /// <summary>
    /// Projection counterpart of ChangeSelectedDetailLevelForItem, with the same order: extend the
    /// option list, store the value, notify, then climb to a selected parent.
    /// </summary>
    private void ChangeSelectedViewPropertiesForItem(ViewProjection viewProjection)
    {
        ViewProjections.AddUnic(viewProjection);
        ViewProjections = ViewProjections.ToObservCollection();
        _viewProjection = viewProjection;
        OnPropertyChanged(nameof(SelectedViewProjection));
        if (this.Parent?.IsSelected == true)
            if ((viewProjection != ViewProjection.ByFamily ||
                 viewProjection != ViewProjection.ByType) &&
                !ItemsCountLessThanTwo(viewProjection))
                Parent.ChangeSelectedViewPropertiesForItem(ViewProjection.ByType);
            else
                Parent.ChangeSelectedViewPropertiesForItem(viewProjection);
    }

    /// <summary>
    /// Returns true when no child of the parent, this item and end elements included, holds a
    /// different value. For example, siblings Fine and Fine give true; Fine and Coarse give false.
    /// It needs a non-null Parent, which the callers check first.
    /// </summary>
    private bool ItemsCountLessThanTwo(ViewDetailLevelX viewProjection)
    {
        return Parent.Children.Count(x => x.SelectedDetailLevel != viewProjection) == 0;
    }

    private bool ItemsCountLessThanTwo(ViewProjection viewProjection)
    {
        return Parent.Children.Count(x => x.SelectedViewProjection != viewProjection) == 0;
    }

    private bool ItemsCountLessThanTwo(DisplayStyleX viewProjection)
    {
        return Parent.Children.Count(x => x.SelectedDisplayStyle != viewProjection) == 0;
    }
    /// <summary>
    /// Display style counterpart of ChangeSelectedDetailLevelForItem.
    /// </summary>
    private void ChangeSelectedDisplayStyleForItem(DisplayStyleX displayStyle)
    {
        DisplayStyles.AddUnic(displayStyle);
        DisplayStyles = DisplayStyles.ToObservCollection();
        _displayStyle = displayStyle;
        OnPropertyChanged(nameof(SelectedDisplayStyle));
        if (Parent?.IsSelected == true)
            if ((displayStyle != DisplayStyleX.ByFamily || displayStyle != DisplayStyleX.ByType) &&
                !ItemsCountLessThanTwo(displayStyle))
                Parent.ChangeSelectedDisplayStyleForItem(DisplayStyleX.ByType);
            else
                Parent.ChangeSelectedDisplayStyleForItem(displayStyle);
    }
    public string Name { get => _name; set => _name = value; }

    /// <summary>
    /// Replacing the collection raises a change notification, but changes inside the collection are
    /// not reported from here.
    /// </summary>
    public ObservableCollection<AbstractTreeItem> Children
    {
        get => _childs;
        set
        {
            _childs = value;
            OnPropertyChanged(nameof(Children));
        }
    }
    /// <summary>
    /// The order of steps matters: children take the new value first, then each ancestor is
    /// recomputed from its children, and only then is the change announced.
    /// </summary>
    public bool? IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            SetValueForChildren(_isSelected);
            SetValueForParent(_isSelected);
            OnPropertyChanged(nameof(IsSelected));
        }
    }

    public ViewDetailLevelX SelectedDetailLevel
    {
        get => _viewDetailLevel;
        set
        {
            // The field is stored before SelectItemViewDetailLevel runs, because the merge reads
            // every sibling's SelectedDetailLevel, this item's included.
            _viewDetailLevel = value;
            SelectItemViewDetailLevel(value);
            ResetViewDetailLevels(_viewDetailLevel);
            OnPropertyChanged(nameof(SelectedDetailLevel));
            if (_enabledUpdates)
                ChangeSettings();
        }
    }

    public ObservableCollection<ViewProjection> ViewProjections
    {
        get => _viewProjections;
        set
        {
            _viewProjections = value;
            OnPropertyChanged(nameof(ViewProjections));
        }
    }

    public ObservableCollection<ViewDetailLevelX> DetailLevels
    {
        get => _viewDetailLevels;
        set
        {
            _viewDetailLevels = value;
            OnPropertyChanged(nameof(DetailLevels));
        }
    }

    public ObservableCollection<DisplayStyleX> DisplayStyles
    {
        get => _displayStyles;
        set
        {
            _displayStyles = value;
            OnPropertyChanged(nameof(DisplayStyles));
        }
    }

    public DisplayStyleX SelectedDisplayStyle
    {
        get => _displayStyle;
        set
        {
            _displayStyle = value;
            OnPropertyChanged(nameof(SelectedDisplayStyle));
            ResetDisplayStyles(_displayStyle);
            SelectItemDisplayStyle(_displayStyle);
            if (_enabledUpdates)
                ChangeSettings();
        }
    }


    public ViewProjection SelectedViewProjection
    {
        get => _viewProjection;
        set
        {
            // The field is stored before SelectItemViewProjection, so the distinct count over
            // siblings already sees this item's new projection.
            _viewProjection = value;
            ResetViewProjections(_viewProjection);
            SelectItemViewProjection(value);
            OnPropertyChanged(nameof(SelectedViewProjection));
            if (_enabledUpdates)
                ChangeSettings();
        }
    }

    /// <summary>
    /// Called after a setting changes on this item, unless updates are disabled through
    /// EnableUpdates.
    /// </summary>
    protected abstract void ChangeSettings();


    /// <summary>
    /// Sets this item and then every descendant to the same value, so a whole subtree can be
    /// checked or unchecked at once.
    /// </summary>
    public void SetSelected(bool? value)
    {
        IsSelected = value;
        if (Children?.Count > 0)
            Children.ForEach(x => x.SetSelected(value));
    }

    protected void SetValueForChildren(bool? value)
    {
        if (Children?.Count > 0)
            Children.ForEach(x => x.SetSelected(value));
    }

    /// <summary>
    /// The parent's field is set directly so its children are not overwritten. For example, if this
    /// item becomes true while a sibling is false, the parent becomes null. The same value is then
    /// compared at each higher level.
    /// </summary>
    protected void SetValueForParent(bool? value)
    {
        if (Parent != null && _enabledUpdates)
        {
            Parent._isSelected = Parent.Children.Any(x => x.IsSelected != value) ? null : value;
            Parent.OnPropertyChanged(nameof(IsSelected));
            Parent.SetValueForParent(value);
        }
    }

    /// <summary>
    /// Walks down to the leaves. Only leaves are checked, and parents are then derived from them.
    /// </summary>
    protected void RevalidateSelectedProp()
    {
        if (_childs?.Count > 0)
        {
            _childs.ForEach(x => x.RevalidateSelectedProp());
        }
        else
        {
            // A leaf left at null goes through the setter, which also updates its ancestors when
            // updates are enabled.
            if (IsSelected == null) IsSelected = false; //если значение сбросилось, ставим в false.
            RefreshParentsSelectedProp();
        }
    }

    private void RefreshParentsSelectedProp()
    {
        if (Parent != null)
        {
            // Unlike SetValueForParent, this runs even while updates are disabled. A parent
            // becomes null if any child is null or differs from this leaf; for example, leaves
            // true and true give true, while true and null give null.
            Parent._isSelected = Parent.Children.Any(x => x.IsSelected != IsSelected || x.IsSelected == null) ? null : IsSelected;
            Parent.RefreshParentsSelectedProp();
        }
    }

    /// <summary>
    /// Backed by a static field, so every item reads and writes the same value.
    /// </summary>
    public static bool SetProp
    {
        get => _setProp;
        set => _setProp = value;
    }
}

/*
 * Drives a dialog that lets the user narrow a set of referenced Revit elements by level and by
 * category. Each level and category becomes a FilterItem carrying how many referenced elements
 * fall under it. A master "all" flag for each group pushes its value down to every item, while
 * item changes flow back up as a three-state summary. Every change to either group recomputes
 * WholeCount from the current check marks. Order in the constructor matters: the document,
 * elements and translator come first, items are built before listeners are attached, and the
 * master flags are set last so they reach those items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.MultilangManagerNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class FilterCriteriaViewModel : INotifyPropertyChanged
{
    private Document _doc;
    private IList<FilterItem> _levelElements;
    private IList<FilterItem> _vategoryElements;
    private Boolean? _AreAllLevelsCheck;
    private Boolean? _AreAllCategoriesCheck;
    private Boolean _OkWasClicked;
    private Boolean _IsLevelGroupBoxEnabled;
    private int _WholeCount;
    private IList<Element> _ReferencedElements;
    private ITranslator _translator;
    private string _WindowTitle;

    /// <summary>The document, the referenced elements and the tool's translator, which every later step reads.</summary>
    private void _Initialize(Document doc, IList<Element> referencedElements)
    {
        _doc = doc;
        _ReferencedElements = referencedElements;
        // The translator must be set here because the constructor translates the window title
        // right after this call.
        _translator = DependencyContainer.GetTranslator();
    }

    public FilterCriteriaViewModel(Document doc,
        IList<ElementId> levelIds,
        IList<Category> categories,
        IList<Element> referencedElements)
    {
        _Initialize(doc, referencedElements);
        WindowTitle = _translator.Translate(MultiLangKey.TltFilterByCriteria);
        LevelElements = _CreateLevelElements(levelIds);
        CategoryElements = _CreateCategoryElements(categories);
        // Subscribing before the master flags are set below lets those setters push true to every
        // item.
        _SubscribeLevelCheckedChanges();
        _SubscribeCategoryCheckedChanges();
        AreAllLevelsCheck = true;
        AreAllCategoriesCheck = true;
        // The level group is disabled when no level ids were given.
        IsLevelGroupBoxEnabled = LevelElements.Any();
        _CalculateWholeCount();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        // Copying the handler to a local means a listener removed between the null check and the
        // call cannot cause a call on null.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(name));
        }
    }

    public delegate void CheckChangedHandler(bool p);
    /// <summary>
    /// Each item's SetChecked is attached to this event, so raising it sets every item in that
    /// group to the same value.
    /// </summary>
    private event CheckChangedHandler _AreAllLevelsCheckChanged;
    private event CheckChangedHandler _AreAllCategoriesCheckChanged;

    private void _SubscribeAreAllLevelsCheckChanged(CheckChangedHandler p)
    {
        _AreAllLevelsCheckChanged += p;
    }
    private void _UnsubscribeAreAllLevelsCheckChanged(CheckChangedHandler p)
    {
        _AreAllLevelsCheckChanged -= p;
    }
    private void _SubscribeAreAllCategoriesCheckChanged(CheckChangedHandler p)
    {
        _AreAllCategoriesCheckChanged += p;
    }
    private void _UnsubscribeAreAllCategoriesCheckChanged(CheckChangedHandler p)
    {
        _AreAllCategoriesCheckChanged -= p;
    }
    #region Commands
    public RelayCommand<ICloseable> CancelCommand
    {
        // A new command object is built on each read, and both commands close the given window
        // when one is passed.
        get { return new RelayCommand<ICloseable>(_ExecuteCancelCommand); }
    }
    public RelayCommand<ICloseable> OkCommand
    {
        get { return new RelayCommand<ICloseable>(_ExecuteOkCommand); }
    }
    #endregion
    private void _ExecuteOkCommand(ICloseable parameter)
    {
        // Only Ok sets this flag, so closing the window any other way leaves WasConfirmed false.
        _OkWasClicked = true;
        if (parameter != null)
            parameter.Close();
    }
    private void _ExecuteCancelCommand(ICloseable parameter)
    {
        if (parameter != null)
            parameter.Close();
    }
    private void _CalculateWholeCount()
    {
        WholeCount = _FilteredItems(_ReferencedElements).Count;
    }
    private IList<FilterItem> _CreateCategoryElements(IList<Category> categories)
    {
        IList<FilterItem> elements = categories.Select(_ => _GetItem(_)).ToList();
        return elements;
    }
    private void _SubscribeLevelCheckedChanges()
    {
        foreach (FilterItem item in LevelElements)
        {
            _SubscribeAreAllLevelsCheckChanged(item.SetChecked);
            item.AddChangedListener(_LevelCheckedChanged);
        }
        return;
    }
    private void _SubscribeCategoryCheckedChanges()
    {
        foreach (FilterItem item in CategoryElements)
        {
            _SubscribeAreAllCategoriesCheckChanged(item.SetChecked);
            item.AddChangedListener(_CategoryCheckedChanged);
        }
        return;
    }        
    private void _LevelCheckedChanged()
    {
        bool? checkState = _GetCheckState(LevelElements
            .Select(_ => _.IsChecked)
            .ToList());
        // The backing field is written directly rather than through AreAllLevelsCheck, so the
        // mixed null state is shown without being pushed back to the items; the setter would push
        // it and cast it to bool, which needs a non-null value.
        _AreAllLevelsCheck = checkState;
        OnPropertyChanged("AreAllLevelsCheck");
        _CalculateWholeCount();
    }
    private void _CategoryCheckedChanged()
    {
        bool? checkState = _GetCheckState(CategoryElements
            .Select(_ => _.IsChecked)
            .ToList());
        _AreAllCategoriesCheck = checkState;
        OnPropertyChanged("AreAllCategoriesCheck");
        _CalculateWholeCount();
    }
    private bool? _GetCheckState(List<bool> states)
    {
        // An empty list counts as all true, because All holds for no items; a mixed list such as
        // [true, false] falls through to null.
        if (states.All(_ => _ == true))
            return true;
        if (states.All(_ => _ == false))
            return false;
        return null;
    }
    private IList<FilterItem> _CreateLevelElements(IList<ElementId> ids)
    {
        return ids
            .Select(_doc.GetElement)
            .Select(_ => __GetItem(_))
            .ToList();
    }
    public IList<FilterItem> LevelElements
    {
        get { return _levelElements; }
        set { _levelElements = value; OnPropertyChanged("LevelElements"); }
    }
    public IList<FilterItem> CategoryElements
    {
        get { return _vategoryElements; }
        set { _vategoryElements = value; OnPropertyChanged("CategoryElements"); }
    }
    public Boolean? AreAllLevelsCheck
    {
        get { return _AreAllLevelsCheck; }
        set
        {
            _AreAllLevelsCheck = value;
            // Callers must assign true or false because the cast needs a non-null value, and the
            // broadcast sets every level item before the count is recomputed.
            _AreAllLevelsCheckChanged?.Invoke((bool)AreAllLevelsCheck);
            OnPropertyChanged("AreAllLevelsCheck");
            _CalculateWholeCount();
        }
    }
    public Boolean? AreAllCategoriesCheck
    {
        get { return _AreAllCategoriesCheck; }
        set
        {
            _AreAllCategoriesCheck = value;
            _AreAllCategoriesCheckChanged?.Invoke((bool)AreAllCategoriesCheck);
            OnPropertyChanged("AreAllCategoriesCheck");
            _CalculateWholeCount();
        }
    }
    public Boolean WasConfirmed()
    {
        return _OkWasClicked;
    }
    public IList<ElementId> GetCategoryElementIds()
    {
        // Only items whose IsChecked is exactly true are returned, so false and null items are
        // left out.
        return CategoryElements
            .Where(_ => _.IsChecked == true)
            .Select(_ => _.Id)
            .ToList();
    }
    public IList<ElementId> GetLevelElementIds()
    {
        return LevelElements
            .Where(_ => _.IsChecked == true)
            .Select(_ => _.Id)
            .ToList();
    }
    public Boolean IsLevelGroupBoxEnabled
    {
        get { return _IsLevelGroupBoxEnabled; }
        set { _IsLevelGroupBoxEnabled = value; OnPropertyChanged("IsLevelGroupBoxEnabled"); }
    }
    public int WholeCount
    {
        get { return _WholeCount; }
        set { _WholeCount = value; OnPropertyChanged("WholeCount"); }
    }
    public IList<Element> _FilteredItems(IList<Element> elements)
    {
        // Both sets are rebuilt on each call from the current check marks.
        HashSet<ElementId> levelIds = LevelElements
            .Where(_ => _.IsChecked == true)
            .Select(_ => _.Id)
            .ToHashSet();
        HashSet<ElementId> categoryIds = CategoryElements
            .Where(_ => _.IsChecked == true)
            .Select(_ => _.Id)
            .ToHashSet();

        // For example, an element on a checked level whose category is unchecked is dropped, while
        // an element with no level passes on its category alone.
        return elements
            .Where(_ => _IsInLevels(_, levelIds) && _IsInCategories(_, categoryIds))
            .ToList();
    }
    private Boolean _IsInLevels(Element element, HashSet<ElementId> levelIds)
    {
        ElementId id = element.LevelId;
        // Elements with no level, shown by InvalidElementId, are not filtered by level at all.
        if (id.Equals(ElementId.InvalidElementId))
            return true;

        return levelIds.Any(_ => _.Equals(id));
    }
    private Boolean _IsInCategories(Element element, HashSet<ElementId> categoryIds)
    {
        // Reads element.Category.Id, so every element passed in is expected to have a category.
        return categoryIds.Any(_ => _.Equals(element.Category.Id));
    }
    public string WindowTitle
    {
        get { return _WindowTitle; }
        set { _WindowTitle = value; OnPropertyChanged("WindowTitle"); }
    }
    #region
    private FilterItem _GetItem(Category category)
    {
        // Counts the referenced elements in this category, and the count is carried by the item.
        int count = _ReferencedElements
            .Count(_ => _.Category.Id == category.Id);
        return new FilterItem(category, count);
    }
    private FilterItem __GetItem(Element level)
    {
        // Counts the referenced elements whose LevelId matches this level's id.
        int count = _ReferencedElements
            .Count(_ => _.LevelId == level.Id);
        return new FilterItem(level, count);
    }
    #endregion
}

/*
 * Creates one styled checkbox per Revit element on the viewport's root grid and tags each with its
 * element's ElementId, so callers can show, hide, move and query a checkbox by id. Checking or
 * unchecking a box sends the id and new state to the options' CheckedAction and returns focus to
 * Revit. Focusing a box reorders the shared _elements list so that box comes first and is drawn on
 * top. RegroupCheckBoxes collects overlapping visible boxes into rows. Tags are turned back into
 * elements through the document of the first element passed in.
 */
using RevitWPFConnector.Common.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using RevitWPFConnector.Model.Interaction.CheckBoxElementsSelection;
using Forms = System.Windows.Forms;
using Point = System.Windows.Point;

/// <summary>
/// Управляет выводом флажков поверх виртуального 3DX вида для выбора элементов из перспективы интересующего вида
/// </summary>
internal sealed partial class CheckBoxPanelManager : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Unknown ids are ignored, and visibility is written only when it changes. A deselected box
    /// becomes Hidden, which is the state RegroupCheckBoxes filters out.
    /// </summary>
    public void SetCheckBoxVisibility(ElementId elementId, bool isSelected)
    {
        var checkBox = _elements.FirstOrDefault(ch => ch.Tag.Equals(elementId));
        if(checkBox is null)
            return;
        var visibility = isSelected ? Visibility.Visible : Visibility.Hidden;
        if (!checkBox.Visibility.Equals(visibility))
            checkBox.Visibility = visibility;
    }

    /// <summary>
    /// Centers the box on cursorPosition by setting its left and top margins to the point minus
    /// half its actual size. For example, a 20×16 box at (100, 50) gets margin (90, 42). Both sides
    /// are rounded to 6 digits before comparing, so tiny floating-point differences do not cause a
    /// new margin to be written.
    /// </summary>
    public void MoveCheckBox(ElementId elementId, Point cursorPosition)
    {
        var existedCheckBox = _elements?.FirstOrDefault(tr => tr.Tag.Equals(elementId));
        if(existedCheckBox is null)
            return;
        var correctOffsetX = cursorPosition.X - existedCheckBox.ActualWidth / 2;
        var correctOffsetY = cursorPosition.Y - existedCheckBox.ActualHeight / 2;
        var digits = 6;
        if(!Math.Round(existedCheckBox.Margin.Left,digits).Equals(Math.Round(correctOffsetX, digits)) || 
            !Math.Round(existedCheckBox.Margin.Top, digits).Equals(Math.Round(correctOffsetY, digits)))
            existedCheckBox.Margin = new Thickness(correctOffsetX, correctOffsetY, 0, 0);
    }

    /// <summary>
    /// Rebuilds the rows from the visible boxes, sorted by left margin. Each box joins every
    /// existing row that holds an overlapping box with a different id. If no row matches, the box
    /// starts a new row. A box can therefore land in more than one row.
    /// </summary>
    public void RegroupCheckBoxes()
    {
        var groupedElements = _elements.Where(ec => !ec.Visibility.Equals(Visibility.Hidden)).
            OrderBy(ec => ec.Margin.Left).ToList();
        _rowsOfCheckBoxes =
            new List<List<CheckBox>>();  
        foreach (var checkBox in groupedElements)
        {
            var check = false;
            foreach (var row in _rowsOfCheckBoxes)
            {
                var asd = row.Any(tr => AreIntersected(checkBox, tr) &&
                                        !((ElementId)checkBox.Tag).Equals((ElementId)tr.Tag));
                if (asd)
                {
                    check = true;
                    row.Add(checkBox);
                }
            }
            if (!check)
            {
                _rowsOfCheckBoxes.Add(new List<CheckBox>() {checkBox});
            }
        }
    }

    /// <summary>
    /// Builds rectangles from each box's margin and actual size and tests them for overlap. A null
    /// argument gives false.
    /// </summary>
    private bool AreIntersected(CheckBox first, CheckBox second)
    {
        bool areIntersected;
        if (first is null ||
            second is null)
            areIntersected = false;
        else
        {
            // With a gap of 0, SetOffsetOutside is called with zero offsets.
            var gap = 0;
            var firstRectangle = new Rect(first.Margin.Left, first.Margin.Top,
                first.ActualWidth, first.ActualHeight).SetOffsetOutside(gap, gap);
            var secondRectangle = new Rect(second.Margin.Left, second.Margin.Top,
                second.ActualWidth, second.ActualHeight).SetOffsetOutside(gap, gap);
            areIntersected = firstRectangle.IntersectsWith(secondRectangle);
        }
        return areIntersected;
    }

    /// <summary>
    /// Returns 0 for an unknown id. ActualWidth is also 0 until WPF has laid the box out.
    /// </summary>
    public double GetCheckBoxWidth(ElementId elementId)
    {
        var existedCheckBox = _elements?.FirstOrDefault(c => c.Tag.Equals(elementId));
        return existedCheckBox?.ActualWidth ?? 0;
    }

    public double GetCheckBoxHeight(ElementId elementId)
    {
        var existedCheckBox = _elements?.FirstOrDefault(c => c.Tag.Equals(elementId));
        return existedCheckBox?.ActualHeight ?? 0;
    }

    /// <summary>
    /// Removes the boxes from the grid and empties the list only when a viewport is set.
    /// </summary>
    public void ClearCheckBoxes()
    {
        if (_viewport is not null)
        {
            foreach (var element in _elements)
                _viewport.RootGrid.Children.Remove(element);
            _elements?.Clear();
        }
    }

    /// <summary>
    /// Returns false when no box has this id.
    /// </summary>
    public bool IsCheckBoxChecked(ElementId elementId)
    {
        var existedCheckBox = _elements?.FirstOrDefault(el => el.Tag.Equals(elementId));
        return existedCheckBox is null ? false : existedCheckBox.IsChecked.Value;
    }

    /// <summary>
    /// Pairs each box with the element its tag resolves to, but only while the document is valid.
    /// Boxes whose element is missing or invalid are left out. An exception for one box is
    /// swallowed so the remaining boxes are still processed.
    /// </summary>
    public Dictionary<CheckBox, Element> GetElementsByCheckBox()
    {
        Dictionary<CheckBox, Element> checkedElements = new Dictionary<CheckBox, Element>();
        foreach (var element in _elements)
        {
            try
            {
                var currentTag = (ElementId)element.Tag;
                if (currentTag != null && 
                    _document?.IsValidObject == true)
                {
                    var checkedElem = _document?.GetElement(currentTag);
                    if (checkedElem?.IsValidObject == true)
                    {
                        checkedElements.Add(element, checkedElem);
                    }
                }
            }
            catch 
            { }
        }
        return checkedElements;
    }

    /// <summary>
    /// Checks every box. Each box that was unchecked raises Checked, which can forward to
    /// CheckedAction.
    /// </summary>
    public void ArrangeZOrder()
    {
        _elements.ForEach(el => el.IsChecked = true);
    }

    /// <summary>
    /// Returns the elements of checked boxes whose id and resolved element are both valid. Returns
    /// an empty list when the document is null or invalid.
    /// </summary>
    public List<Element> GetSelectedElements()
    {
        if (_document?.IsValidObject != true)
            return new List<Element>();
        return _elements.Where(el => el.IsChecked is true)
            .Select(el => (ElementId) el.Tag)
            .Where(tag => tag.IsValidObject)
            .Select(tag => _document?.GetElement(tag))
            .Where(el => el?.IsValidObject == true).ToList();
        
    }
    public CheckBoxPanelManager(IntermediateWindowViewport3DX viewport, IEnumerable<Element> elements, 
        CheckBoxElementSelectorOptions options)
    {
        // First() throws on an empty sequence, so at least one element must be passed in.
        _document = elements.First().Document;
        _viewport = viewport;
        _elementIds = elements.Select(e => e.Id);
        _options = options;
        // Loads Resources.xaml from the executing assembly through a pack URI. The style is
        // applied only when the CheckBoxStyle key is present.
        var source = new ResourceDictionary()
        {
            Source = new Uri($"pack://application:,,,/{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name};component/Resources.xaml")
        };
        var resname = "CheckBoxStyle";
        var elemIds = _elementIds.ToList();
        for (int i = 0; i < elemIds.Count; i++)
        {
            var checkBox = new CheckBox()
            {
                Tag = elemIds[i],
                IsChecked = true,
                SnapsToDevicePixels = true
            };
            if (source.Contains(resname))
                checkBox.Style = source[resname] as Style;
            checkBox.Checked += CheckBox_Checked;
            checkBox.Unchecked += CheckBox_Unchecked;
            checkBox.GotFocus += CheckBox_GotFocus;
            _elements.Add(checkBox);
            viewport.RootGrid.Children.Add(checkBox);
            // Sets ZIndex to count − 1 − i, so earlier boxes lie on top. For example, three boxes
            // get 2, 1 and 0.
            Panel.SetZIndex(checkBox, elemIds.Count - 1 - i);
        }
    }

    /// <summary>
    /// Forwards the id with true only while _collectionChanged is true, then gives focus back to
    /// Revit.
    /// </summary>
    void CheckBox_Checked (object o, RoutedEventArgs e)
    {
        if (!_collectionChanged)
            return;
        var elementId = (ElementId)((CheckBox)o).Tag;
        _options?.CheckedAction?.Invoke(elementId, true);
        WindowTools.SetFocusToRevit();
    }

    /// <summary>
    /// Does the same as the Checked handler, but forwards false.
    /// </summary>
    void CheckBox_Unchecked (object o, RoutedEventArgs e)
    {
        if (!_collectionChanged)
            return;
        var elementId = (ElementId)((CheckBox)o).Tag;
        _options?.CheckedAction?.Invoke(elementId, false);
        WindowTools.SetFocusToRevit();
    }

    /// <summary>
    /// Moves the focused box and every box after it to the front of the list, keeping their order.
    /// For [A,B,C,D] with C focused, the list becomes [C,D,A,B] with ZIndex 3, 2, 1, 0, so C is on
    /// top. _currentRow becomes the first row that contains C. Any exception is ignored.
    /// </summary>
    void CheckBox_GotFocus(object o, RoutedEventArgs eventArgs)
    {
        try
        {
            var focusedCheckBox = (CheckBox)o;
            var elemIndex = _elements.IndexOf(focusedCheckBox);
            var sorted = _elements.Skip(elemIndex).ToList();
            foreach (var checkBox in sorted)
                _elements.Remove(checkBox);
            _elements.InsertRange(0, sorted);
            for (var i = 0; i < _elements.Count; i++)
                Panel.SetZIndex(_elements[i], _elements.Count - 1 - i);
            _currentRow = _rowsOfCheckBoxes?.FirstOrDefault(r => r.Contains(focusedCheckBox));
        }
        catch
        { }
        
    }

    /// <summary>
    /// Walks _elements from the top of the z-order and returns the first box whose margin-and-size
    /// rectangle contains the screen cursor position. The position is converted with
    /// ToPoint(ViewportFitter.BaseScale). Returns null when no box matches.
    /// </summary>
    private CheckBox GetCheckBoxUnderCursor()
    {
        CheckBox checkBoxUnderCursor = null;
        foreach (var checkBoxEl in _elements)
        {
            Rect sutableBox = new Rect(checkBoxEl.Margin.Left, checkBoxEl.Margin.Top, checkBoxEl.ActualWidth,
                checkBoxEl.ActualHeight);
            var isInsideRect = sutableBox.IsInsideRectangle(Forms.Cursor.Position.ToPoint(ViewportFitter.BaseScale));
            if (isInsideRect)
            {
                checkBoxUnderCursor = checkBoxEl;
                break;
            }

        }
        return checkBoxUnderCursor;
    }

 

    #region privates

    

    private IntermediateWindowViewport3DX _viewport;

    private IEnumerable<ElementId> _elementIds = new List<ElementId>();
    /// <summary>
    /// Index 0 is the topmost box, and each box's Tag holds its ElementId.
    /// </summary>
    private readonly List<CheckBox> _elements = new List<CheckBox>();
    /// <summary>
    /// The Checked and Unchecked handlers forward changes only while this is true.
    /// </summary>
    private bool _collectionChanged = true;
    /// <summary>
    /// Replaced with new rows on every RegroupCheckBoxes call.
    /// </summary>
    private List<List<CheckBox>> _rowsOfCheckBoxes = new List<List<CheckBox>>();
    /// <summary>
    /// Set from the rows when a box gets focus. It is null if the focused box is in no row.
    /// </summary>
    private List<CheckBox> _currentRow = new List<CheckBox>();
    private readonly CheckBoxElementSelectorOptions _options;

    private Document _document;
    #endregion

}

/*
 * View model for a dialog that lists elements, filters them by name and lets the user confirm one,
 * cancel, or ask for a new legend. Filtering always starts from the full list passed to the
 * constructor. The selection is kept while it is still shown; otherwise it moves to the first
 * shown element, and OK is enabled only while something is selected. Each command closes the view,
 * and the caller then reads IsOkConfirmed and IsCreateNewRequested to learn which button ended it.
 * Cancel sets neither.
 */
using Autodesk.Revit.DB;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using RangeLegend.Views;


sealed class RangeLegendViewModel
    : INotifyPropertyChanged
{
    private bool _create;
    private PropertyChangedEventHandler _propertyHandler;

    private IList<Element> _listBoxElements;

    private Element _selectedElement;

    private string _filterText;

    private Document _doc;

    private bool _isOkEnabled;

    /// <summary>
    /// The unfiltered list is never replaced, so an empty filter restores every element.
    /// </summary>
    private readonly IList<Element> _elements;

    private bool _createSignificantDrafting;

    public RangeLegendViewModel(Document doc, IList<Element> elements)
    {
        this.SetDoc(doc);

        this._elements = elements;

        this.ListBoxElements = elements;

        // An empty list gives a null selection, which leaves OK disabled.
        this.SelectedElement = this.ListBoxElements.FirstOrDefault();
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        add { _propertyHandler += value; }
        remove { _propertyHandler -= value; }
    }

    public RelayCommand<ICloseable> OkCommand
    {
        // Each read builds a new command object around the same method.
        get { return new RelayCommand<ICloseable>(this.Ok); }
    }

    public RelayCommand<ICloseable> CancelCommand
    {
        get { return new RelayCommand<ICloseable>(this.Cancel); }
    }

    public RelayCommand<ICloseable> CreateNewLegendCommand
    {
        get { return new RelayCommand<ICloseable>(this.Create); }
    }

    private void Create(ICloseable view)
    {
        view?.Close();
        this._createSignificantDrafting = true;
    }

    private void Cancel(ICloseable view)
    {
        view?.Close();
    }

    private void Ok(ICloseable view)
    {
        this._create = true;
        view?.Close();
    }

    protected void OnPropertyChanged(string propertyName)
    {
        _propertyHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


    /// <summary>
    /// Both outcome flags start false.
    /// </summary>
    private void SetDoc(Document doc)
    {
        this._doc = doc;
        this._create = false;
        this._createSignificantDrafting = false;
    }

    public IList<Element> ListBoxElements
    {
        get { return this._listBoxElements; }
        set
        {
            this._listBoxElements = value;
            this.OnPropertyChanged(
                nameof(
                    this.ListBoxElements));
        }
    }

    public Element SelectedElement
    {
        get { return this._selectedElement; }
        set
        {
            this._selectedElement = value;
            this.IsOkEnabled = this.SelectedElement != null;

            this.OnPropertyChanged(
                nameof(
                    this.SelectedElement));
        }
    }

    public string FilterText
    {
        get { return this._filterText; }
        set
        {
            this._filterText = value;

            // The filter "Wall" over "Wall A", "Floor" and "Wall B" shows the two walls. A
            // selection of "Floor" then moves to "Wall A", and an empty result leaves no selection
            // with OK disabled.
            this.ListBoxElements = this._elements
                .Where(this.IsContainsText)
                .ToList();

            if (!this.ListBoxElements.Contains(this.SelectedElement))
            {
                this.SelectedElement = this.ListBoxElements.FirstOrDefault();
            }


            this.OnPropertyChanged(
                nameof(
                    this.FilterText));
        }
    }

    public bool IsOkEnabled
    {
        get => this._isOkEnabled;
        set
        {
            this._isOkEnabled = value;

            this.OnPropertyChanged(
                nameof(
                    this.IsOkEnabled));
        }
    }

    public bool IsOkConfirmed()
    {
        return this._create;
    }

    public bool IsCreateNewRequested()
    {
        return this._createSignificantDrafting;
    }

    /// <summary>
    /// Ordinal, case-sensitive substring match; an empty filter matches every name.
    /// </summary>
    private bool IsContainsText(Element element)
    {
        return element.Name.Contains(this.FilterText);
    }

}

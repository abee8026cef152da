/*
 * View model for a window that creates a railing type from a chosen profile family. Construction
 * loads the suitable profiles, selects the first, collects existing type names and proposes a new
 * name. Selecting a profile opens its family document for a live preview, after disposing the
 * previous preview and closing the previous family without saving. Editing the name recolors the
 * text box and recomputes IsCreateActive, as each selection also does.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.RailingTypeManagerNS;
using PasteCurb.Common.WpfItems;
using PasteCurb.Entities.CurbCreationWindowNS.ViewModel;
using PasteCurb.IoC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

internal sealed partial class RailingTypeViewModel : INotifyPropertyChanged
{
    private Document _document;
    private RelayCommand<ICloseable> _showHidePreview;
    private RelayCommand<ICloseable> _closeWindowCommand;
    private RelayCommand<ICloseable> _createCommand;
    private RelayCommand _loadDefaultCommand;
    private List<MyProfileType> _itemList;
    private MyProfileType _selectedItem;
    private PreviewControl _previewControl;
    /// <summary>
    /// Family document opened by EditFamily for the current selection; this view model closes it
    /// when the selection changes.
    /// </summary>
    private Document _previewDocument;
    private System.Windows.Visibility _previewVisibility;
    private string _previewButtonText;
    private System.Windows.Media.SolidColorBrush _textBoxColorBrush;
    private string _newTypeName;
    private bool _isCreateActive;
    private readonly IMultiLangService _multilangManager;
    /// <summary>
    /// Names of every railing type already in the project, filled in the constructor.
    /// </summary>
    private List<string> _typeNames = new List<string>();

    public RailingTypeViewModel(Document document)
    {
        _document = document;
        _multilangManager = IoCContainer.MainResolve<IMultiLangService>();

        // The preview starts hidden, which matches the button text below that begins with Show.
        PreviewVisibility = System.Windows.Visibility.Collapsed;

        ShowHidePreview = new RelayCommand<ICloseable>(ShowHidePreviewAction);
        CloseWindowCommand = new RelayCommand<ICloseable>(Close);
        CreateCommand = new RelayCommand<ICloseable>(CreateAction);
        LoadDefaultCommand = new RelayCommand(Close);

        PreviewButtonText = "Show " + _multilangManager.GetString(MultiLangKey.btnPreviewxxText);

        // Each suitable profile from RailingTypeManager is wrapped in a MyProfileType for binding.
        ItemList = RailingTypeManager.CollectSuitableProfiles(_document).Select(b => new MyProfileType(b)).ToList();
        // Assigning through the property rather than the field opens the first profile's preview
        // at once; with no suitable profiles the value is null and no family is opened.
        SelectedItem = ItemList.FirstOrDefault();
        _typeNames = RailingTypeManager.CollectAllExistedTypes(document).Select(t => t.Name).ToList();
        NewTypeName = CreateName();
        TextBoxColorBrush = CheckName(NewTypeName) ? System.Windows.Media.Brushes.Azure : System.Windows.Media.Brushes.PaleVioletRed;
    }

    public RelayCommand<ICloseable> ShowHidePreview
    {
        get => _showHidePreview;
        private set => _showHidePreview = value;
    }

    public RelayCommand<ICloseable> CloseWindowCommand
    {
        get => _closeWindowCommand;
        private set => _closeWindowCommand = value;
    }

    public RelayCommand<ICloseable> CreateCommand
    {
        get => _createCommand;
        private set => _createCommand = value;
    }

    public RelayCommand LoadDefaultCommand
    {
        get => _loadDefaultCommand;
        private set => _loadDefaultCommand = value;
    }
    public event PropertyChangedEventHandler PropertyChanged;

    public List<MyProfileType> ItemList
    {
        get => _itemList;
        set
        {
            _itemList = value;
            OnPropertyChanged();
        }
    }

    public MyProfileType SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged();
            // The old preview control is disposed and its family document closed with false, which
            // discards any changes, before a new one is opened.
            _previewControl?.Dispose();
            _previewDocument?.Close(false);
            _previewDocument = null;
            if (value == null)
            {
                return;
            }
            var doc = _document.EditFamily(value.FamilySymbol.Family);
            _previewDocument = doc;
            // The preview uses the plan view named exactly Front revit; if the family has none, a
            // null view id is passed to PreviewControl.
            var view = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>().FirstOrDefault(v => v.Name.Equals("Front revit"));
            var preview = new PreviewControl(doc, view?.Id);
            // Zooming waits for Loaded. It targets the first generic annotation of this symbol
            // named 3D Preview, and First throws when the family contains none.
            preview.Loaded += (sender, args) =>
            {
                var fm = new FamilyInstanceFilter(doc, value.FamilySymbol.Id);
                var first = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_GenericAnnotation).WherePasses(fm).Where(ga => ga.Name.Equals("3D Preview")).ToList().First().Id;
                preview.ZoomToElement(first);
            };
            PreviewControlInst = preview;
            IsCreateActive = HasError();
        }
    }

    public PreviewControl PreviewControlInst
    {
        get => _previewControl;
        set
        {
            _previewControl = value;
        OnPropertyChanged();
        }
    }

    public System.Windows.Visibility PreviewVisibility
    {
        get => _previewVisibility;
        set
        {
            _previewVisibility = value;
            OnPropertyChanged();
        }
    }

    public string PreviewButtonText
    {
        get => _previewButtonText;
        set
        {
            _previewButtonText = value;
            OnPropertyChanged();
        }
    }

    public System.Windows.Media.SolidColorBrush TextBoxColorBrush
    {
        get => _textBoxColorBrush;
        set
        {
            _textBoxColorBrush = value;
            OnPropertyChanged();
        }
    }

    public string NewTypeName
    {
        get => _newTypeName;
        set
        {
            _newTypeName = value;
            // A name that passes CheckName gets an Azure background; any other name gets
            // PaleVioletRed.
            var short1 = CheckName(value)
                ? System.Windows.Media.Brushes.Azure
                : System.Windows.Media.Brushes.PaleVioletRed;
            TextBoxColorBrush = short1;
            OnPropertyChanged();
            // IsCreateActive takes the value of HasError after each edit, as it does after each
            // selection.
            IsCreateActive = HasError();
        }
    }

    public bool IsCreateActive
    {
        get => _isCreateActive;
        set
        {
            _isCreateActive = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Both results have private setters, so only this class sets them.
    /// </summary>
    public RailingType NewRailingType { get; private set; }
    public bool IsSucceed { get; private set; }
}

/*
 * Lets the user pick a profile family symbol and enter a name, then creates a new railing type
 * from them. Selecting a profile opens its family document and builds a preview control for it.
 * Each name change recolours the text box and recomputes whether Create is enabled. Create checks
 * the name again, stores the created type in NewRailingType and sets IsSucceed. Closing the window
 * any other way sets IsSucceed to false, so the caller reads both properties after the window
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.RailingTypeManagerNS;
using PasteCurb.Common.WpfItems;
using PasteCurb.Entities.CurbCreationWindowNS.ViewModel;
using PasteCurb.IoC;

internal sealed class CurbCreationViewModel : INotifyPropertyChanged
{
	public CurbCreationViewModel(Document doc)
	{
		this._doc = doc;
		this._multilang = IoCContainer.MainResolve<ILocalizationService>();
		this.PreviewVisibility = Visibility.Collapsed;
		this.ShowHidePreview = new RelayCommand<ICloseable>(this.ShowHidePreviewMethod);
		this.CloseWindowCommand = new RelayCommand<ICloseable>(this.CloseWindow);
		this.CreateCommand = new RelayCommand<ICloseable>(this.Create);
		this.LoadDefaultCommand = new RelayCommand(obj => this.CloseWindow(obj as ICloseable));
		this.PreviewButtonText = "> " + this._multilang.Translate2(MultiLangKey.btnPreviewxxText);
		// The list and selection are filled before the existing names, as the name checks read them afterwards.
		this.ItemList = RailingTypeManager.CollectSuitableProfiles(doc).Select(profile => new MyProfileType(profile)).ToList();
		// Setting SelectedItem opens the first preview; the GetActiveState call inside it returns
		// false because NewTypeName is still null, so the existing-names list, which is still
		// unset here, is never reached.
		this.SelectedItem = this.ItemList.FirstOrDefault();
		this._GetExistingNametYPES = RailingTypeManager.CollectAllExistedTypes(doc).Select(type => type.Name).ToList();
		// Going through the setter colours the text box and sets IsCreateActive for the default
		// name.
		this.NewTypeName = this.GetDefaultNewTypeName();
	}

	public RelayCommand<ICloseable> ShowHidePreview { get; private set; }

	public event PropertyChangedEventHandler PropertyChanged;

	protected void RaisePropertyChanged(string name)
	{
		PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
		if (propertyChanged != null)
		{
			propertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}

	public RelayCommand<ICloseable> CloseWindowCommand { get; private set; }

	public RelayCommand<ICloseable> CreateCommand { get; private set; }

	public RelayCommand LoadDefaultCommand { get; private set; }

	public List<MyProfileType> ItemList
	{
		get
		{
			return this._itemList;
		}
		set
		{
			this._itemList = value;
			this.RaisePropertyChanged("ItemList");
		}
	}

	public MyProfileType SelectedItem
	{
		get
		{
			return this._selectedItem;
		}
		set
		{
			this._selectedItem = value;
			this.RaisePropertyChanged("SelectedItem");
			// The previous preview is disposed and its family document closed even when the new
			// selection is null, so clearing the selection also removes the preview.
			PreviewControl previewControlInst = this.PreviewControlInst;
			if (previewControlInst != null)
			{
				previewControlInst.Dispose();
			}
			// The family document opened for the previous preview is closed without saving,
			// because the view model owns it.
			this._previewDocument?.Close(false);
			this._previewDocument = null;
			if (value == null)
			{
				return;
			}
			Document document = this._doc.EditFamily(value.FamilySymbol.Family);
			this._previewDocument = document;
			// The first plan view that is not a template is shown; if there is none, a null id is
			// passed on.
			ViewPlan viewPlan = new FilteredElementCollector(document).OfClass(typeof(ViewPlan)).Cast<ViewPlan>().FirstOrDefault((ViewPlan type) => !type.IsTemplate);
			PreviewControl previewControl = new PreviewControl(document, viewPlan?.Id);
			// Zoom-to-fit runs on Loaded, and only when the control's UIView is not null.
			previewControl.Loaded += delegate(object sender, RoutedEventArgs e)
			{
				UIView uiview = previewControl.UIView;
				if (uiview != null)
				{
					uiview.ZoomToFit();
				}
			};
			this.PreviewControlInst = previewControl;
			this.IsCreateActive = this.GetActiveState();
		}
	}

	public PreviewControl PreviewControlInst
	{
		get
		{
			return this._previewControlInst;
		}
		set
		{
			this._previewControlInst = value;
			this.RaisePropertyChanged("PreviewControlInst");
		}
	}

	public Visibility PreviewVisibility
	{
		get
		{
			return this._previewVisibility;
		}
		set
		{
			this._previewVisibility = value;
			this.RaisePropertyChanged("PreviewVisibility");
		}
	}

	public string PreviewButtonText
	{
		get
		{
			return this._previewButtonText;
		}
		set
		{
			this._previewButtonText = value;
			this.RaisePropertyChanged("PreviewButtonText");
		}
	}

	public SolidColorBrush TextBoxColorBrush
	{
		get
		{
			return this._textBoxColorBrushy;
		}
		set
		{
			this._textBoxColorBrushy = value;
			this.RaisePropertyChanged("TextBoxColorBrush");
		}
	}

	public string NewTypeName
	{
		get
		{
			return this._newTypeName;
		}
		set
		{
			this._newTypeName = value;
			bool flag = this.CheckNameValidity(value);
			// Azure marks a name that passes CheckNameValidity, and PaleVioletRed marks one that
			// fails it.
			this.TextBoxColorBrush = (flag ? Brushes.Azure : Brushes.PaleVioletRed);
			this.RaisePropertyChanged("NewTypeName");
			this.IsCreateActive = this.GetActiveState();
		}
	}

	public bool IsCreateActive
	{
		get
		{
			return this._isCreateActive;
		}
		set
		{
			this._isCreateActive = value;
			this.RaisePropertyChanged("IsCreateActive");
		}
	}

	public RailingType NewRailingType { get; private set; }

	public bool IsSucceed { get; private set; }

	private string GetRightNewName(string chosenName)
	{
		// Names are compared with exact, case-sensitive matching against profile family symbols in
		// the main document.
		List<string> existingNames = (from type in new FilteredElementCollector(this._doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_ProfileFamilies)
		select type.Name).ToList<string>();
		if (!existingNames.Any((string type) => type == chosenName))
		{
			return chosenName;
		}
		// Suffixes are tried from 0 upward; with "A" and "A_0_" already taken, the result is
		// "A_1_".
		int curNumber = Enumerable.Range(0, int.MaxValue).FirstOrDefault((int m) => !existingNames.Any((string type) => type == chosenName + "_" + m.ToString() + "_"));
		return chosenName + "_" + curNumber.ToString() + "_";
	}

	private void CloseWindow(ICloseable obj)
	{
		if (obj != null)
		{
			obj.Close();
		}
		// A false IsSucceed tells the caller that no type was created.
		this.IsSucceed = false;
	}

	private void ShowHidePreviewMethod(ICloseable obj)
	{
		// The button text puts the arrow before the label while the preview is collapsed and after
		// it while it is visible.
		if (this.PreviewVisibility.Equals(Visibility.Collapsed))
		{
			this.PreviewVisibility = Visibility.Visible;
			this.PreviewButtonText = this._multilang.Translate2(MultiLangKey.btnPreviewxxText) + " <";
			return;
		}
		this.PreviewVisibility = Visibility.Collapsed;
		this.PreviewButtonText = "> " + this._multilang.Translate2(MultiLangKey.btnPreviewxxText);
	}

	private bool CheckNameValidity(string name)
	{
		// A name must not be blank, must not match a railing type name collected when the view
		// model was built, and must pass Revit's NamingUtils check; later types are not added to
		// that list.
		return !string.IsNullOrWhiteSpace(name) && !this._GetExistingNametYPES.Any((string type) => type == name) && NamingUtils.IsValidName(name);
	}

	private void Create(ICloseable obj)
	{
		if (!this.SelectedItemIsNotNull())
		{
			MessageBox.Show(this._multilang.Translate2(MultiLangKey.msgSelectSomeProfile));
			return;
		}
		// The checks run in order, and each failure shows its own message and creates nothing;
		// anything CheckNameValidity still rejects gets the in-use message.
		if (this.NewTypeName == null)
		{
			MessageBox.Show(this._multilang.Translate2(MultiLangKey.msgSetValidNameForNewType));
			return;
		}
		if (!NamingUtils.IsValidName(this.NewTypeName))
		{
			MessageBox.Show(this._multilang.Translate2(MultiLangKey.msgSetValidNameForNewType));
			return;
		}
		if (!this.CheckNameValidity(this.NewTypeName))
		{
			MessageBox.Show(this._multilang.Translate2(MultiLangKey.msgNameIsAlreadyInUse));
			return;
		}
		// The new type is stored before the window closes, so it is already set when the caller
		// sees IsSucceed as true.
		this.NewRailingType = RailingTypeManager.CreateNewType(this.NewTypeName, this.SelectedItem.FamilySymbol);
		obj.Close();
		this.IsSucceed = true;
	}

	private bool GetActiveState()
	{
		// This is the same chain of checks that Create uses, so the button is enabled only when
		// Create would go ahead.
		return this.SelectedItemIsNotNull() && this.NewTypeName != null && NamingUtils.IsValidName(this.NewTypeName) && this.CheckNameValidity(this.NewTypeName);
	}

	private bool SelectedItemIsNotNull()
	{
		return this.SelectedItem != null;
	}

	private string GetDefaultNewTypeName()
	{
		// The result is made unique against existing railing type names before it becomes the
		// default.
		return this.GetUniqueRailingTypeName(StringDecryptor.kb(-400048903));
	}

	private string GetUniqueRailingTypeName(string baseName)
	{
		List<string> existingRailingTypeNames = new FilteredElementCollector(this._doc).OfClass(typeof(RailingType)).Select((Element type) => type.Name).ToList<string>();
		// The bare base name is compared case-insensitively; if "Base" exists in any casing, the
		// loop gives "Base_0_" unless that is also taken.
		if (!existingRailingTypeNames.Any((string type) => type.Equals(baseName, StringComparison.InvariantCultureIgnoreCase)))
		{
			return baseName;
		}
		int index = Enumerable.Range(0, int.MaxValue).FirstOrDefault((int m) => !existingRailingTypeNames.Any((string type) => type.Equals(baseName + "_" + m.ToString() + "_")));
		return baseName + "_" + index.ToString() + "_";
	}

	private Document _doc;

	private List<MyProfileType> _itemList;

	private MyProfileType _selectedItem;

	private PreviewControl _previewControlInst;

	/// <summary>
	/// The family document that EditFamily opened for the current preview; the next selection
	/// closes it.
	/// </summary>
	private Document _previewDocument;

	private Visibility _previewVisibility;

	private string _previewButtonText;

	private SolidColorBrush _textBoxColorBrushy;

	private string _newTypeName;

	private bool _isCreateActive;

	private readonly ILocalizationService _multilang;

	private readonly List<string> _GetExistingNametYPES;
}

/*
 * A bindable row for one family type that wraps a FamilySymbol, with every property raising
 * PropertyChanged so a bound list refreshes. The constructor has two branches. A live symbol fills
 * the id, type and family names, an optional preview image, and the element, and is marked enabled
 * and selectable. A null or invalid symbol becomes a placeholder with the default element id, the
 * none text, no picture, disabled and not selectable, and IsMultipleFamilies set to true.
 */
using System.ComponentModel;
using System.Windows.Media;
using Autodesk.Revit.DB;
using LineScatterIoC.Entities.RevitWindowNS.MVVM.VM.Supports;
using LineScatterIoC.Entities.RevitWindowNS.MVVM.View.Converters;
using LineScatterIoC_2025;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class ScatterItem : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;
	private long _SymbId = -1;
	public long SymbId
	{
		get => this._SymbId;
		set
		{
			this._SymbId = value;
			this.OnPropertyChanged(nameof(SymbId));
		}
	}

	private string _SymbName = string.Empty;
	public string SymbName
	{
		get => this._SymbName;
		set
		{
			this._SymbName = value;
			this.OnPropertyChanged(nameof(SymbName));
		}
	}

	private FamilyHeader _Family;
	public FamilyHeader Family
	{
		get => this._Family;
		set
		{
			this._Family = value;
			this.OnPropertyChanged(nameof(Family));
		}
	}

	private ImageSource _Picture;
	public ImageSource Picture
	{
		get => this._Picture;
		set
		{
			this._Picture = value;
			this.OnPropertyChanged(nameof(Picture));
		}
	}

	private bool _Enabled = false;
	public bool Enabled
	{
		get => this._Enabled;
		set
		{
			this._Enabled = value;
			this.OnPropertyChanged(nameof(Enabled));
		}
	}

	private Element _Element;
	public Element Element
	{
		get => this._Element;
		set
		{
			this._Element = value;
			this.OnPropertyChanged(nameof(Element));
		}
	}

	private bool _IsSelectable = false;
	public bool IsSelectable
	{
		get => this._IsSelectable;
		set
		{
			this._IsSelectable = value;
			this.OnPropertyChanged(nameof(IsSelectable));
		}
	}

	private bool _IsMultipleFamilies = false;
	public bool IsMultipleFamilies
	{
		get => this._IsMultipleFamilies;
		set
		{
			this._IsMultipleFamilies = value;
			this.OnPropertyChanged(nameof(IsMultipleFamilies));
		}
	}

	/// <summary>
	/// Each assignment goes through its property, so PropertyChanged fires once per field during
	/// construction, before any handler can have subscribed.
	/// </summary>
	public ScatterItem(FamilySymbol symbol)
	{
		// A null symbol makes the conditional yield null, which ?? maps to false. Null and deleted
		// symbols therefore both take the placeholder branch.
		if (symbol?.IsValidObject ?? false)
		{
			this.SymbId = symbol.Id.Value;
			this.SymbName = symbol.Name;
			this.Family = new FamilyHeader { Name = symbol.FamilyName, Id = symbol.Family.Id.ToString() };
			var bitmap = symbol.GetPreviewImage(DrawingDefaults.IconSize);
			// GetPreviewImage can return no bitmap. In that case Picture stays at its default null
			// instead of going through the converter.
			if (bitmap != null)
			{
				this.Picture = Converters.ImageConverterFromResource(bitmap);
			}
			this.Enabled = true;
			this.IsMultipleFamilies = false;
			this.IsSelectable = true;
			this.Element = symbol;
		}
		else
		{
			this.SymbId = DrawingDefaults.DefaultElementId;
			// The none text gets one trailing space appended, both here and in the family name
			// below.
			this.SymbName = General.NoneText + " ";
			this.Family = new FamilyHeader { Name = General.NoneText + " ", Id = DrawingDefaults.DefaultElementId.ToString() };
			this.Picture = null;
			this.Enabled = false;
			this.IsMultipleFamilies = true;
			this.IsSelectable = false;
			this.Element = null;
		}
	}
}

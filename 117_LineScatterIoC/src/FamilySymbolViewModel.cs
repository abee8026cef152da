/*
 * Wraps a Revit family type as a bindable list entry that carries its id, name, family header,
 * preview picture and selection flags, and raises a change event on each assignment. A null or
 * deleted symbol produces a placeholder entry instead, with the default key as its ids, translated
 * prompt text as its names, no picture and no element. The three flags set in each branch feed
 * IsFamilyAndType, which is true only for real entries.
 */
using Autodesk.Revit.DB;
using LineScatterIoC.Entities.RevitWindowNS.MVVM.VM.Supports;
using LineScatterIoC.Entities.RevitWindowNS.MVVM.View.Converters;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class FamilySymbolViewModel : INotifyPropertyChanged
{
    private long symbId = -1;
    private string symbName = string.Empty;
    private FamilyHeader family;
    private ImageSource picture;
    private bool enabled = false;
    private Element element;
    private bool isSelectable = false;
    private bool isMultipleFamilies = false;

    public FamilySymbolViewModel(FamilySymbol x)
    {
        // The cast lets one null-conditional test catch both a null symbol and one no longer valid
        // in its document; either case builds the placeholder below.
        if (((Element)x)?.IsValidObject == true)
        {
            // The element id is kept as its integer value, widened to long.
            SymbId = ((Element)x).Id.IntegerValue;
            SymbName = x.Name;
            Family = new FamilyHeader()
            {
                Name = x.FamilyName,
                Id = x.Family.Id.ToString()
            };
            // The preview is requested at the shared icon size; when none comes back, Picture
            // stays at its default of null.
            Bitmap re = x.GetPreviewImage(AppState.IconSize);
            if (re != null)
            {
                Picture = LineScatterIoC.Entities.RevitWindowNS.MVVM.View.Converters.Converters.ImageConverterFromResource(re);
            }

            Enabled = true;
            IsMultipleFamilies = false;
            IsSelectable = true;
            Element = x;
        }
        else
        {
            // The placeholder uses AppState.DefaultKey both as its symbol id and, as text, as its
            // family id, so it can be matched by that key.
            SymbId = AppState.DefaultKey;
            SymbName = "‚i" + Localizer.Translate("ƒVƒ“ƒ{ƒ‹‚ğ‘I‘ğ");
            Family = new FamilyHeader()
            {
                Name = "‚i" + Localizer.Translate("ƒVƒ“ƒ{ƒ‹‚ğ‘I‘ğ"),
                Id = AppState.DefaultKey.ToString()
            };
            Picture = null;
            // These flags make IsFamilyAndType false for the placeholder even before Element is
            // checked.
            Enabled = false;
            IsMultipleFamilies = true;
            IsSelectable = false;
            Element = null;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Setters don't compare old and new values, so every assignment raises the event, including
    /// those made in the constructor before anyone can subscribe.
    /// </summary>
    private void RaisePropertyChanged(string x)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(x));
    }

    public long SymbId
    {
        get
        {
            return symbId;
        }

        set
        {
            symbId = value;
            RaisePropertyChanged("Id");
        }
    }

    public string SymbName
    {
        get
        {
            return symbName;
        }

        set
        {
            symbName = value;
            RaisePropertyChanged("Name");
        }
    }

    public FamilyHeader Family
    {
        get
        {
            return family;
        }

        set
        {
            family = value;
            RaisePropertyChanged("Family");
        }
    }

    public ImageSource Picture
    {
        get
        {
            return picture;
        }

        set
        {
            picture = value;
            RaisePropertyChanged("Picture");
        }
    }

    public bool Enabled
    {
        get
        {
            return enabled;
        }

        set
        {
            enabled = value;
            RaisePropertyChanged("Enabled");
        }
    }

    public Element Element
    {
        get
        {
            return element;
        }

        set
        {
            element = value;
            RaisePropertyChanged("Element");
        }
    }

    public bool IsSelectable
    {
        get
        {
            return isSelectable;
        }

        set
        {
            isSelectable = value;
            RaisePropertyChanged("IsSelected");
        }
    }

    public bool IsMultipleFamilies
    {
        get
        {
            return isMultipleFamilies;
        }

        set
        {
            isMultipleFamilies = value;
            RaisePropertyChanged("IsMultipleFamilies");
        }
    }

    /// <summary>
    /// A real family type (not the "choose a symbol" placeholder) that can be placed.
    /// </summary>
    public bool IsFamilyAndType => IsSelectable && !IsMultipleFamilies && Element?.IsValidObject == true;
}

/*
 * Builds a list entry for a family type in the UI from a FamilySymbol. A live symbol yields its
 * id, a name joining family and type names, a family header, an optional preview and an enabled,
 * selectable entry. A null or deleted symbol yields a disabled placeholder with a translated name.
 * Every setter raises PropertyChanged, even when the value is unchanged.
 */
using System.ComponentModel;
using System.Windows.Media;
using Autodesk.Revit.DB;
using PlantMixParameterSettings.PlantMixParameterWPF.Converter;
using DisperseElementsNew.MVVM.VM.Supports;

internal sealed class FamilySymbolItem : INotifyPropertyChanged
{
    private FamilyHeader family;
    private ImageSource picture;
    private Element element;
    /// <summary>
    /// Holds -1 until the constructor sets it; placeholder entries use ScatterState.invalidSymbolId
    /// instead.
    /// </summary>
    private long symbId = -1L;
    private string symbName = string.Empty;
    private bool enabled;
    private bool isSelectable;
    private bool isMultipleFamilies;

    public FamilySymbolItem(FamilySymbol symbol, bool loadPreview)
    {
        bool isValid;
        // A null symbol gives null, which GetValueOrDefault turns into false, so null and deleted
        // symbols both take the placeholder branch.
        bool? validity = symbol?.IsValidObject;
        isValid = validity.GetValueOrDefault();
        if (isValid)
        {
            // The id is stored as ElementId.IntegerValue widened to long.
            SymbId = symbol.Id.IntegerValue; SymbName = symbol.Family.Name + ConstantPool.adp(469148371) + symbol.Name; Family = new FamilyHeader() { Name = symbol.FamilyName, Id = symbol.Family.Id.ToString() }; bool withPreview = loadPreview;
            if (withPreview)
            {
                // Previews are requested at ScatterState.previewSize; with loadPreview false this
                // call is skipped and Picture stays null.
                System.Drawing.Bitmap preview = symbol.GetPreviewImage(ScatterState.previewSize);
                // When Revit returns no preview, Picture stays null.
                bool hasPreview = preview != null;
                if (hasPreview)
                {
                    Picture = CommonConverter.ImageConverterFromResource(preview);
                }
            }
            Enabled = true; IsMultipleFamilies = false; IsSelectable = true; Element = symbol;
        }
        else
        {
            // The placeholder uses one translated text for both its name and its family header,
            // and carries invalidSymbolId as both id and header id. It is flagged as multiple
            // families, disabled and not selectable, with no element.
            SymbId = ScatterState.invalidSymbolId; SymbName = ConstantPool.adp(469148998) + LocalizationHelper.Translate(ConstantPool.adp(469148381)); Family = new FamilyHeader() { Name = ConstantPool.adp(469148998) + LocalizationHelper.Translate(ConstantPool.adp(469148381)), Id = ScatterState.invalidSymbolId.ToString() }; Picture = null; Enabled = false; IsMultipleFamilies = true; IsSelectable = false; Element = null;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public long SymbId
    {
        get
        {
            return symbId;
        }
        set
        {
            symbId = value; RaisePropertyChanged(ConstantPool.adp(469148407));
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
            symbName = value; RaisePropertyChanged(ConstantPool.adp(469148877));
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
            family = value; RaisePropertyChanged(ConstantPool.adp(469148386));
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
            picture = value; RaisePropertyChanged(ConstantPool.adp(469148305));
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
            enabled = value; RaisePropertyChanged(ConstantPool.adp(469148319));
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
            element = value; RaisePropertyChanged(ConstantPool.adp(469148301));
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
            isSelectable = value; RaisePropertyChanged(ConstantPool.adp(469148347));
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
            isMultipleFamilies = value; RaisePropertyChanged(ConstantPool.adp(469155730));
        }
    }
}

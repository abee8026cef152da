/*
 * One family type in a multiple-family scatter, with its no-overlap distance, amount and optional
 * percent; every setter raises PropertyChanged. The ElementId is kept out of JSON and is stored as
 * a long through a private property instead. The document-based constructor takes the no-overlap
 * distance from the symbol's width.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace DisperseElementsNew.Common.Entities.Data.MultipleFamilies;

public class MultipleFamiliesElement : INotifyPropertyChanged
{
    private ElementId _familySymbolId = ElementId.InvalidElementId;
    /// <summary>
    /// Used as the no-overlap distance whenever no symbol width is available.
    /// </summary>
    private double _noOverlap = UnitConstants.MetersToFeet;
    private double _amount = 1;
    private double? _percent = null;

    public MultipleFamiliesElement()
    {
    }

    public MultipleFamiliesElement(ElementId familySymbolId, double noOverlap, double amount, double? percent = null)
    {
        FamilySymbolId = familySymbolId ?? ElementId.InvalidElementId;
        NoOverlap = noOverlap;
        Percent = percent;
        Amount = amount;
    }

    public MultipleFamiliesElement(Document doc, ElementId familySymbolId)
    {
        FamilySymbolId = familySymbolId ?? ElementId.InvalidElementId;
        // If the id does not resolve to a live FamilySymbol, NoOverlap falls back to
        // UnitConstants.MetersToFeet.
        if (doc.GetElement(familySymbolId) is FamilySymbol fs && fs?.IsValidObject == true)
        {
            var no = RevitExtensions.GetSymbolWidth(fs);
            NoOverlap = no;
        }
        else
        {
            NoOverlap = UnitConstants.MetersToFeet;
        }

        Amount = 1;
        Percent = null;
    }

    [JsonIgnore]
    public ElementId FamilySymbolId
    {
        get => _familySymbolId;
        set
        {
            _familySymbolId = value ?? ElementId.InvalidElementId;
            OnPropertyChanged();
        }
    }

    [JsonProperty("familySymbolId")]
    private long _familySymbolIdInt
    {
        get { return _familySymbolId.Value; }
        set { _familySymbolId = new ElementId(value); }
    }

    public double NoOverlap
    {
        get => _noOverlap;
        set
        {
            _noOverlap = value;
            OnPropertyChanged();
        }
    }

    public double Amount
    {
        get => _amount;
        set
        {
            _amount = value;
            OnPropertyChanged();
        }
    }

    public double? Percent
    {
        get => _percent;
        set
        {
            _percent = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(
        [CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this,
            new PropertyChangedEventArgs(propertyName));
    }

    public MultipleFamiliesElement Clone()
    {
        // The copy gets none of this instance's PropertyChanged subscribers.
        return new MultipleFamiliesElement(FamilySymbolId, NoOverlap, Amount, Percent);
    }
}

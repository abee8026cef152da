using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Controls;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds the elevation offset, density and face mode settings shown in a form.
/// </summary>
internal sealed partial class ElevationViewModel: INotifyPropertyChanged
{
    /// <summary>
    /// Backing delegate for PropertyChanged; only ever replaced through Interlocked.CompareExchange
    /// in the add and remove accessors.
    /// </summary>
    private PropertyChangedEventHandler? _propertyChanged;

    /// <summary>
    /// Occurs when a property value changes, supporting INotifyPropertyChanged.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged
    {
        add
        {
            // Lock-free subscribe: build the combined delegate from a snapshot and publish it only
            // if no other thread changed the field meanwhile, otherwise retry with the newer
            // value.
            PropertyChangedEventHandler? pl = _propertyChanged;
            PropertyChangedEventHandler? current;
            do
            {
                current = pl;
                PropertyChangedEventHandler? next = (PropertyChangedEventHandler?)Delegate.Combine(current, value);
                pl = Interlocked.CompareExchange(ref _propertyChanged, next, current);
            }
            while (pl != current);
        }
        remove
        {
            PropertyChangedEventHandler? pl = _propertyChanged;
            PropertyChangedEventHandler? current;
            do
            {
                current = pl;
                // Delegate.Remove on a handler that is not subscribed returns the list unchanged,
                // so the loop then ends after one pass.
                PropertyChangedEventHandler? next = (PropertyChangedEventHandler?)Delegate.Remove(current, value);
                pl = Interlocked.CompareExchange(ref _propertyChanged, next, current);
            }
            while (pl != current);
        }
    }

    private Document _document;
    private double _density;
    private string _addElevation;
    private SolidColorBrush _textBoxBrush;
    /// <summary>
    /// Preset density choices; 0.5 is the value the constructor sets.
    /// </summary>
    private readonly IList<double> _predefinedDensities = new List<double> { 0.0, 0.5, 1.0 };

    /// <summary>
    /// Gets or sets the Revit document.
    /// </summary>
    public Document Document
    {
        get => _document;
        set
        {
            _document = value;
            this.RaisePropertyChanged(nameof(Document));
        }
    }

    /// <summary>
    /// Gets or sets the density value.
    /// </summary>
    public double Density
    {
        get => _density;
        set
        {
            // An overload returning true means the new value needs no change, and the setter exits
            // without raising PropertyChanged.
            if (this.ApplyDensity(_density, value))
                return;

            // The stored value is the result of ApplyDensity, not the raw input, so reading
            // Density back can differ from what was assigned.
            _density = this.ApplyDensity(value);
            this.ApplyDensity();
            this.RaisePropertyChanged(nameof(Density));
        }
    }

    /// <summary>
    /// Gets or sets the height offset, validated as a length value.
    /// </summary>
    public string AddElevation
    {
        get => _addElevation;
        set
        {
            // The raw text is kept even when it does not parse, so the user can keep typing; only
            // the brush signals validity.
            _addElevation = value;
            // Only the success flag is used here; the parsed length is discarded.
            bool valid = ApplicationHost.GetUnitConverter().ConvertLength(_addElevation, InternalUnitType.UT_Length, out double _);
            this.TextBoxBrush = valid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            this.RaisePropertyChanged(nameof(AddElevation));
        }
    }

    /// <summary>
    /// Gets or sets the brush color for the textbox validation.
    /// </summary>
    public SolidColorBrush TextBoxBrush
    {
        get => _textBoxBrush;
        set
        {
            _textBoxBrush = value;
            this.RaisePropertyChanged(nameof(TextBoxBrush));
        }
    }

    /// <summary>
    /// Gets the command for setting the height offset.
    /// </summary>
    public RelayCommand HeightOffsetCommand => new(this.ApplyDensity, null);

    private MeshSource _addFaceMode;

    /// <summary>
    /// Gets or sets the mode for adding faces.
    /// </summary>
    public MeshSource AddFaceMode
    {
        get => _addFaceMode;
        set
        {
            _addFaceMode = value;
            this.RaisePropertyChanged(nameof(AddFaceMode));
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ElevationViewModel"/> class.
    /// </summary>
    public ElevationViewModel(Document document, SbData sketch)
    {
        Document = document;
        // The stored internal length is turned into display text, which also runs validation and
        // sets the initial brush.
        AddElevation = ApplicationHost.GetUnitConverter().ConvertLength(sketch.AddElevation, InternalUnitType.UT_Length);
        // Assigning through the setter runs the same density handling as a user change.
        Density = 0.5;
        AddFaceMode = sketch.Mode;
    }
}

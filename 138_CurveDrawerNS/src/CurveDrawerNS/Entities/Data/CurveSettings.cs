/*
 * Holds the editable settings for a three-part curve made of a spiral in, an arc and a spiral out,
 * exposed as properties that raise PropertyChanged. Most properties read and write straight
 * through to a lazily created InscribedCreationOptions object. SpiralInValue and SpiralOutValue
 * are kept in their own fields and tied to the radius and lengths by value² = radius × length.
 * Setting a length, the radius or a value recomputes its partner through the two Sync methods, and
 * _isSyncRadiusAndSpirals stops that write from echoing back. Clone, Equals and ToString copy,
 * compare and serialize this state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using CurveDrawerNS.Misc;
using BralaVik.Curves;
using BralaVik.Curves.Spirals.InscribedCurves;
using BralaVik.Common;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace CurveDrawerNS.Entities.Data;

public class CurveSettings : INotifyPropertyChanged {
    /// <summary>
    /// The attribute hides the backing delegate from debugger variable views; handlers are added
    /// and removed only through the PropertyChanged accessors.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PropertyChangedEventHandler? _propertyChanged;
    /// <summary>
    /// True only while a Sync method writes the partner property. The length, radius and value
    /// setters check it so that a sync does not re-enter the opposite sync and overwrite the number
    /// just set with a recomputed copy.
    /// </summary>
    private bool _isSyncRadiusAndSpirals;
    /// <summary>
    /// Created on first read by the InscribedCreationOptions getter; nearly every property reads
    /// and writes through this object.
    /// </summary>
    private InscribedCreationOptions _inscribedCreationOptions;
    /// <summary>
    /// The two spiral values live here rather than in the options object, and ToString does not
    /// write them.
    /// </summary>
    private double _spiralInValue;
    private double _spiralOutValue;
    #region CurveType
    private AssociatedSpiralType _curveType = AssociatedSpiralType.Arc;
    
    public CurveSettings() {
        
    }

    /// <summary>
    /// Copies only the radius, and writes it to the options directly rather than through
    /// CurveRadius, so both spiral values stay 0 until a later change triggers a sync.
    /// </summary>
    public CurveSettings(Arc arc) {
        this.InscribedCreationOptions.Radius = arc.Radius;
    }
    
    /// <summary>
    /// The Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
    /// calls cannot lose a handler while the delegate field is being combined.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            this._propertyChanged += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        remove {
            this._propertyChanged -= value;
        }
    }
    
    private void NotifyPropertyChanged(string propertyName) {
        // The ?. operator reads the field once, so an unsubscribe that races with this call cannot
        // turn it null between the check and the invoke.
        this._propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public AssociatedSpiralType CurveType {
        get {
            return this._curveType;
        }

        set {
            _curveType = value;
            // Arc has no spiral type of its own, so selecting it stores Clothoid in the options;
            // other values are converted by their underlying number. There is no equality check,
            // so every set raises the event.
            InscribedCreationOptions.SpiralType = (SpiralType)(value.Equals(AssociatedSpiralType.Arc) ? AssociatedSpiralType.Clothoid : value);
            this.NotifyPropertyChanged(nameof (CurveType));
        }
    }
    #endregion
    #region InscribedCurves

    
    public InscribedCreationOptions InscribedCreationOptions {
        get {
            // First access builds defaults: the default SpiralType, a radius and both lengths of
            // 0, and all three parts enabled. The setter below replaces the object without raising
            // an event or resyncing.
            if (_inscribedCreationOptions == null) {
                _inscribedCreationOptions = new InscribedCreationOptions(default(SpiralType), 0.0, 0.0, 0.0) {
                    CreateSpiralIn = true, 
                    CreateArc = true, 
                    CreateSpiralOut = true
                };
            }

            InscribedCreationOptions inscribedCreationOptions = _inscribedCreationOptions;
            return inscribedCreationOptions;
        }

        set {
            _inscribedCreationOptions = value;
        }
    }
    
    
    public bool IsSpiralIn {
        get {
            return this.InscribedCreationOptions.CreateSpiralIn;
        }

        set {
            // The three part flags pass straight through to the options and notify on every set,
            // even when the value is unchanged.
            this.InscribedCreationOptions.CreateSpiralIn = value;
            this.NotifyPropertyChanged(nameof (IsSpiralIn));
        }
    }

    public bool IsCurveRadius {
        get {
            return this.InscribedCreationOptions.CreateArc;
        }

        set {
            this.InscribedCreationOptions.CreateArc = value;
            this.NotifyPropertyChanged(nameof (IsCurveRadius));
        }
    }
        
    public bool IsSpiralOut {
        get {
            return this.InscribedCreationOptions.CreateSpiralOut;
        }

        set {
            this.InscribedCreationOptions.CreateSpiralOut = value;
            this.NotifyPropertyChanged(nameof (IsSpiralOut));
        }
    }

    public double SpiralInLength {
        get {
            return this.InscribedCreationOptions.SpiralLengthIn;
        }

        set {
            // Exact double comparison: an equal value returns with no event and no sync, which
            // also ends the chain when a sync writes back the same number.
            if (this.InscribedCreationOptions.SpiralLengthIn == value)
                return;
            this.InscribedCreationOptions.SpiralLengthIn = value;
            this.NotifyPropertyChanged(nameof (SpiralInLength));
            // Recomputes SpiralInValue from the new length; this is skipped when the set itself
            // comes from SyncSpiralsAndRadius.
            if (!this._isSyncRadiusAndSpirals)
                this.SyncRadiusAndSpirals(true);
        }
    }

    public double SpiralOutLength {
        get {
            return this.InscribedCreationOptions.SpiralLengthOut;
        }

        set {
            if (this.InscribedCreationOptions.SpiralLengthOut == value)
                return;
            this.InscribedCreationOptions.SpiralLengthOut = value;
            this.NotifyPropertyChanged(nameof (SpiralOutLength));
            if (!this._isSyncRadiusAndSpirals)
                this.SyncRadiusAndSpirals(false);
        }
    }

    public double CurveRadius {
        get {
            return this.InscribedCreationOptions.Radius;
        }

        set {
            if (this.InscribedCreationOptions.Radius == value)
                return;
            this.InscribedCreationOptions.Radius = value;
            this.NotifyPropertyChanged(nameof (CurveRadius));
            // A radius change keeps both lengths and recomputes both values. For example, lengths
            // 40 and 90 with radius 250 give values 100 and 150.
            if (!this._isSyncRadiusAndSpirals) {
                this.SyncRadiusAndSpirals(true);
                this.SyncRadiusAndSpirals(false);
            }
        }
    }

    public double SpiralInValue {
        get {
            return _spiralInValue;
        }

        set {
            if (_spiralInValue == value)
                return;
            _spiralInValue = value;
            this.NotifyPropertyChanged(nameof(SpiralInValue));
            // A value typed in directly recomputes SpiralInLength while the radius stays fixed.
            if (!this._isSyncRadiusAndSpirals)
                this.SyncSpiralsAndRadius(true);
        }
    }

    public double SpiralOutValue {
        get {
            return _spiralOutValue;
        }

        set {
            if (_spiralOutValue == value)
                return;
            _spiralOutValue = value;
            this.NotifyPropertyChanged(nameof(SpiralOutValue));
            if (!this._isSyncRadiusAndSpirals)
                this.SyncSpiralsAndRadius(false);
        }
    }
    
    /// <summary>
    /// Derives value = sqrt(radius × length). For example, radius 250 and length 40 give 100. It
    /// returns without a change when the radius is 0 or less or the length is negative, and a
    /// length of 0 gives 0.
    /// </summary>
    private void SyncRadiusAndSpirals(bool spiralIn) {
        double radiusValue = this.InscribedCreationOptions.Radius;
        if (radiusValue <= 0.0)
            return;
        double spiralValue = spiralIn ? this.InscribedCreationOptions.SpiralLengthIn : this.InscribedCreationOptions.SpiralLengthOut;
        if (spiralValue < 0.0)
            return;
        double d = Math.Sqrt(radiusValue * spiralValue);
        // The guard is set before writing, so the value setter skips SyncSpiralsAndRadius. The
        // finally block clears it even if a PropertyChanged handler throws.
        this._isSyncRadiusAndSpirals = true;
        try {
            if (spiralIn)
                this.SpiralInValue = d;
            else
                this.SpiralOutValue = d;
        }
        finally {
            this._isSyncRadiusAndSpirals = false;
        }
    }
    
    /// <summary>
    /// The inverse: length = value² / radius, for example 100² / 250 = 40. A radius of 0 or less
    /// leaves the lengths alone, which also avoids dividing by zero. Squaring drops the sign, so
    /// -100 gives the same length as 100.
    /// </summary>
    private void SyncSpiralsAndRadius(bool spiralIn) {
        double r = this.InscribedCreationOptions.Radius;
        if (r <= 0.0)
            return;
        double spiralValue = spiralIn ? this._spiralInValue : this._spiralOutValue;
        double num = spiralValue * spiralValue / r;
        this._isSyncRadiusAndSpirals = true;
        try {
            if (spiralIn)
                this.SpiralInLength = num;
            else
                this.SpiralOutLength = num;
        }
        finally {
            this._isSyncRadiusAndSpirals = false;
        }
    }
    #endregion
    public CurveSettings Clone() {
        // Uses the same Arc to Clothoid mapping as the CurveType setter.
        SpiralType spiralType = (SpiralType)(CurveType.Equals(AssociatedSpiralType.Arc) ? AssociatedSpiralType.Clothoid : CurveType);
        // The initializer runs in order. The CurveType setter first writes a spiral type into the
        // clone's default options, and the next assignment replaces them with a copy of this
        // instance's options. The spiral values are copied as fields, so no sync runs.
        CurveSettings obj = new CurveSettings() {
            _isSyncRadiusAndSpirals = true,
            CurveType = CurveType,
            InscribedCreationOptions = new InscribedCreationOptions(spiralType, InscribedCreationOptions.Radius, InscribedCreationOptions.SpiralLengthIn, InscribedCreationOptions.SpiralLengthOut) {
                CreateSpiralIn = InscribedCreationOptions.CreateSpiralIn,
                CreateArc = InscribedCreationOptions.CreateArc,
                CreateSpiralOut = InscribedCreationOptions.CreateSpiralOut
            },
            _spiralInValue = _spiralInValue,
            _spiralOutValue = _spiralOutValue
        };
        obj._isSyncRadiusAndSpirals = false;
        return obj;
    }

    /// <summary>
    /// Compares the type, the three flags and five doubles rounded to 7 decimals, so 1.00000001 and
    /// 1.0 count as equal.
    /// </summary>
    public override bool Equals(object? obj) {
        if (!(obj is CurveSettings settings))
            return false;
        const int digits = 7;
        return CurveType == settings.CurveType && InscribedCreationOptions.CreateSpiralIn == settings.InscribedCreationOptions.CreateSpiralIn && InscribedCreationOptions.CreateArc == settings.InscribedCreationOptions.CreateArc && InscribedCreationOptions.CreateSpiralOut == settings.InscribedCreationOptions.CreateSpiralOut && Math.Round(InscribedCreationOptions.SpiralLengthIn, digits) == Math.Round(settings.InscribedCreationOptions.SpiralLengthIn, digits) && Math.Round(InscribedCreationOptions.Radius, digits) == Math.Round(settings.InscribedCreationOptions.Radius, digits) && Math.Round(InscribedCreationOptions.SpiralLengthOut, digits) == Math.Round(settings.InscribedCreationOptions.SpiralLengthOut, digits) && Math.Round(_spiralInValue, digits) == Math.Round(settings._spiralInValue, digits) && Math.Round(_spiralOutValue, digits) == Math.Round(settings._spiralOutValue, digits);
    }

    /// <summary>
    /// Separates the parts of the text form (the other version writes them as "0/111/10/250.5/10").
    /// </summary>
    private const string Delimiter = "/";

    public override string ToString() {
        // The text form is the enum's number, the flags, the in-length, the radius and the
        // out-length, for example "n/101/40.000000/250.0000/90.0000".
        return $"{(int) CurveType}" + Delimiter + InscribedOptionsToString(InscribedCreationOptions);
    }
    
    private static string InscribedOptionsToString(InscribedCreationOptions curveOptions) {
        // The flags are packed as three digits in the order spiral in, arc, spiral out. Invariant
        // culture keeps '.' as the decimal separator in any locale. SpiralLengthIn gets six
        // decimals, while the radius and out-length get four.
        return 
            $"{BoolToInt(curveOptions.CreateSpiralIn)}{BoolToInt(curveOptions.CreateArc)}{BoolToInt(curveOptions.CreateSpiralOut)}" 
            + Delimiter + 
            curveOptions.SpiralLengthIn.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) 
            + Delimiter + 
            curveOptions.Radius.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture) 
            + Delimiter + 
            curveOptions.SpiralLengthOut.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture);
    }

    private static int BoolToInt(bool b) {
        return b ? 1 : 0;
    }
}

/*
 * Holds the editable parameters of one transition curve (an in-spiral, a circular arc and an
 * out-spiral, each with an on/off flag) and turns them into TransitionCreationOptions. Each
 * spiral's length L and value A are kept in step through the curve radius R by A² = R·L. Setting a
 * length, a value or the radius recomputes the partner number, and operateLengthFlag stops the
 * recomputed setter from calling back. The spiral and radius setters report changes through
 * PropertyChanged. Equals, GetHashCode and Clone all cover the same nine properties.
 */
using System;
using System.ComponentModel;
using AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using InsertCivilData;
using InsertCivilData.TransitionCreationFactoryNS;
using BralaVik;

namespace AlignmentCreator.Common.Data.Entities;

/// <summary>
/// Настройки, отвечающие за свойства кривой
/// </summary>
public class CurveSettings : INotifyPropertyChanged
{
    #region Поля



    /// <summary>
    /// Defaults give a clothoid with all three parts enabled and every number zero, so no partner
    /// is computed until a positive radius is set.
    /// </summary>
    private Enums.AssociatedSpiralType _curveType = Enums.AssociatedSpiralType.Clothoid;
    private bool _isCurveRadius = true;
    private bool _isSpiralIn = true;
    /// <summary>
    /// Lengths and values are paired per spiral: with R = 100, a length of 25 goes with a value of
    /// 50, since 50² = 100·25.
    /// </summary>
    private double _spiralInLength;
    private double _spiralInValue;
    private bool _isSpiralOut = true;
    private double _spiralOutLength;
    private double _spiralOutValue;
    private double _curveRadius;
    
    #endregion



    #region Конструктор



    #endregion



    #region Реализация INotifyPropertyChanged



    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }



    #endregion
    
    #region Свойства



    public Enums.AssociatedSpiralType CurveType { get => _curveType; set => _curveType = value; }
    public bool IsCurveRadius { get => _isCurveRadius; set => _isCurveRadius = value; }
    public bool IsSpiralIn { get => _isSpiralIn; set {_isSpiralIn = value;OnPropertyChanged(nameof(IsSpiralIn));} }
    public double SpiralInLength { get => _spiralInLength;
        set
        {
            // Exact comparison: assigning the same number raises no event and recomputes nothing.
            if (_spiralInLength == value)
                return;
            _spiralInLength = value;
            OnPropertyChanged(nameof(SpiralInLength));
            // Outside a recompute, the new length drives the value; inside one, the flag keeps
            // this setter from recomputing the value it came from.
            if (!operateLengthFlag)
            {
                calculateSpiralInLength(true);
            }
        }
    }
    public double SpiralInValue { get => _spiralInValue;
        set
        {
            if (_spiralInValue == value)
                return;
            _spiralInValue = value;
            OnPropertyChanged(nameof(SpiralInValue));
            if (!operateLengthFlag)
            {
                calculateSpiralInValue(true);
            }
        }
    }
    public bool IsSpiralOut { get => _isSpiralOut; set { _isSpiralOut = value; OnPropertyChanged(nameof(IsSpiralOut)); } }
    public double SpiralOutLength { get => _spiralOutLength;
        set
        {
            if (_spiralOutLength == value)
                return;
            _spiralOutLength = value;
            OnPropertyChanged(nameof(SpiralOutLength));
            if (!operateLengthFlag)
            {
                // Passing false directs the recompute to the out-spiral, so SpiralOutValue is
                // derived from SpiralOutLength.
                calculateSpiralInLength(false);
            }
        }
    }
    public double SpiralOutValue
    {
        get => _spiralOutValue;
        set
        {
            if (_spiralOutValue == value)
                return;
            _spiralOutValue = value;
            OnPropertyChanged(nameof(SpiralOutValue));
            if (!operateLengthFlag)
            {
                // Passing false derives SpiralOutLength from SpiralOutValue.
                calculateSpiralInValue(false);
            }
        }
    }
    
    public double CurveRadius { get => _curveRadius;
        set
        {
            if (_curveRadius == value)
                return;
            _curveRadius = value;
            OnPropertyChanged(nameof(CurveRadius));
            // A new radius re-derives both spiral values from their current lengths, keeping the
            // lengths fixed: with R = 200 and an in-length of 50, the in-value becomes 100.
            if (!operateLengthFlag)
            {
                calculateSpiralInLength(true);
                calculateSpiralInLength(false);
            }
        }
    }

    private void calculateSpiralInLength(bool isIn)
    {
        // A zero or negative radius leaves the partner untouched, which also avoids taking the
        // root of a negative product.
        if (_curveRadius <= 0)
        {
            return;
        }
        double length = isIn ? _spiralInLength : _spiralOutLength;
        // Negative lengths are skipped; a zero length gives a value of 0.
        if (length < 0)
        {
            return;
        }
        double value = Math.Sqrt(_curveRadius * length);
        // The flag is held around the assignment so the value setter does not recompute the length
        // it was just derived from; finally clears it even when a PropertyChanged handler throws.
        operateLengthFlag = true;
        try
        {
            if (isIn)
            {
                SpiralInValue = value;
            }
            else
            {
                SpiralOutValue = value;
            }
        }
        finally
        {
            operateLengthFlag = false;
        }
    }
    
    private void calculateSpiralInValue(bool isIn)
    {
        if (_curveRadius <= 0)
        {
            return;
        }
        double value = isIn ? _spiralInValue : _spiralOutValue;
        // Inverse of the length-to-value rule: a value of 50 with R = 100 gives 2500 / 100 = 25.
        // Because the value is squared, a negative value yields the same length as its positive
        // counterpart.
        double length = value * value / _curveRadius;
        operateLengthFlag = true;
        try
        {
            if (isIn)
            {
                SpiralInLength = length;
            }
            else
            {
                SpiralOutLength = length;
            }
        }
        finally
        {
            operateLengthFlag = false;
        }
        
    }
    
    public TransitionCreationOptions ToTransitionCreationOptions()
    {
            // Arc is mapped to Clothoid before the numeric cast to SpiralType; every other member,
            // Various included, is cast by its number unchanged. A disabled part passes 0 for its
            // number and false for its Create flag.
            TransitionCreationOptions options = new TransitionCreationOptions((InsertCivilData.TransitionCreationFactoryNS.SpiralType)(CurveType == Enums.AssociatedSpiralType.Arc ? Enums.AssociatedSpiralType.Clothoid : CurveType),
            IsCurveRadius ? CurveRadius : 0,
            IsSpiralIn ? SpiralInLength : 0,
            IsSpiralOut ? SpiralOutLength : 0)
        {
            CreateSpiralIn = IsSpiralIn,
            CreateArc = IsCurveRadius,
            CreateSpiralOut = IsSpiralOut
        };
        return options;
        
    }
    
    public override bool Equals(object? obj)
    {
        if (!(obj is CurveSettings other))
            return false;

        // All nine properties are compared with exact double equality, so numbers that differ only
        // by rounding make the settings unequal.
        return this.CurveType == other.CurveType &&
               this.IsSpiralIn == other.IsSpiralIn &&
               this.IsCurveRadius == other.IsCurveRadius &&
               this.IsSpiralOut == other.IsSpiralOut &&
               this.SpiralInLength == other.SpiralInLength &&
               this.CurveRadius == other.CurveRadius &&
               this.SpiralOutLength == other.SpiralOutLength &&
               this.SpiralInValue == other.SpiralInValue &&
               this.SpiralOutValue == other.SpiralOutValue;
    }
    public override int GetHashCode()
    {
        // Combines the same nine properties as Equals in a multiply-add chain, so equal settings
        // hash alike; in an unchecked context any overflow wraps around.
        int hash = 17; // Начальное значение, обычно простое число
        hash = hash * 23 + CurveType.GetHashCode();
        hash = hash * 23 + IsSpiralIn.GetHashCode();
        hash = hash * 23 + IsCurveRadius.GetHashCode();
        hash = hash * 23 + IsSpiralOut.GetHashCode();
        hash = hash * 23 + SpiralInLength.GetHashCode();
        hash = hash * 23 + CurveRadius.GetHashCode();
        hash = hash * 23 + SpiralOutLength.GetHashCode();
        hash = hash * 23 + SpiralInValue.GetHashCode();
        hash = hash * 23 + SpiralOutValue.GetHashCode();
        return hash;
    }
    /// <summary>
    /// True while a setter runs on behalf of a recompute or while Clone copies fields; it
    /// suppresses the partner recompute in the four length and value setters and in CurveRadius.
    /// </summary>
    private bool operateLengthFlag = false;
    public CurveSettings Clone()
    {
        // Object initializers run in order, so setting operateLengthFlag first makes the copied
        // lengths and values be taken as they are instead of being re-derived from the copied
        // radius.
        CurveSettings clone = new CurveSettings()
        {
            operateLengthFlag = true,
            CurveType = CurveType,
            IsCurveRadius = IsCurveRadius,
            IsSpiralIn = IsSpiralIn,
            IsSpiralOut = IsSpiralOut,
            CurveRadius = CurveRadius,
            SpiralInLength = SpiralInLength,
            SpiralInValue = SpiralInValue,
            SpiralOutLength = SpiralOutLength,
            SpiralOutValue = SpiralOutValue
        };
        // Cleared after copying so later edits on the clone recompute partners as usual.
        clone.operateLengthFlag = false;
        return clone;
    }

    #endregion
}

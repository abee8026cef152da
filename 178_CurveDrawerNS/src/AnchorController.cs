using System;
using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The value typed at a dimension: the text entered over the view, read as a number in the
/// document's length or angle units (an angle in degrees), and kept while the dimension is hidden.
/// </summary>
internal sealed class AnchorController
{
    private readonly IntPtr _windowHandle;
    private readonly InternalUnitType _unitType;
    private Units _units;
    private string _text;
    private string _cachedText;

    public AnchorController(IntPtr windowHandle, InternalUnitType unitType)
    {
        _windowHandle = windowHandle;
        _unitType = unitType;
    }

    /// <summary>
    /// Takes the units of the active document.
    /// </summary>
    public void SetDataItems(UIApplication uiApp)
    {
        _units = uiApp?.ActiveUIDocument?.Document?.GetUnits();
    }

    /// <summary>
    /// The text the value is read from.
    /// </summary>
    public void SetText(string text)
    {
        _text = text;
    }

    /// <summary>
    /// Clears the typed text, so that the dimension shows its measured value again.
    /// </summary>
    public void SetTextDimAngle()
    {
        _text = null;
    }

    /// <summary>
    /// The typed value in internal units (feet, or radians for an angle); null when nothing or no
    /// number is typed.
    /// </summary>
    public double? GetTextDimAngle()
    {
        if (string.IsNullOrWhiteSpace(_text)) return null;
        if (!double.TryParse(_text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double value)) return null;
        if (_unitType == InternalUnitType.Angle) return value * Math.PI / 180;
        if (_units == null) return value;
        var unit = _units.GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
        return UnitUtils.ConvertToInternalUnits(value, unit);
    }

    public void CachePreferences()
    {
        _cachedText = _text;
    }

    public void RestoreTextDimAngle()
    {
        _text = _cachedText;
    }

    /// <summary>
    /// Whether the document shows lengths in feet and fractional inches.
    /// </summary>
    public bool IsFeetAndFractionLengthUnitTypeSelected()
    {
        if (_units == null) return false;
        return _units.GetFormatOptions(SpecTypeId.Length).GetUnitTypeId() == UnitTypeId.FeetFractionalInches;
    }
}

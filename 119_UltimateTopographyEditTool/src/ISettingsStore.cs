/*
 * Declares a settings store that is read per MainMode and written through many single-value
 * setters. Each setter takes only a value and no key, so the method chosen fixes which setting a
 * call changes.
 */
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISettingsStore
{
    /// <summary>
    /// Returns an untyped pair of objects, so callers must cast each item to the type they expect.
    /// </summary>
    System.ValueTuple<object, object> GetSetting(UltimateTopographyEditTool.Common.EnumsNS.MainMode mode);
    void LoadSettings(Autodesk.Revit.UI.UIApplication uiApplication);
    void SetNullableDouble(System.Nullable<double> value);
    void SetString(string value);
    void SetBool(bool value);
    void SetPoints(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
    void SetDouble(double value);
    void SetDoubleValue(double value);
    void SetInt(int value);
    void SetIntValue(int value);
    void SetTolerance(double value);
    void SetIntSetting(int value);
    void SetBoolValue(bool value);
    void SetCount(int value);
    void SetIndex(int value);
    void SetFlag(bool value);
    void SetMode(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode source);
    void SetStringValue(string value);
}

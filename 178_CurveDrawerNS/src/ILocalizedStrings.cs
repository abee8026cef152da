using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Loads translated strings and notifies listeners about changes.
/// </summary>
internal interface ILocalizedStrings
{
    void Load(UIApplication uiApplication);
    /// <summary>
    /// The callback receives loaded strings one at a time.
    /// </summary>
    void Load(Action<string> callback);
    void Notify(Action<string> callback);
    void Load();
    void Notify();
    /// <summary>
    /// Reset and Clear both discard the loaded state; call Load again before reading strings.
    /// </summary>
    void Reset();
    void Clear();
    /// <summary>
    /// Returns all strings stored under one key.
    /// </summary>
    IList<string> Load(string key);
    void Load(bool value);
}

using Autodesk.Revit.UI;
using System.Collections.Generic;

/// <summary>
/// Activates views in the user interface.
/// </summary>
internal interface IViewActivator
{
    void Activate(UIDocument uiDocument);
    /// <summary>
    /// Activates each view in the list in turn.
    /// </summary>
    void Activate(IList<UIView> uiViews);
}

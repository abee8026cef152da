/*
 * Declares a contract with Save, which takes a UIDocument, and Restore, which takes no arguments,
 * so whatever state Restore uses must be held by the implementation.
 */
using Autodesk.Revit.UI;

namespace NordeZa.InterfaceTools.ViewNavigatorNS;

public interface IViewNavigator {
    void Save(UIDocument uidoc);
    void Restore();
}

/*
 * Attaches and detaches a UIDocument, RevitWPFConnector shapes and WPF UIElements, most with a
 * matching Detach overload, and refreshes the host. Change handlers are added and removed as a
 * pair, so a handler that is added stays registered until it is removed.
 */
using RevitWPFConnector.IntermediateModel.Management;
using RevitWPFConnector.Model;
using RevitWPFConnector;
using System;
using Autodesk.Revit.UI;
using RevitWPFConnector.Model.Common;
using System.Windows;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal interface IConnectorHost
{
    void Attach(UIDocument uiDocument);
    void Detach(UIDocument uiDocument);
    void Attach();
    void Attach(RevitWPFConnectorShape shape);
    void Detach(RevitWPFConnectorShape shape);
    void Detach();
    void Attach(bool value);
    void Attach(UIElement element);
    void Detach(UIElement element);
    void Refresh();

    void AddChangedHandler(System.Action handler);

    void RemoveChangedHandler(System.Action handler);
}

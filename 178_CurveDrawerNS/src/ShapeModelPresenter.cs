/*
 * Forwards drawing-overlay calls to an IntermediateModelManager bound to a Revit document; every
 * call does nothing while no manager exists. The overloads split by argument. A document creates
 * or starts the manager, and a shape or UI element is added or removed. A bool sets transparency,
 * and the parameterless calls either stop, reset and drop the manager or dispose of it.
 */
using System;
using System.Windows;
using Autodesk.Revit.UI;
using RevitWPFConnector;
using RevitWPFConnector.Model;
using RevitWPFConnector.Model.Common;
using RevitWPFConnector.IntermediateModel.Management;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ShapeModelPresenter : IConnectorHost
{
    private IntermediateModelManager modelManager;
    private System.Action changed;

    public ShapeModelPresenter()
    {
    }

    public void Attach(UIDocument document)
    {
        try
        {
            // If the constructor throws, the exception is swallowed and the field keeps its
            // previous value.
            this.modelManager = new IntermediateModelManager(document, false);
        }
        catch
        {
        }
    }

    public void Detach(UIDocument document)
    {
        bool isMissing = modelManager == null;
        if (isMissing)
        {
            // Creates a manager on demand so it can be started straight after.
            Attach(document);
        }
        this.modelManager?.StartWithoutDelegate();
    }

    public void Attach()
    {
        // Stops the manager and clears its shapes but, unlike Detach(), drops it without disposing
        // of it.
        this.modelManager?.Stop(false);
        this.modelManager?.ResetShapes();
        this.modelManager = null;
    }

    public void Attach(RevitWPFConnectorShape shape)
    {
        this.modelManager?.AddElement(shape);
    }

    public void Detach(RevitWPFConnectorShape shape)
    {
        this.modelManager?.RemoveElement(shape);
    }

    public void Detach()
    {
        this.modelManager?.Dispose();
        this.modelManager = null;
    }

    public void Refresh()
    {
        this.modelManager?.Stop(true);
    }
    
    public void Attach(bool transparent)
    {
        this.modelManager?.SetTransparent(transparent);
    }

    public void Attach(UIElement element)
    {
        this.modelManager?.AddUIElement(element);
    }
    public void Detach(UIElement element)
    {
        this.modelManager?.RemoveUIElement(element);
    }

    public void AddChangedHandler(System.Action handler)
    {
        changed += handler;
    }

    public void RemoveChangedHandler(System.Action handler)
    {
        changed -= handler;
    }
}

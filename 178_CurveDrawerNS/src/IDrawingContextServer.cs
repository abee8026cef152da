/*
 * A Revit DirectContext3D server that draws curves straight into views. Render overloads feed it
 * curves, the application or a flag, and Deactivate and SetDisplayOn change its state. The members
 * from GetServerId onward are the ones IExternalServer and IDirectContext3DServer require Revit to
 * call.
 */
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System.Linq;
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal interface IDrawingContextServer : IDirectContext3DServer, IExternalServer
{
    void Render(IList<Curve> curves);
    bool Render(UIApplication uiApplication);
    void Render();
    void Deactivate();
    void Render(bool value);

    void SetDisplayOn();

    Guid GetServerId();

    ExternalServiceId GetServiceId();

    string GetName();

    string GetVendorId();

    string GetDescription();

    bool CanExecute(View view);

    string GetApplicationId();

    string GetSourceId();

    bool UsesHandles();

    /// <summary>
    /// Revit uses this outline to decide which part of a view needs redrawing, so an outline that
    /// misses the curves can leave them undrawn.
    /// </summary>
    Outline GetBoundingBox(View view);

    bool UseInTransparentPass(View view);

    /// <summary>
    /// Revit calls this during each redraw of a view for which CanExecute returned true.
    /// </summary>
    void RenderScene(View view, DisplayStyle displayStyle);
}

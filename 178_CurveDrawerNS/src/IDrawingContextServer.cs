using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using System.Collections.Generic;

/// <summary>
/// DirectContext3D server that draws curves in views.
/// </summary>
internal interface IDrawingContextServer : IDirectContext3DServer, IExternalServer
{
    /// <summary>
    /// Sets the curves to draw; Render with no argument redraws them.
    /// </summary>
    void Render(IList<Curve> curves);
    /// <summary>
    /// Returns whether drawing could start in the application.
    /// </summary>
    bool Render(UIApplication uiApplication);
    void Render();
    void Reset();
    /// <summary>
    /// Stops drawing; Reset only clears what is shown.
    /// </summary>
    void Deactivate();
    void Render(bool value);
}

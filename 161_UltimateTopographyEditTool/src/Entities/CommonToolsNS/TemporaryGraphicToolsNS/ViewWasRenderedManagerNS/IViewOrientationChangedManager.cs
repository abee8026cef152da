/*
 * Extends IDirectContext3DServer, the Revit API interface for drawing extra graphics in views. It
 * adds Register, Activate for a document, Deactivate, a setter for the active UIView, and an event
 * carrying a UIView and a Transform.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.UI;
using System;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.ViewWasRenderedManagerNS
{
    internal interface IViewOrientationChangedManager : IDirectContext3DServer
    {
        void Register();

        void Activate(Document doc);

        void Deactivate();

        void SetActiveUIView(UIView uiView);

        event Action<UIView, Transform> ViewOrientationChanged;
    }
}

// Stand-in for the host (Revit API): a server that draws into the host's views.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public interface IDirectContext3DServer : IExternalServer
    {
        bool CanExecute(View dBView);

        string GetApplicationId();

        Outline GetBoundingBox(View dBView);

        string GetSourceId();

        void RenderScene(View dBView, DisplayStyle displayStyle);

        bool UseInTransparentPass(View dBView);

        bool UsesHandles();
    }
}

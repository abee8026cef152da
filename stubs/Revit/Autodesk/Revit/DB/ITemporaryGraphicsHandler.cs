// Stand-in for the host (Revit API): a server of the temporary graphics service, told when the user clicks a temporary graphic.
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB
{
    public interface ITemporaryGraphicsHandler : IExternalServer
    {
        void OnClick(TemporaryGraphicsCommandData data);
    }
}

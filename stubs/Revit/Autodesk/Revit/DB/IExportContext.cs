// Stand-in for the host (Revit API): what an export calls as it walks a view.
namespace Autodesk.Revit.DB
{
    public interface IExportContext : IExportContextBase
    {
        void Finish();

        bool IsCanceled();

        RenderNodeAction OnElementBegin(ElementId elementId);

        void OnElementEnd(ElementId elementId);

        RenderNodeAction OnFaceBegin(FaceNode node);

        void OnFaceEnd(FaceNode node);

        RenderNodeAction OnInstanceBegin(InstanceNode node);

        void OnInstanceEnd(InstanceNode node);

        void OnLight(LightNode node);

        RenderNodeAction OnLinkBegin(LinkNode node);

        void OnLinkEnd(LinkNode node);

        void OnMaterial(MaterialNode node);

        void OnPolymesh(PolymeshTopology node);

        void OnRPC(RPCNode node);

        RenderNodeAction OnViewBegin(ViewNode node);

        void OnViewEnd(ElementId elementId);

        bool Start();
    }
}

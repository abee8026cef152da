/*
 * Acts as a 2D export context that passes each element's id to the base class's OnElementAction
 * and returns its answer, so the base, built with the document and filter, decides which elements
 * are walked.
 */
using Autodesk.Revit.DB;
using LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class ExportContextCollector : ExporterInstance, IExportContext2D
{

    public ExportContextCollector(

        Document? oDocument

        , ElementFilter _ElementFilter

    ) : base(

        oDocument

        , _ElementFilter

    )
    {
    }

    public RenderNodeAction OnElementBegin2D(ElementNode node)
    {
        var action = OnElementAction(

            node.ElementId

        );
        return action;
    }
    public void OnElementEnd2D(ElementNode node)
    {
    }
    /// <summary>
    /// Face edges and silhouettes always proceed; nothing is recorded for them or at element end.
    /// </summary>
    public RenderNodeAction OnFaceEdge2D(FaceEdgeNode node)
    {
        return RenderNodeAction.Proceed;
    }
    public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node)
    {
        return RenderNodeAction.Proceed;
    }
}

/*
 * Moves a set of elements onto host surfaces. It collects host references from the document's
 * active graphical view, resolves the element ids, and passes both to the surface aligner with the
 * offset. Any exception is swallowed, so a failed alignment leaves the elements where they were.
 */
using System.Linq;

internal sealed class HostAligner
{
    private readonly HostElementCollector hostCollector =
        new DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.RevitExporterHostElementCollector();



    private readonly DisperseElementsNew.FindMyHostManagerNS.SurfaceAlignerNS.ISurfaceAligner surfaceAligner =
        new SurfaceAligner();



    public void
    AlignToHosts(Autodesk.Revit.DB.Document doc,
    System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> elementIds,
    double offset)
    {
        try
        {
            var hostReferences = hostCollector
                .GetHostReferences(new Autodesk.Revit.UI.UIDocument(doc).ActiveGraphicalView);
            var elements = elementIds
                .Select(doc.GetElement).ToList();
            surfaceAligner
                ?.Align(doc, elements, hostReferences, offset);
        }
        catch (System.Exception)
        { }
    }
}

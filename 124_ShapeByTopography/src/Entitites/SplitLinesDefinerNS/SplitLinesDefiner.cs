/*
 * Collects the user-drawn crease lines of the toposolids behind a list of references and returns
 * them in the current document's coordinates. Define stores the document, then Get joins the lines
 * found for each reference in turn. Each reference is resolved by GetLinkedElement to its element,
 * inside a link if needed, and its lines are mapped by the transform from GetTransform. A
 * toposolid in this document whose shape editor is off gets enabled and regenerated, so Define
 * must run where the model can be changed.
 */
using System.Collections.Generic;
using System.Linq;
namespace ShapeByTopography.Entitites.SplitLinesDefinerNS;

public class SplitLinesDefiner
{
    /// <summary>
    /// Set by Init and read by GetTransform, GetLinkedElement and GetSplitLines, so it must be set
    /// before any of them run.
    /// </summary>
    Autodesk.Revit.DB.Document d;

    public SplitLinesDefiner() { }

    public IList<Autodesk.Revit.DB.Line> Define(Autodesk.Revit.DB.Document document, IList<Autodesk.Revit.DB.Reference> hostReferences)
    {
        // A null list gives an empty result without storing the document.
        if (hostReferences == null)
        {
            return new List<Autodesk.Revit.DB.Line>();
        }
        Init(document);
        return Get(hostReferences);
    }
    IList<Autodesk.Revit.DB.Line> Get(IList<Autodesk.Revit.DB.Reference> refs)
    {
        IList<Autodesk.Revit.DB.Line> lines = refs.SelectMany(f => GetSplitLines(f)).ToList();
        return lines;
    }
    IList<Autodesk.Revit.DB.Line> GetSplitLines(Autodesk.Revit.DB.Reference reference)
    {
        Autodesk.Revit.DB.Element e = GetLinkedElement(reference);
        Autodesk.Revit.DB.Transform transform = GetTransform(reference);
        IList<Autodesk.Revit.DB.Line> lines = GetSplitLines(e);
        return TransformedLine(lines, transform);
    }
    IList<Autodesk.Revit.DB.Line> TransformedLine(IList<Autodesk.Revit.DB.Line> lines, Autodesk.Revit.DB.Transform transform)
    {
        IList<Autodesk.Revit.DB.Line> transformedLines = lines.Select(f => (Autodesk.Revit.DB.Line)f.CreateTransformed(transform)).ToList();
        return transformedLines;
    }
    IList<Autodesk.Revit.DB.Line> GetSplitLines(Autodesk.Revit.DB.Element element)
    {
        IList<Autodesk.Revit.DB.Line> lines = new List<Autodesk.Revit.DB.Line>();
        // Any element that is not a toposolid contributes an empty list.
        if (element is Autodesk.Revit.DB.Toposolid topo)
        {
            Autodesk.Revit.DB.SlabShapeEditor editor = topo.GetSlabShapeEditor();
            if (editor.IsEnabled == false)
            {
                // A linked toposolid cannot be changed from this document, so it contributes none.
                if (topo.Document.IsLinked)
                {
                    return lines;
                }
                editor.Enable();
                // Regenerates so the newly enabled editor is current before its creases are read.
                d.Regenerate();
            }
            // Only user-drawn creases are kept, and each crease curve is cast to Line.
            lines = editor.SlabShapeCreases.Cast<Autodesk.Revit.DB.SlabShapeCrease>()
                             .Where(f => f.CreaseType.Equals(Autodesk.Revit.DB.SlabShapeCreaseType.UserDrawn))
                             .Select(f => (Autodesk.Revit.DB.Line)f.Curve)
                             .ToList();
        }
        return lines;
    }
    Autodesk.Revit.DB.Transform GetTransform(Autodesk.Revit.DB.Reference reference)
    {
        Autodesk.Revit.DB.Element element = d.GetElement(reference);
        // For a link instance, the total transform maps linked-model coordinates into this
        // document; other elements get the identity, which leaves their lines unchanged.
        if (element is Autodesk.Revit.DB.RevitLinkInstance linkInst)
        {
            return linkInst.GetTotalTransform();
        }
        else
        {
            return Autodesk.Revit.DB.Transform.Identity;
        }
    }
    Autodesk.Revit.DB.Element GetLinkedElement(Autodesk.Revit.DB.Reference reference)
    {
        Autodesk.Revit.DB.Element docE = d.GetElement(reference);
        if (docE is not Autodesk.Revit.DB.RevitLinkInstance linkInst)
        {
            return docE;
        }
        Autodesk.Revit.DB.Document linkeDoc = linkInst.GetLinkDocument();
        // LinkedElementId names the element inside the linked document, not in the host.
        Autodesk.Revit.DB.Element e = linkeDoc.GetElement(reference.LinkedElementId);
        return e;
    }
    void Init(Autodesk.Revit.DB.Document document)
    {
        d = document;
    }
}

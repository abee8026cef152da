/*
 * Prepares a list of sketch loops for writing into a document. It stores the document, closes
 * every loop, and then merges each loop with the one after it, so the order of the list decides
 * which loops get joined.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ChainLinker : IInstanceWriter
{
    private Document Document;

    public ChainLinker()
    {
    }

    public void Write(Document a, IList<SketchLoop> i)
    {
        this.SetDocument(a);
        this.CloseLoops(i);
        this.LinkLoops(i);
    }

    private void SetDocument(Document a) => this.Document = a;

    private void CloseLoops(IList<SketchLoop> a)
    {
        foreach (SketchLoop loop in (IEnumerable<SketchLoop>)a)
            loop.CloseLoop();
    }

    private void LinkLoops(IList<SketchLoop> a)
    {
        for (int index = 0; index < a.Count; ++index)
        {
            SketchLoop current = a[index];
            // The last loop wraps around to the first. With three loops, index 2 merges with index
            // 0. A single loop merges with itself.
            int nextIndex = index == a.Count - 1 ? 0 : index + 1;
            SketchLoop next = a[nextIndex];
            current.MergeWith(next);
        }
    }
}

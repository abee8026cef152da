/*
 * Adds extra points to a toposolid's shape. It enables the slab shape editor if needed, reads the
 * editor's current vertex positions, and lets the path builder derive the points to add from those
 * and the extra ones. When AddPoints throws, the index reported in the exception message is used
 * to drop the failing point and every point before it. The remaining points are then tried again.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidSlabUpdater : IPointWriter
{
    private readonly IPointPathBuilder pt4DExtrapolator;

    public ToposolidSlabUpdater(IPointPathBuilder pt4DExtrapolator)
    {
        this.pt4DExtrapolator = pt4DExtrapolator;
    }

    public void WritePoints(Toposolid toposolid, IList<XYZ> extraVertices)
    {
        SlabShapeEditor sse = toposolid.GetSlabShapeEditor();

        using (sse)
        {
            if (!sse.IsEnabled)
            {
                sse.Enable();
                //이거 지우지 말 것!!
                toposolid.Document.Regenerate();
            }

            var toposolidVertices = sse.SlabShapeVertices.Cast<SlabShapeVertex>().Select(v => v.Position).ToList();

            IList<XYZ> newVertices = this.pt4DExtrapolator.BuildPath(
                toposolidVertices,
                extraVertices, false, 1e-05);

            // When there is nothing to add, the editor is left as it is, apart from possibly
            // having been enabled.
            if (!newVertices.Any())
            {
                return;
            }

            this.AddPointsWithRetry(sse, newVertices);
        }
    }

    private void AddPointsWithRetry(SlabShapeEditor sse, IList<XYZ> extraVertices)
    {
        if (!extraVertices.Any())
        {
            return;
        }

        var l = extraVertices.ToList();
        // Each pass either succeeds and stops, or shortens l; the loop also stops when the message
        // has no usable index.
        while (!CollectionHelper.IsNullOrEmpty(l))
        {
            try
            {
                sse.AddPoints(l);
                break;
            }
            catch (System.Exception e)
            {
                {
                    int? indexOfFailed = this.ParseFailedIndex(e.Message);

                    // Stops when the message has no index or the failed point was the last one,
                    // since nothing would remain to retry.
                    if (indexOfFailed == null || (indexOfFailed + 1) > l.Count - 1)
                    {
                        break;
                    }

                    // Keeps only the items after the failed index, l.Count - index - 1 of them.
                    // Example: with 5 points and a failure at index 1, indices 2 to 4 (3 points)
                    // are retried, so point 0 is dropped too.
                    l = l.GetRange(indexOfFailed.Value + 1, l.Count - 1 - (indexOfFailed.Value + 1) + 1);
                }
            }
        }

        return;
    }

    private int? ParseFailedIndex(string message)
    {
        // Example: a message containing the tokens "index:" and "3" parses to 3. A missing
        // "index:" token, no token after it, or a following token that is not an integer (such as
        // "3.") all give null.
        var splitted = message.Split(' ').ToList();
        var indexString = splitted.FirstOrDefault(s => System.Linq.Enumerable.Equals(s, "index:"));
        if (indexString == null)
        {
            return null;
        }

        int indexOfIndex = splitted.IndexOf(indexString) + 1;

        if (indexOfIndex > splitted.Count - 1)
        {
            return null;
        }

        if (!int.TryParse(splitted[indexOfIndex], out var indexOfFailed))
        {
            return null;
        }

        return indexOfFailed;
    }
}

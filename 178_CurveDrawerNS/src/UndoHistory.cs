/*
 * Linear undo history of curve-list summaries with a cursor. Push drops any entries after the
 * cursor, then appends unless the last entry's summary equals the new one; Seek moves the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class UndoHistory
{
    public int currentIndex = -1;
    public List<CurveListSummary> entries = new List<CurveListSummary>();

    public void Push(CurveListSummary summary)
    {
        // Example: entries [A, B, C] with the cursor at 0; pushing D removes B and C and leaves
        // [A, D] with the cursor at 1.
        if (currentIndex >= 0 && currentIndex < entries.Count - 1)
        {
            var list = entries.Count - (currentIndex + 1);

            entries.RemoveRange(currentIndex + 1, list);
        }

        var last = entries.LastOrDefault();

        if (last != null && last.summary.Equals(summary.summary))
            return;

        entries.Add(summary);
        currentIndex = entries.Count - 1;
    }

    public CurveListSummary Seek(int index)
    {
        // An out-of-range index returns null and leaves the cursor where it was.
        if (index < 0 || index > entries.Count - 1)
            return null;

        currentIndex = index;
        return entries[currentIndex];
    }
}

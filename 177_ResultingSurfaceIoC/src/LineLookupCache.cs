/*
 * Keeps one LineEntry per central line in a dictionary. Remove stores an entry under its
 * CentralLine unless that key is already there, AddLine reads the entry back or returns null, and
 * Flush or Dispose replace the dictionary with an empty one.
 */
using ResultingSurfaceIoC.Entities.LineNS;
using System;
using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class LineLookupCache : IElementSession, IDisposable
{
    /// <summary>
    /// Stays null until Flush or Dispose assigns it; until then, AddLine's catch turns the failed
    /// lookup into null.
    /// </summary>
    private Dictionary<IRevitLine, LineEntry> allLines;

    public LineLookupCache()
    {
    }

    public LineEntry AddLine(IRevitLine line)
    {
        try
        {
            return allLines.ContainsKey(line) ? allLines[line] : null;
        }
        catch
        {
            return null;
        }
    }

    public void Remove(LineEntry line)
    {
        if (allLines.ContainsKey(line.CentralLine()))
            return;
        allLines.Add(line.CentralLine(), line);
    }

    public void Flush()
    {
        allLines = new Dictionary<IRevitLine, LineEntry>();
    }

    public void Dispose()
    {
        allLines = new Dictionary<IRevitLine, LineEntry>();
    }
}

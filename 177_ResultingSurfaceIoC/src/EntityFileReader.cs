/*
 * Reads surface loops and element ids out of a line-based text file, after checking that the file
 * exists and has the expected extension. Every read loads all lines and finds the first run of
 * lines that starts the requested section, either blocks or entities. It then scans to the section
 * end, finds each entity by its marker lines, and reads its id or its loop count, edge counts and
 * point coordinates at fixed line offsets. Matching goes through LineCursor, which consumes lines
 * as it compares, so every check starts from a fresh cursor or a clone. Each public call sets the
 * document field before any SurfaceLoop is built with it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class EntityFileReader : IEntityFactory
{
    /// <summary>
    /// Set by every public entry point before reading, because ReadFace and ReadFaceAnyPattern pass
    /// it to each SurfaceLoop they build; a private read without SetDocument would use the previous
    /// call's document, or null on the first call.
    /// </summary>
    private Document document;

    /// <summary>
    /// Each marker list is a run of consecutive lines that must appear in this order, compared
    /// without regard to letter case; the two section markers share their first three lines and
    /// differ only in the last.
    /// </summary>
    private readonly IList<string> entitiesSectionMarker = new List<string>
    {
        ResourceStrings.GetString(81269111), ResourceStrings.GetString(81269065), ResourceStrings.GetString(81269087), ResourceStrings.GetString(81269073)
    };

    private readonly IList<string> blocksSectionMarker = new List<string>
    {
        ResourceStrings.GetString(81269111), ResourceStrings.GetString(81269065), ResourceStrings.GetString(81269087), ResourceStrings.GetString(81269158)
    };

    /// <summary>
    /// A section ends at these two lines, or where the file runs out (see IsSectionEnd).
    /// </summary>
    private readonly IList<string> sectionEndMarker = new List<string>
    {
        ResourceStrings.GetString(81269111), ResourceStrings.GetString(81269173)
    };

    /// <summary>
    /// Either entity marker starts an entity; its id and its face are then looked for after it, up
    /// to the next entity marker or the section end.
    /// </summary>
    private readonly IList<string> firstEntityMarker = new List<string>
    {
        ResourceStrings.GetString(81269111), ResourceStrings.GetString(81269128)
    };

    private readonly IList<string> secondEntityMarker = new List<string>
    {
        ResourceStrings.GetString(81269111), ResourceStrings.GetString(81269148)
    };

    /// <summary>
    /// Only the first pattern opens loop data when all faces are loaded; a search for one id
    /// accepts any of the three.
    /// </summary>
    private readonly IList<string> firstPatternMarker = new List<string>
    {
        ResourceStrings.GetString(81269087), ResourceStrings.GetString(81269139)
    };

    private readonly IList<string> secondPatternMarker = new List<string>
    {
        ResourceStrings.GetString(81269087), ResourceStrings.GetString(81269223)
    };

    private readonly IList<string> thirdPatternMarker = new List<string>
    {
        ResourceStrings.GetString(81269087), ResourceStrings.GetString(81269240)
    };

    /// <summary>
    /// Seven lines that must come before an entity's id; the line right after them is parsed as an
    /// integer id.
    /// </summary>
    private readonly IList<string> idMarker = new List<string>
    {
        ResourceStrings.GetString(81269197), ResourceStrings.GetString(81269190), ResourceStrings.GetString(81269210), ResourceStrings.GetString(81268783),
        ResourceStrings.GetString(81268775), ResourceStrings.GetString(81268792), ResourceStrings.GetString(81268751)
    };

    /// <summary>
    /// Returns an empty list, not null, when the path is missing or has another extension;
    /// otherwise the blocks section's ids come first, then those of the entities section, with
    /// duplicates removed.
    /// </summary>
    public IList<ElementId> GetElementIds(Document document, string path)
    {
        SetDocument(document);
        if (!IsValidFile(path))
        {
            return new List<ElementId>();
        }

        return ReadElementIds(path);
    }

    private void SetDocument(Document document)
    {
        this.document = document;
    }

    public IList<SurfaceLoop> CreateEntities(Document document, string path)
    {
        return ReadEntities(document, path);
    }

    /// <summary>
    /// Returns null for a missing or wrongly typed file, and when no entity with this id has a
    /// readable face.
    /// </summary>
    public SurfaceLoop CreateEntity(Document document, string path, ElementId id)
    {
        SetDocument(document);
        if (!IsValidFile(path))
        {
            return null;
        }

        return ReadEntity(path, id);
    }

    private SurfaceLoop ReadEntity(string path, ElementId id)
    {
        string[] lines = File.ReadAllLines(path);
        // The blocks section is searched first; the entities section is searched only when the
        // blocks give no face for the id.
        return ReadEntity(lines, CadElementKind.Blocks, id) ?? ReadEntity(lines, CadElementKind.Entities, id);
    }

    private SurfaceLoop ReadEntity(string[] lines, CadElementKind kind, ElementId id)
    {
        // Only the first run of lines matching the section start is used; a later section of the
        // same kind is never read.
        for (int index = 0; index < lines.Length; index++)
        {
            LineCursor cursor = new LineCursor(lines, index);
            if (IsSectionStart(cursor, kind))
            {
                return ReadEntityInSection(lines, index + 1, id);
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the face of the first entity whose id equals the given one and has a readable face;
    /// an entity with the id but no face does not stop the search.
    /// </summary>
    private SurfaceLoop ReadEntityInSection(string[] lines, int start, ElementId id)
    {
        for (int index = start; index < lines.Length; index++)
        {
            if (IsSectionEnd(new LineCursor(lines, index)))
            {
                return null;
            }

            if (IsFirstEntity(new LineCursor(lines, index)) || IsSecondEntity(new LineCursor(lines, index)))
            {
                // Reading from index + 1 rather than index matters: at index the entity marker
                // itself would end the search at once with an invalid id.
                ElementId entityId = ReadElementId(lines, index + 1);
                if (id.Equals(entityId))
                {
                    // Faces are looked for from two lines after the marker's start, past both
                    // marker lines.
                    SurfaceLoop face = ReadFaceAnyPattern(lines, index + 2);
                    if (face != null)
                    {
                        return face;
                    }
                }
            }
        }

        return null;
    }

    private IList<SurfaceLoop> ReadEntities(Document document, string path)
    {
        // Set before the file check so that every SurfaceLoop built later gets the caller's
        // document.
        SetDocument(document);
        if (!IsValidFile(path))
        {
            return new List<SurfaceLoop>();
        }

        return ReadEntities(path);
    }

    private IList<SurfaceLoop> ReadEntities(string path)
    {
        string[] lines = File.ReadAllLines(path);
        IList<SurfaceLoop> entities = ReadEntities(lines, CadElementKind.Entities);
        // The blocks faces come before the entities faces in the result.
        return ReadEntities(lines, CadElementKind.Blocks).Concat(entities).ToList();
    }

    private IList<SurfaceLoop> ReadEntities(string[] lines, CadElementKind kind)
    {
        for (int index = 0; index < lines.Length; index++)
        {
            LineCursor cursor = new LineCursor(lines, index);
            if (IsSectionStart(cursor, kind))
            {
                return ReadEntitiesInSection(lines, index + 1);
            }
        }

        return new List<SurfaceLoop>();
    }

    /// <summary>
    /// Unlike the search for one id, only the first pattern counts here, and a face is kept only
    /// when IsClosed holds.
    /// </summary>
    private IList<SurfaceLoop> ReadEntitiesInSection(string[] lines, int start)
    {
        List<SurfaceLoop> faces = new List<SurfaceLoop>();
        for (int index = start; index < lines.Length; index++)
        {
            if (IsSectionEnd(new LineCursor(lines, index)))
            {
                return faces;
            }

            if (IsFirstEntity(new LineCursor(lines, index)) || IsSecondEntity(new LineCursor(lines, index)))
            {
                // Each entity marker starts its own face search, and ReadFace stops at the next
                // marker, so an entity without a pattern never takes a face from a later entity.
                SurfaceLoop face = ReadFace(lines, index + 2);
                if (face != null && face.IsClosed())
                {
                    faces.Add(face);
                }
            }
        }

        // Reached when the file runs out without an end marker.
        return faces.ToList();
    }

    /// <summary>
    /// Looks forward from start for the first pattern within the current entity, with the loop
    /// count seven lines after the pattern's first line; a missing, unparsable or zero count gives
    /// null, while loop data that ReadLoops rejects lets the scan go on to a later pattern.
    /// </summary>
    private SurfaceLoop ReadFace(string[] lines, int start)
    {
        IList<EnvLine> edges;
        for (int index = start; index < lines.Length; index++)
        {
            if (IsSectionEnd(new LineCursor(lines, index)))
            {
                return null;
            }

            if (IsFirstEntity(new LineCursor(lines, index)) || IsSecondEntity(new LineCursor(lines, index)))
            {
                return null;
            }

            if (IsFirstPattern(new LineCursor(lines, index)))
            {
                int countIndex = index + 7;
                // A count line past the end is taken as 0, which yields null just below.
                int? loopCount = countIndex > lines.Length - 1 ? 0 : ParseInt(lines[countIndex]);
                if (!loopCount.HasValue || loopCount.Value == 0)
                {
                    return null;
                }

                // Edges of all loops go into one list: two loops of 3 and 4 edges give one
                // SurfaceLoop of up to 7 lines, fewer when short edges are dropped.
                edges = ReadLoops(lines, countIndex, loopCount.Value);
                if (edges != null)
                {
                    return new SurfaceLoop(document, edges.Cast<IRevitLine>().ToList());
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Same as ReadFace, except that any of the three patterns opens the loop data; used only when
    /// searching for one id.
    /// </summary>
    private SurfaceLoop ReadFaceAnyPattern(string[] lines, int start)
    {
        IList<EnvLine> edges;
        for (int index = start; index < lines.Length; index++)
        {
            if (IsSectionEnd(new LineCursor(lines, index)))
            {
                return null;
            }

            if (IsFirstEntity(new LineCursor(lines, index)) || IsSecondEntity(new LineCursor(lines, index)))
            {
                return null;
            }

            if (IsAnyPattern(new LineCursor(lines, index)))
            {
                int countIndex = index + 7;
                int? loopCount = countIndex > lines.Length - 1 ? 0 : ParseInt(lines[countIndex]);
                if (!loopCount.HasValue || loopCount.Value == 0)
                {
                    return null;
                }

                edges = ReadLoops(lines, countIndex, loopCount.Value);
                if (edges != null)
                {
                    return new SurfaceLoop(document, edges.Cast<IRevitLine>().ToList());
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Each test gets its own clone because Matches moves the cursor; without the clones the second
    /// and third tests would compare later lines.
    /// </summary>
    private bool IsAnyPattern(LineCursor cursor)
    {
        return IsFirstPattern(cursor.Clone()) || IsSecondPattern(cursor.Clone()) || IsThirdPattern(cursor.Clone());
    }

    private bool IsThirdPattern(LineCursor cursor)
    {
        return cursor.Matches(thirdPatternMarker);
    }

    private bool IsSecondPattern(LineCursor cursor)
    {
        return cursor.Matches(secondPatternMarker);
    }

    private IList<EnvLine> ReadLoops(string[] lines, int start, int loopCount)
    {
        int index, loop;
        List<EnvLine> edges = new List<EnvLine>();
        index = start + 4;
        for (loop = 0; loop < loopCount; loop++)
        {
            IList<EnvLine> loopEdges;
            int? edgeCount = index > lines.Length - 1 ? 0 : ParseInt(lines[index]);
            // A missing, unparsable or zero edge count rejects the whole face with null.
            if (!edgeCount.HasValue || edgeCount.Value == 0)
            {
                return null;
            }

            loopEdges = ReadEdges(lines, index + 4, edgeCount.Value);
            // A loop whose points fail to parse adds nothing, yet the index still moves on by its
            // stated edge count.
            edges.AddRange(loopEdges);
            index += edgeCount.Value * 10 + 6;
        }

        return edges;
    }

    /// <summary>
    /// Reads edgeCount edges of ten lines each from start; any unparsable coordinate discards the
    /// edges read so far and returns an empty list.
    /// </summary>
    private IList<EnvLine> ReadEdges(string[] lines, int start, int edgeCount)
    {
        List<EnvLine> edges = new List<EnvLine>();
        for (int edge = 0; edge < edgeCount; edge++)
        {
            EnvPoint startPoint = ReadPoint(lines, edge, start);
            if (startPoint == null)
            {
                return new List<EnvLine>();
            }

            // The end point's coordinates sit four lines after the start point's.
            EnvPoint endPoint = ReadPoint(lines, edge, start + 4);
            if (endPoint == null)
            {
                return new List<EnvLine>();
            }

            // Edges shorter than GlobalTolerance.MinLineLength are skipped, so a loop can come
            // back with fewer edges than its count.
            if (!(endPoint.DistanceTo(startPoint) < GlobalTolerance.MinLineLength))
            {
                edges.Add(new EnvLine(startPoint, endPoint));
            }
        }

        return edges;
    }

    /// <summary>
    /// Reads x at 10 × edge + offset and y two lines below; e.g. edge 2 with offset 108 reads x at
    /// 128 and y at 130. A line past the end gives null text, which does not parse.
    /// </summary>
    private EnvPoint ReadPoint(string[] lines, int edge, int offset)
    {
        string xText = GetLine(lines, 10 * edge + offset);
        double? x = ParseDouble(xText);
        if (!x.HasValue)
        {
            return null;
        }

        string yText = GetLine(lines, 10 * edge + offset + 2);
        double? y = ParseDouble(yText);
        if (!y.HasValue)
        {
            return null;
        }

        // X is negated and Z is always 0, so every point lies in the plane Z = 0.
        return new EnvPoint(-x.Value, y.Value, 0d);
    }

    /// <summary>
    /// Parsed with the invariant culture, so a period is the decimal separator whatever the system
    /// settings.
    /// </summary>
    private double? ParseDouble(string text)
    {
        double value;
        if (!double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
        {
            return null;
        }

        return value;
    }

    /// <summary>
    /// Returns null past the end instead of throwing; the parse methods turn that into a missing
    /// value.
    /// </summary>
    private string GetLine(string[] lines, int index)
    {
        if (index <= lines.Length - 1)
        {
            return lines[index];
        }

        return null;
    }

    private bool IsFirstPattern(LineCursor cursor)
    {
        return cursor.Matches(firstPatternMarker);
    }

    private IList<ElementId> ReadElementIds(string path)
    {
        string[] lines = File.ReadAllLines(path);
        IList<ElementId> entityIds = ReadElementIds(lines, CadElementKind.Entities);
        // Blocks ids come first, and Distinct drops an id found in both sections.
        return ReadElementIds(lines, CadElementKind.Blocks).Concat(entityIds).Distinct().ToList();
    }

    private IList<ElementId> ReadElementIds(string[] lines, CadElementKind kind)
    {
        for (int index = 0; index < lines.Length; index++)
        {
            LineCursor cursor = new LineCursor(lines, index);
            if (IsSectionStart(cursor, kind))
            {
                return ReadElementIdsInSection(lines, index + 1);
            }
        }

        return new List<ElementId>();
    }

    /// <summary>
    /// Collects distinct, valid ids of one section; an entity without an id marker gives
    /// InvalidElementId and is left out.
    /// </summary>
    private IList<ElementId> ReadElementIdsInSection(string[] lines, int start)
    {
        HashSet<ElementId> ids = new HashSet<ElementId>();
        for (int index = start; index < lines.Length; index++)
        {
            if (IsSectionEnd(new LineCursor(lines, index)))
            {
                return ids.ToList();
            }

            if (IsFirstEntity(new LineCursor(lines, index)) || IsSecondEntity(new LineCursor(lines, index)))
            {
                ElementId id = ReadElementId(lines, index + 1);
                if (!id.Equals(ElementId.InvalidElementId) && !ids.Contains(id))
                {
                    ids.Add(id);
                }
            }
        }

        // Reached when the file ends without a section end marker.
        return ids.ToHashSet().ToList();
    }

    /// <summary>
    /// Reads one line per marker from the cursor; a null line past the end fails the match.
    /// </summary>
    private bool IsSecondEntity(LineCursor cursor)
    {
        foreach (string marker in secondEntityMarker)
        {
            if (!EqualsIgnoreCase(cursor.ReadLine(), marker))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Scans from start up to the next entity marker or section end; the line right after the seven
    /// id marker lines must parse as an integer, otherwise the scan goes on, and InvalidElementId
    /// is returned when nothing is found.
    /// </summary>
    private ElementId ReadElementId(string[] lines, int start)
    {
        for (int index = start; index < lines.Length; index++)
        {
            if (IsFirstEntity(new LineCursor(lines, index)) || IsSecondEntity(new LineCursor(lines, index)))
            {
                return ElementId.InvalidElementId;
            }

            if (IsSectionEnd(new LineCursor(lines, index)))
            {
                return ElementId.InvalidElementId;
            }

            LineCursor cursor = new LineCursor(lines, index);
            if (IsIdMarker(cursor))
            {
                // The cursor now stands past the seven marker lines, so this reads the id's own
                // line.
                string text = cursor.ReadLine();
                int? value = ParseInt(text);
                if (value.HasValue)
                {
                    return new ElementId(value.Value);
                }
            }
        }

        return ElementId.InvalidElementId;
    }

    private bool IsIdMarker(LineCursor cursor)
    {
        foreach (string marker in idMarker)
        {
            if (!EqualsIgnoreCase(cursor.ReadLine(), marker))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Unlike the other marker tests, running out of lines counts as a match, so a section without
    /// an end marker closes at the end of the file.
    /// </summary>
    private bool IsSectionEnd(LineCursor cursor)
    {
        foreach (string marker in sectionEndMarker)
        {
            string line = cursor.ReadLine();
            if (line == null)
            {
                return true;
            }

            if (!EqualsIgnoreCase(line, marker))
            {
                return false;
            }
        }

        return true;
    }

    private bool IsFirstEntity(LineCursor cursor)
    {
        foreach (string marker in firstEntityMarker)
        {
            if (!EqualsIgnoreCase(cursor.ReadLine(), marker))
            {
                return false;
            }
        }

        return true;
    }

    private bool IsSectionStart(LineCursor cursor, CadElementKind kind)
    {
        IList<string> markers = GetSectionMarker(kind);
        // The cursor moves past the lines it compared.
        return cursor.Matches(markers);
    }

    private IList<string> GetSectionMarker(CadElementKind kind)
    {
        // Any kind other than Entities or Blocks throws ArgumentOutOfRangeException.
        switch (kind)
        {
            case CadElementKind.Entities:
                return entitiesSectionMarker;
            case CadElementKind.Blocks:
                return blocksSectionMarker;
            default:
                throw new ArgumentOutOfRangeException(ResourceStrings.GetString(81268736), kind, null);
        }
    }

    private bool EqualsIgnoreCase(string text, string expected)
    {
        // A null line never matches; otherwise case is ignored under the invariant culture.
        if (text == null)
        {
            return false;
        }

        return text.Equals(expected, StringComparison.InvariantCultureIgnoreCase);
    }

    private int? ParseInt(string text)
    {
        int value;
        // Uses NumberStyles.Any and the current culture's number format; null when the text is
        // null or not an integer.
        if (!int.TryParse(text, NumberStyles.Any, NumberFormatInfo.CurrentInfo, out value))
        {
            return null;
        }

        return value;
    }

    private bool IsValidFile(string path)
    {
        // Each public call checks this first and returns an empty result or null without reading
        // the file.
        return File.Exists(path) && HasExpectedExtension(path);
    }

    private bool HasExpectedExtension(string path)
    {
        // The extension comparison ignores case, so an upper-case extension is accepted too.
        return new FileInfo(path).Extension.Equals(ResourceStrings.GetString(81268757), StringComparison.CurrentCultureIgnoreCase);
    }

    private sealed partial class LineCursor
    {
        /// <summary>
        /// Shared with every other cursor over the same file; a cursor moves only its own position.
        /// </summary>
        private readonly string[] lines;
        private int position;

        public LineCursor(string[] lines, int position)
        {
            this.lines = lines;
            this.position = position;
        }

        /// <summary>A cursor at the same line, that reads on by itself.</summary>
        public LineCursor Clone() => new LineCursor(lines, position);

        /// <summary>The line at the cursor (null past the end), and the cursor moves to the next.</summary>
        public string ReadLine() => position < lines.Length ? lines[position++] : null;

        /// <summary>Whether the next lines are the markers, in order (letter case aside); the cursor moves past those read.</summary>
        public bool Matches(IList<string> markers) =>
            markers.All(marker => string.Equals(ReadLine(), marker, StringComparison.InvariantCultureIgnoreCase));
    }
}

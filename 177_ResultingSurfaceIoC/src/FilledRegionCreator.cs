/*
 * Builds Revit filled regions in a view from groups of EnvLine loops, and reports the fill colour
 * of the type it uses. Each region goes through the same chain: the document is stored in _doc, a
 * masking FilledRegionType is found or made, each loop of lines becomes a closed CurveLoop, and
 * FilledRegion.Create places the result. _doc is shared state that each entry point sets before
 * any type lookup, so the helpers that read it depend on that call order. Failures are swallowed
 * per region and show up as null or as a missing item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class FilledRegionCreator : IElementExtractor
{
    private Document _doc;

    public FilledRegionCreator()
    {
    }

    /// <summary>
    /// Any exception, including one caused by a null loop from _CreateCurveLoop, yields null so
    /// that CreateElements can drop this region.
    /// </summary>
    private Element _TryCreateFilledRegion(Document doc, 
        View activeView, 
        IList<IList<EnvLine>> frPoints)
    {
        try
        {
            _SetDoc(doc);

            // The type id is looked up again for each region, and the first masking type found
            // wins.
            ElementId typeId = _ReturnAppropriateFilledRegionTypeId();

            IList<CurveLoop> curveLoops = _CreateCurveLoop(frPoints);

            Element filledRegion = FilledRegion
                .Create(this._doc, typeId, activeView.Id, curveLoops);

            return filledRegion;
        }
        catch
        {
            return null;
        }
    }
    public Element _TryCreateFilledRegion(Document doc,
        View activeView,
        IList<CurveLoop> frPoints)
    {
        try
        {
            _SetDoc(doc);

            ElementId typeId = _ReturnAppropriateFilledRegionTypeId();

            Element filledRegion = FilledRegion
                .Create(this._doc, typeId, activeView.Id, frPoints);

            return filledRegion;
        }
        catch
        {
            return null;
        }
    }
    private ElementId _ReturnAppropriateFilledRegionTypeId()
    {
        // A masking type already in the document is reused, and a new one is duplicated only when
        // none is found.
        return _ReturnAnyFilledRegionTypeId() ?? _DuplicateFilledRegionTypeId();
    }
    private ElementId _DuplicateFilledRegionTypeId()
    {
        var list1 = new FilteredElementCollector(this._doc).OfClass(typeof(FilledRegionType)).OfType<FilledRegionType>();

        List<String> elements = new FilteredElementCollector(this._doc)
            .OfClass(typeof(FilledRegionType))
            .Select(_ => _.Name)
            .ToList();

        // For example, with types "SurfaceMask" and "SurfaceMask_0" present, the copy is named
        // "SurfaceMask_1".
        String name = _GetProperName("SurfaceMask", elements);

        // The first FilledRegionType in the collector serves as the template, and its copy is made
        // masking so later lookups find it instead of duplicating again.
        FilledRegionType frType = list1.FirstOrDefault()
            .Duplicate(name) as FilledRegionType;

        frType.IsMasking = true;

        return frType.Id;
    }
    private String _GetProperName(string oldName, List<string> SkeipedNames)
    {
        // The plain name is returned when no existing type already has it.
        if (SkeipedNames.All(_ => _ != oldName))
            return oldName;

        // Counts up from 0 and returns the first suffixed name not in the list.
        String name = Enumerable
            .Range(0, int.MaxValue)
            .Select(_ => $"{oldName}_{_}")
            .FirstOrDefault(_ => !SkeipedNames.Contains(_));

        return name;
    }
    private ElementId _ReturnNonExistentFilledRegionTypeId()
    {
        return new FilteredElementCollector(this._doc)
            .OfClass(typeof(FilledRegionType))
            .FirstOrDefault(_ => _.Name.Equals("Prohibited Zone"))?.Id;
    }
    private ElementId _ReturnAnyFilledRegionTypeId()
    {
        return new FilteredElementCollector(this._doc)
            .OfClass(typeof(FilledRegionType))
            .OfType<FilledRegionType>()
            .FirstOrDefault(_ => _.IsMasking)?.Id;
    }

    private void _SetDoc(Document doc)
    {
        this._doc = doc;
    }
    private IList<CurveLoop> _CreateCurveLoop(IList<IList<EnvLine>> points)
    {
        return points.Select(_ => _CreateCurveLoop(_)).ToList();
    }
    public IList<Element> CreateElements(Document doc,
        View activeView,
        IList<IList<IList<EnvLine>>> frPoints)
    {
        // Each outer item becomes one region that may have several loops, and failed regions are
        // removed, so the result can be shorter than the input.
        return frPoints
            .Select(_ => _TryCreateFilledRegion(doc, activeView, _))
            .Where(_ => _ != null)
            .ToList();
    }
    public Color GetBackgroundColor(Document doc)
    {
        // Sets the shared document before the type lookup reads it.
        this._doc = doc;
        ElementId id = _ReturnAppropriateFilledRegionTypeId();
        FilledRegionType type = this._doc.GetElement(id) as FilledRegionType;
        return type.BackgroundPatternColor;
    }
    private CurveLoop _CreateCurveLoop(IList<EnvLine> points)
    {
        try
        {
            // Only the start point of each non-null line is kept, and the end points are ignored
            // because the loop is rebuilt from the starts alone.
            List<XYZ> result = points
                .Select(_ => _.Line)
                .Where(_ => _ != null)
                .Select(_ => _.GetEndPoint(0))
                .ToList();

            var _curveLoop = new CurveLoop();

            for (int i = 0; i < result.Count; i++)
            {
                XYZ p0 = result[i];

                // The last point wraps to index 0, which closes the loop: starts A, B and C give
                // the segments A-B, B-C and C-A.
                int index = i == result.Count - 1 ? 0 : i + 1;

                XYZ p1 = result[index];

                _curveLoop.Append(Autodesk.Revit.DB.Line.CreateBound(p0, p1));
            }
            return _curveLoop;
        }
        catch
        {
            return null;
        }
    }
}

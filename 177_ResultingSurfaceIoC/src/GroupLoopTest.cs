/*
 * Runs one numbered test scenario against a Revit model. The input lines come from the first group
 * whose instance comment is "<n>_loven", and each group commented "<n>_lovenoutput" holds one
 * expected loop. SurfaceLoopBuilder turns the input into loops, which are compared with the
 * expected groups, and an assertion fails the scenario on a mismatch. The active document is used
 * if there is one; otherwise the sample file is opened, and Dispose closes it later.
 */
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NUnit.Framework;
using NUnit.Framework.Legacy;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class GroupLoopTest : INamed
{
    private readonly int _scenarioNumber;
    private readonly UIApplication _revit;
    /// <summary>
    /// Set only by OpenNew, so Dispose closes a document only when this test opened it itself.
    /// </summary>
    private bool _isOpenOriginales;
    private Document _doc;
    private string _filePathOriginalTestOpening = @"C:\Custom\원본\샘플파일\KIOSK_railmood_val_R24_ac_250501k1711.rvt";
    public  GroupLoopTest(UIApplication revit, int scenarioNumber)
    {
        _scenarioNumber = scenarioNumber;
        _revit = revit;
        _isOpenOriginales = false;
    }
    public string Name => @"Scenario" + _scenarioNumber;

    public StatusMessage Execute()
    {
        // This must come first because every later step queries _doc.
        _doc = OpenDocument();
        var selectionRevitLines = GetSelectedRevitLines();
        if (!selectionRevitLines.Any())
        { 
            Assert.Fail("선은 적어도 하나 이상 선택되어 있어야 합니다.");
        } 
        
        var expectedLines = GetExpectedLines();
        var actualLines = GetActualLines(selectionRevitLines);

        ClassicAssert.True(IsSame(expectedLines, actualLines));
        
        return new StatusMessage(@"good scenario", ClauseResult.Succeed);
    }
    /// <summary>
    /// The group counts must match, and each expected group needs some actual loop with the same
    /// lines. The matching is not one-to-one, so two expected groups may match the same loop.
    /// </summary>
    private bool IsSame(IList<IList<IRevitLine>> expectedGroupedLines, IList<SurfaceLoop> actualGroupedLines)
    {
        if (expectedGroupedLines.Count != actualGroupedLines.Count)
        {
            return false;
        }
        foreach (var expectedLines in expectedGroupedLines)
        { 
            if (!actualGroupedLines.Any(x => IsSame(expectedLines, x.LinkedLines)))
            {
                return false;
            }
        }
        return true;
    }

    private bool IsSame(IList<IRevitLine> expectedLines, IList<IRevitLine> actualLines)
    {
        if (expectedLines.Count != actualLines.Count)
        {
            return false;
        }
        // Compares the lines with IsSameLine and ignores their order. With equal counts, for
        // example three lines that are each found in a three-line loop, the groups count as the
        // same.
        return expectedLines.All(x => actualLines.Any(y => x.IsSameLine(y)));
    }

    private IList<SurfaceLoop> GetActualLines(IList<IRevitLine> selectionRevitLines)
    {
        return new SurfaceLoopBuilder(_doc, selectionRevitLines, false).GetRegions().SelectMany(x => x).ToList();
    }

    private IList<IList<IRevitLine>> GetExpectedLines()
    {
        return new FilteredElementCollector(_doc).OfClass(typeof(Group)).Where(IsSrcGroup).Cast<Group>().ToList().Select(GetConnectedLines).ToList();
    }
    private IList<IRevitLine> GetConnectedLines(Group grp)
    {
        // Keeps only the curve members whose geometry is a straight Line, rebuilt as an EnvLine
        // from its two endpoints. Arcs and other members are dropped.
        return grp.GetMemberIds().Select(_doc.GetElement).Where(x => x is CurveElement).Cast<CurveElement>().Select(x => x.GeometryCurve).Where(x => x is Line).Select(x => new EnvLine(x.GetEndPoint(0), x.GetEndPoint(1))).Cast<IRevitLine>().ToList();
    }
    private Document OpenDocument()
    {
        return GetOpenedDocument() ?? OpenNew();
    }

    private Document OpenNew()
    {
        _isOpenOriginales = true;
        return _revit.Application.OpenDocumentFile(_filePathOriginalTestOpening);
    }

    private Document GetOpenedDocument()
    {
        return _revit.ActiveUIDocument?.Document;
    }

    private IList<IRevitLine> GetSelectedRevitLines()
    {
        var firstGrp = new FilteredElementCollector(_doc).OfClass(typeof(Group)).FirstOrDefault(IsDstGroup) as Group;
        if (firstGrp == null)
        {
            return new List<IRevitLine>();
        }
        var lines = GetConnectedLines(firstGrp);
        return GetMinimalSelections(lines);
    }
    public void Dispose()
    {
        if (_isOpenOriginales)
        {
            // Closes without saving, so the sample file is left unchanged.
            _doc?.Close(false);
        }
    }
    
    private bool IsDstGroup(Element x) => x.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString() == $"{_scenarioNumber}_loven";
    private bool IsSrcGroup(Element x) => x.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString() == $"{_scenarioNumber}_lovenoutput";
}

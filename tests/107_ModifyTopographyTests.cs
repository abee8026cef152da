using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ModifyTopography.Common.Settings;
using ModifyTopography.Events;
using ModifyTopography.Geometry;
using ModifyTopography.Others;
using ModifyTopography.Selection;
using ModifyTopography.Storages;
using Xunit;

// The tool's command and window are in no part (they wait for 178_CurveDrawerNS and classes no part holds):
// these tests run the pieces of 107_ModifyTopography that are in the build, as the tool joins them.
public class ModifyTopographyTests
{
    [Fact]
    public void FailuresHandler_ResolvesAMissingSketchLoop_AndCommitsAPointOffTheSurface()
    {
        var doc = new Document();
        foreach (var id in new[] { BuiltInFailures.SketchFailures.NoLoops, BuiltInFailures.SiteFailures.PointNotInSurface })
            if (FailureDefinition.Find(id) == null)
                FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Error, "failure");
        int left = -1;
        void Observe(object sender, Autodesk.Revit.DB.Events.FailuresProcessingEventArgs args) => left = args.GetFailuresAccessor().GetFailureMessages().Count;
        doc.Application.FailuresProcessing += Failures.FailuresProcessingHandler;
        doc.Application.FailuresProcessing += Observe;
        (TransactionStatus, int) Commit(FailureDefinitionId failure)
        {
            using (var transaction = new Transaction(doc, "edit"))
            {
                transaction.Start();
                doc.PostFailure(new FailureMessage(failure));
                return (transaction.Commit(), left);
            }
        }

        try
        {
            Assert.Equal((TransactionStatus.Committed, 0), Commit(BuiltInFailures.SketchFailures.NoLoops));
            Assert.Equal((TransactionStatus.Committed, 1), Commit(BuiltInFailures.SiteFailures.PointNotInSurface));
        }
        finally
        {
            doc.Application.FailuresProcessing -= Failures.FailuresProcessingHandler;
            doc.Application.FailuresProcessing -= Observe;
        }
    }

    [Fact]
    public void DialogShowing_AnswersTheDiscardedSketchDialogOnly()
    {
        var discarded = new DialogBoxShowingEventArgs("TaskDialog_Sketch_Discarded");
        var other = new DialogBoxShowingEventArgs("TaskDialog_Other");

        DialogShowProcessor.AppDialogShowing(null, discarded);
        DialogShowProcessor.AppDialogShowing(null, other);

        Assert.Equal(6, discarded.OverriddenResult);
        Assert.Null(other.OverriddenResult);
    }

    [Fact]
    public void MarkStorage_MarksTheTerrain_AndClearsTheMarks()
    {
        var doc = new Document();
        var surface = TopographySurface.Create(doc, new List<XYZ> { XYZ.Zero, new XYZ(10, 0, 0), new XYZ(0, 10, 0) });
        doc.AddElement(new Element());

        MarkStorage.SetMark(surface);
        var marked = new FilteredElementCollector(doc).WherePasses(MarkStorage.StorageFilter).ToList();
        MarkStorage.DeleteMarkedElements(doc);

        Assert.Equal(new[] { surface.Id }, marked.Select(e => e.Id));
        Assert.Empty(new FilteredElementCollector(doc).WherePasses(MarkStorage.StorageFilter).ToList());
    }

    [Fact]
    public void DocumentChecker_AcceptsOnlyTheToolsOwnDocument()
    {
        var own = new Document { Title = "Site" };
        var other = new Document { Title = "Other" };

        GlobalSettings.Document = null;
        Assert.False(DocumentChecker.Validator(own));
        GlobalSettings.Document = own;
        Assert.True(DocumentChecker.Validator(new Document { Title = "SITE" }));
        Assert.False(DocumentChecker.Validator(other));
        GlobalSettings.Document = null;
    }

    [Fact]
    public void SelectionOptions_AreTurnedOffForPicking_AndRestoredAfter()
    {
        var options = SelectionUIOptions.GetSelectionUIOptions();
        options.DragOnSelection = true;
        options.SelectPinned = true;

        SelectionUIOptionsManager.Set();
        var whilePicking = (options.DragOnSelection, options.SelectPinned);
        SelectionUIOptionsManager.Reset();

        Assert.Equal((false, false), whilePicking);
        Assert.Equal((true, true), (options.DragOnSelection, options.SelectPinned));
    }

    [Fact]
    public void PointInPolygon_ByTheLoopsOutline()
    {
        var loop = CurveLoop.Create(new List<Curve>
        {
            Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)),
            Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 10, 0)),
            Line.CreateBound(new XYZ(10, 10, 0), new XYZ(0, 10, 0)),
            Line.CreateBound(new XYZ(0, 10, 0), XYZ.Zero)
        });

        Assert.True(PolygonFunctions.PointInPolygon(new XYZ(5, 5, 3), loop));
        Assert.False(PolygonFunctions.PointInPolygon(new XYZ(15, 5, 0), loop));
    }
}

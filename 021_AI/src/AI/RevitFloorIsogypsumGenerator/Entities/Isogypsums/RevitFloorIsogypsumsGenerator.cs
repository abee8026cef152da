/*
 * Turns one floor into model curves. The curves factory builds isogypsum collections from the
 * floor, step and elevation base, the generator turns them into model lines with the given line
 * style, and each resulting curve is written to the isogypsum source. When the factory yields
 * nothing, the error path depends on the `isInitialized` flag, which only `Initialize` sets:
 * before it a task dialog is shown, after it a warning is posted against the floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AI.RevitFloorIsogypsumGenerator.Utils;
using AI.RevitFloorIsogypsumGenerator.Utils.Extensions;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;

/// <summary>Represents a isogypsums generator</summary>
public class RevitFloorIsogypsumsGenerator: IFloorIsogypsumsGenerator
{
    /// <summary>Represent isogypsums curves factory</summary>
    private readonly IIsogypsumCurvesFactory isogypsumCurvesFactory;
    
    /// <summary>Represent isogypsum generator</summary>
    private readonly IIsogypsumGenerator isogypsumGenerator;
    
    /// <summary>Represent isogypsum source</summary>
    private readonly IIsogypsumSource isogypsumSource;

    /// <summary>Represents Failure to create model curves Id</summary>
    private readonly FailureDefinitionId failedToCreateCurvesErrorId;

    /// <summary>Represents is generator initialized</summary>
    private bool isInitialized;

    /// <summary>
    /// Initializes a new instance of a Revit floor isogypsums generator with required dependencies
    /// </summary>
    /// <param name="isogypsumCurvesFactory">Represent isogypsums curves factory</param>
    /// <param name="isogypsumGenerator">Represent isogypsum generator</param>
    /// <param name="isogypsumSource">Represent isogypsum source</param>
    public RevitFloorIsogypsumsGenerator(IIsogypsumCurvesFactory isogypsumCurvesFactory,
        IIsogypsumGenerator isogypsumGenerator, IIsogypsumSource isogypsumSource)
    {
        this.isogypsumCurvesFactory = isogypsumCurvesFactory;
        this.isogypsumGenerator = isogypsumGenerator;
        this.isogypsumSource = isogypsumSource;
        // The failure id comes from a string resource; `Guid.Parse` throws here if that string is
        // not in a GUID format.
        failedToCreateCurvesErrorId = new FailureDefinitionId(Guid.Parse(RevitFloorIsogypsumGeneratorStrings.Level1FailedToCreateIsogypsumCurves));
    }

    /// <inheritdoc />
    public void Initialize()
    {
        // Registers the warning definition under the same id that `ShowErrorMessage` later posts,
        // so it must run before any failure is posted.
        FailureDefinition.CreateFailureDefinition(failedToCreateCurvesErrorId, FailureSeverity.Warning, 
            RevitFloorIsogypsumGeneratorStrings.Level1Header());
        
        // From here on, an empty result is reported as a posted failure instead of a dialog.
        isInitialized = true;
    }

    /// <inheritdoc />
    public IEnumerable<ModelCurve> CreateIsogypsums(HostObject floor, double step, ElementId lineStyleId, string elevationBaseId)
    {
        // Materialised once so the emptiness check and the line generator work on the same
        // collections.
        List<IsogypsumsCollection> isogypsums = isogypsumCurvesFactory.CreateIsogypsums(floor, step, elevationBaseId).ToList();
        if (isogypsums.IsEmpty())
        {
            ShowErrorMessage(floor);
            return Enumerable.Empty<ModelCurve>();
        }

        // Kept as a list so the curves written to the source and the curves returned are the same
        // objects.
        List<ModelCurve> curves = isogypsumGenerator
            .CreateIsogypsumModelLines(floor.Document, isogypsums, lineStyleId).ToList();

        foreach (ModelCurve curve in curves)
        {
            // Stores with each curve the floor, step and elevation base that produced it.
            isogypsumSource.Write(curve, floor, step, elevationBaseId);
        }

        return curves;
    }

    /// <summary>Represents show error message</summary>
    /// <param name="floor">Represents Revit floor</param>
    private void ShowErrorMessage(HostObject floor)
    {
        // Before `Initialize` the failure id has no registered definition, so the user is told
        // through a modal dialog instead.
        if (isInitialized is false)
        {
            TaskDialog td = new TaskDialog(RevitFloorIsogypsumGeneratorStrings.Error())
            {
                MainInstruction = RevitFloorIsogypsumGeneratorStrings.Level1Header(),
                MainContent = RevitFloorIsogypsumGeneratorStrings
                    .Level1ChangeWallLocalSurfaceInFloorEditMode(),
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                TitleAutoPrefix = false
            };
            td.Show();
            return;
        }
        
        // The failure names the floor as its failing element and is posted to the floor's own
        // document.
        FailureMessage failure = new FailureMessage(failedToCreateCurvesErrorId);
        failure.SetFailingElement(floor.Id);
        floor.Document.PostFailure(failure);
    }
}

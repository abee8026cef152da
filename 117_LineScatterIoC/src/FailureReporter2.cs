/*
 * Registers two warning-severity Revit failure definitions keyed by fixed GUIDs and posts a
 * failure message to a document for one of them. Each method tries the first GUID and, if that
 * throws, uses the second instead, so a post only finds a definition when the matching id was
 * registered beforehand.
 */
using System;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class FailureReporter2 : FailureReporterBase {
    private Guid GuidMainSuccess = new Guid("15f655db-2c28-4196-9469-c987feb7e2a8");
    private Guid GuidMainWarningOrError = new Guid("1cedaf56-4314-4c84-87cf-b693d5888e3b");

    public FailureReporter2() { }

    /// <summary>
    /// Posts with the first id; any exception there makes it post with the second id, and a throw
    /// from that second post reaches the caller.
    /// </summary>
    public void PostWarning(Document Doc) {
        try {
            FailureMessage FailureWarningMessage = new FailureMessage(new FailureDefinitionId(GuidMainSuccess));
            Doc.PostFailure(FailureWarningMessage);
        } catch {
            FailureMessage FailureErrorMessage = new FailureMessage(new FailureDefinitionId(GuidMainWarningOrError));
            Doc.PostFailure(FailureErrorMessage);
        }
    }

    public void RegisterFailureDefinition() {
        try {
            FailureDefinitionId GuidFailureDefinitionReportWarning = new FailureDefinitionId(GuidMainSuccess);
            FailureDefinition.CreateFailureDefinition(GuidFailureDefinitionReportWarning, FailureSeverity.Warning, Localizer.Translate(""));
        } catch {
            FailureDefinitionId GuidFailureDefinitionReportError = new FailureDefinitionId(GuidMainWarningOrError);
            FailureDefinition.CreateFailureDefinition(GuidFailureDefinitionReportError, FailureSeverity.Warning, Localizer.Translate(""));
        }
    }
}

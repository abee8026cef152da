/*
 * Implements a Revit dynamic updater that writes parameters on the element of the selected entry
 * in RevitSession.PendingEdits. It copies one looked-up double parameter into the wall top offset,
 * then stores the absolute difference between that value and a second looked-up parameter into a
 * third. Execute stops early while SyncStateTracker.IsSynchronizing is true, when the document
 * fails validation, when the selection check fails, or when no modified element passes
 * ModifiedFilter. Exceptions in both phases are caught and ignored, so an exception after the top
 * offset is set leaves that write in place.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

internal sealed partial class ParameterSyncUpdater : IUpdater
{
    public static UpdaterId RegisteredUpdaterId;

    public ParameterSyncUpdater(Autodesk.Revit.ApplicationServices.Application application)
    {
        // The id is stored in a static field, so GetUpdaterId returns the id built by the most
        // recently constructed instance.
        RegisteredUpdaterId = new UpdaterId(application.ActiveAddInId, SchemaIds.adf);
    }

    public static readonly string UpdaterName = StringDecoder.aza(117543869);

    public string GetAdditionalInformation()
    {
        return StringDecoder.aza(117543926);
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.MEPAccessoriesFittingsSegmentsWires;
    }

    public UpdaterId GetUpdaterId()
    {
        return RegisteredUpdaterId;
    }

    public string GetUpdaterName()
    {
        return UpdaterName;
    }

    void IUpdater.Execute(UpdaterData data)
    {
        if (SyncStateTracker.IsSynchronizing)
        {
            return;
        }
        Autodesk.Revit.DB.Document document = data.GetDocument();
        bool isValid = DocumentValidator.IsDocumentValid(document);
        if (!isValid)
        {
            return;
        }
        try
        {
            // Both a non-negative SelectedIndex and a passing CollectionUtil.mc check on
            // PendingEdits are needed before any element is read.
            bool noSelection = !(RevitSession.SelectedIndex >= 0 && CollectionUtil.mc<SolidGroupBuilder>(RevitSession.PendingEdits));
            if (noSelection)
            {
                return;
            }
            // FirstOrDefault returns null when no modified id matches ModifiedFilter, so the next
            // line treats both null and InvalidElementId as no change.
            ElementId modifiedId = data.GetModifiedElementIds().FirstOrDefault(ModifiedFilter);
            bool noModified = modifiedId == null || modifiedId == ElementId.InvalidElementId;
            if (noModified)
            {
                return;
            }
        }
        catch
        {
            return;
        }
        try
        {
            // SelectedIndex was checked as non-negative above; the source value is written to
            // WALL_TOP_OFFSET before the difference is computed.
            SolidGroupBuilder builder = RevitSession.PendingEdits[RevitSession.SelectedIndex];
            Autodesk.Revit.DB.Parameter sourceParameter = builder.arg.LookupParameter(StringDecoder.aza(117546909));
            double sourceValue = sourceParameter.AsDouble();
            Autodesk.Revit.DB.Parameter topOffsetParameter = builder.arg.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_TOP_OFFSET);
            topOffsetParameter.Set(sourceValue);
            Autodesk.Revit.DB.Parameter referenceParameter = builder.arg.LookupParameter(StringDecoder.aza(117546895));
            double referenceValue = referenceParameter.AsDouble();
            // Abs makes the result order-independent: reference 10 and source 12.5 give 2.5, and
            // so do 12.5 and 10.
            double difference = System.Math.Abs(referenceValue - sourceValue);
            Autodesk.Revit.DB.Parameter differenceParameter = builder.arg.LookupParameter(StringDecoder.aza(117545576));
            differenceParameter.Set(difference);
        }
        catch { }
    }
}

/*
 * Registers a warning-level failure definition under a fixed GUID with localized text, and later
 * posts that warning to a document in its own transaction. Init must run at application startup
 * before any Post, because Post only refers to the id that Init registers.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ShapeByTopography.Common.MultilangManagerNS;

namespace ShapeByTopography.Entitites.StructuralLayerLiftMessageNS;

public class StructuralLayerLiftMessage
{
    Guid guid;
    public StructuralLayerLiftMessage()
    {
        this.guid = new Guid("B3DDBE2A-399C-4BE4-A35C-C5F698237A11");
    }

    public void Init(UIControlledApplication uiContApp)
    {
        FailureDefinitionId failureDefinitionId = new(guid);
        string msg = MultiLangManager.GetValue(MultiLangKey.MsgStructuralLayerLiftMessage);
        _ = FailureDefinition.CreateFailureDefinition(failureDefinitionId, FailureSeverity.Warning, msg);
    }

    public void Post(Document document)
    {
        Transaction trans = new(document);
        try
        {
            FailureHandlingOptions failureOption = trans.GetFailureHandlingOptions();
            // Turns off forced modal handling so the posted warning does not force a modal dialog.
            _ = failureOption.SetForcedModalHandling(false);
            _ = trans.SetFailureHandlingOptions(failureOption);

            _ = trans.Start(nameof(StructuralLayerLiftMessage));
            document.PostFailure(new FailureMessage(new FailureDefinitionId(guid)));
            _ = trans.Commit();
        }
        finally { trans.Dispose(); }

    }
}

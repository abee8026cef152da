/*
 * Registers and posts a custom Revit warning identified by the fixed GUID below. Initialise
 * registers the definition with its localized text, and that must happen before Post uses the same
 * id. Post opens its own transaction, so it cannot be called while another transaction on the
 * document is open.
 */
using System;
using Autodesk.Revit.DB;

namespace prjUE;

public class clCutByFrontlineMessage
{
    public static string _guid = "e0a26da1-5758-424c-b1c1-5276149cba8c";

    public static void Initialise()
    {
        var fid = new FailureDefinitionId(new Guid(_guid));
        var fd = FailureDefinition.CreateFailureDefinition(fid, FailureSeverity.Warning,
            MultiLangController.GetStringValueByVariableName("msgSomeGroundLinesText"));
    }

    public static void Post(Document doc)
    {
        using (var tr_create = new Transaction(doc))
        {
            // отключение всплывающего окна
            var options = tr_create.GetFailureHandlingOptions();
            options.SetForcedModalHandling(false);
            tr_create.SetFailureHandlingOptions(options);


            tr_create.Start("PostMessage");
            var msg = new FailureMessage(new FailureDefinitionId(new Guid(_guid)));
            // A posted failure is processed when the transaction commits, so the warning appears
            // at Commit.
            doc.PostFailure(msg);
            tr_create.Commit();
        }
    }
}

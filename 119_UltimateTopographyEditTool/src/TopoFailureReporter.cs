/*
 * Posts a failure message to the document whose definition id depends on the topo element kind:
 * one fixed GUID for TopographySurface and another for Toposolid. Invalid posts nothing, and any
 * other enum value throws ArgumentOutOfRangeException.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoFailureReporter : IActionRunner
{
    private System.Guid guid2 = new System.Guid("473F5B4E-9CF3-46A2-AD61-03EB608368A1");

    private System.Guid guid3 = new System.Guid("FB967329-A806-4DDD-A533-47F2B3243073");

    public TopoFailureReporter()
    {
    }

    public void RunWithArgs(Document doc, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType exHolderHost)
    {
        switch (exHolderHost)
        {
            case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface:
                this.PostFailure(doc, this.guid3);
                break;
            case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid:
                this.PostFailure(doc, this.guid2);
                break;
            case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Invalid:
                {
                    return;
                }
            default:
                throw new System.ArgumentOutOfRangeException(nameof(exHolderHost), exHolderHost, null);
        }

        return;
    }

    private void PostFailure(Document doc, System.Guid guid)
    {
        // The message carries no failing elements and no resolutions; it only reports the failure.
        var message = new FailureMessage(new FailureDefinitionId(guid));

        doc.PostFailure(message);
    }
}

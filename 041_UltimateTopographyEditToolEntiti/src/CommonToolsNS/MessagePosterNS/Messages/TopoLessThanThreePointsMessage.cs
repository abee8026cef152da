/*
 * Defines a warning with no resolution, registered once under a fixed GUID by Initialise and
 * posted by Post with that same id.
 */
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages;

internal class TopoLessThanThreePointsMessage : IMessage
{
    public Guid Guid => new Guid("4BEB4FDE-CBEF-4C26-9DD4-D8AFF21C1691");

    public void Initialise()
    {
        IMultiLangManager multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
        
        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(Guid), FailureSeverity.Warning, multiLangManager.GetValue(MultiLangKey.TopoLessThanThreePointsMsg));
    }
    
    public void Post(Document doc)
    {
        FailureMessage fm = new FailureMessage(new FailureDefinitionId(Guid));
        
        // PostFailure needs an open transaction, which MessagePoster.Post starts around this call.
        doc.PostFailure(fm);
    }
}

using Autodesk.Revit.UI;

namespace SnapSketchPlan.Entities.ModelLineCreatorNS
{
    /// <summary>
    /// Posts the host's Model Line command, which runs after the snap command returns and draws on
    /// the sketch plane the snap has set.
    /// </summary>
    internal sealed class ModelLineCreator : IModelLineCreator
    {
        public void PostCommand(UIApplication uiApp)
        {
            uiApp.PostCommand(RevitCommandId.LookupPostableCommandId(PostableCommand.ModelLine));
        }
    }
}

using Autodesk.Revit.UI;

namespace SnapSketchPlan.Entities.ModelLineCreatorNS
{
    /// <summary>
    /// Starts the host's model line drawing on the new sketch plane once the snap is done.
    /// </summary>
    internal interface IModelLineCreator
    {
        void PostCommand(UIApplication uiApp);
    }
}

/*
 * Bundles one ZoomToFitCase with its name, view direction and right direction, all read once in
 * the constructor. Either direction may be null, and JournalListener then derives it.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS
{
    internal class ZoomToFitCaseInstance
    {
        public string Name { get; }
        public XYZ ViewDirection { get; }
        public ZoomToFitCase Type { get; }
        public XYZ RightDirection { get; }

        public ZoomToFitCaseInstance(ZoomToFitCase zoomToFitCase)
        {
            Type = zoomToFitCase;
            Name = zoomToFitCase.GetName();
            ViewDirection = zoomToFitCase.GetViewDirection();
            RightDirection = zoomToFitCase.GetRightDirection();
        }
    }
}

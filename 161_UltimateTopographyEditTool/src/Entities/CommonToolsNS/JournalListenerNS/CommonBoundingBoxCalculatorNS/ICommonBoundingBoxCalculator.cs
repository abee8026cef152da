/*
 * Takes a Revit Document once through Init, then returns a BoundingBoxXYZ for each view id passed
 * to GetBoundingBox.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS
{
    internal interface ICommonBoundingBoxCalculator
    {
        void Init(Document document);
        BoundingBoxXYZ GetBoundingBox(ElementId viewId);
    }
}

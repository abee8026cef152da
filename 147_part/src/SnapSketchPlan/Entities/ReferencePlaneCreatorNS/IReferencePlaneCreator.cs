using Autodesk.Revit.DB;

namespace SnapSketchPlan.Entities.ReferencePlaneCreatorNS
{
    /// <summary>
    /// Makes the view's sketch plane a horizontal plane through the given point.
    /// </summary>
    internal interface IReferencePlaneCreator
    {
        void CreateAndSet(XYZ outPoint, View startView);
    }
}

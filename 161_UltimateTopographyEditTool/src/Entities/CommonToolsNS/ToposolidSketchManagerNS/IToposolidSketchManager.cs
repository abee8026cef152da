using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchManagerNS
{
    /// <summary>
    /// Deals with toposolid and other floors boundaries (sketches), removes and adds curves in toposolid sketch,
    /// does not contain additional staff (i.e. borders). 
    /// </summary>
    public interface IToposolidSketchManager
    {
        void Init(Toposolid toposolid);

        void Init(Floor toposolid);

        /// <summary>
        /// Deletes idsToDelete and then adds curvesToAdd in one change.
        /// </summary>
        void ModifySketch(IList<ElementId> idsToDelete, IList<Curve> curvesToAdd);

        /// <summary>
        /// Adds the circles and removes the parts that overlap.
        /// </summary>
        void AddAndRemove(IList<Curve> circles);

        void RedrawCurves(IList<ElementId> borderIds);

        IList<Curve> GetInsideCurves(IList<Curve> curves);

        /// <summary>
        /// value sets how far the sketch is extended.
        /// </summary>
        void AddAndRemoveCirclesWithSkecthExtension(double value, IList<Curve> circles);
    }
}

/*
 * Declares alignment overloads over ITopoPoint lists, XYZ lists or Curves. It extends IDisposable,
 * so callers should dispose it when done.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS
{
    interface IPointsAligner: IDisposable
    {
        bool Align(IList<ITopoPoint> topoPoints, IList<Face> faces);
        /// <summary>
        /// Each double? entry can be null, so callers must check every result before using it.
        /// </summary>
        IList<double?> Align(IList<XYZ> points, IList<Face> faces);
        IList<Curve> Align(IList<Curve> curves, IList<Face> faces);
        void Init(IList<Face> faces);
        /// <summary>
        /// Unlike the other XYZ overload, this one takes no faces; Init is the member that receives
        /// them.
        /// </summary>
        IList<double?> Align(IList<XYZ> points);
    }
}

/*
 * Declares a builder initialised with a Document, whose Build takes two ITopoPoint ends, a point
 * set and Curves. Reset and RebuildLast take nothing, so they can only work from state the builder
 * holds.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.PreliminaryPathBuilderNS
{
    interface IPreliminaryPathBuilder
    {
        void Init(Document doc);
        void Build(ITopoPoint firstPoint, ITopoPoint secondPoint, IList<ITopoPoint> set, IList<Curve> curves);
        void Reset();
        void RebuildLast();
    }
}

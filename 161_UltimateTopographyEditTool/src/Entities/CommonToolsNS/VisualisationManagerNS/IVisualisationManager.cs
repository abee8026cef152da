/*
 * Declares the contract for a visualisation holder built on the direct-context buffer types. It is
 * set up from a UIApplication. It is fed triangulation and isogyps data as a
 * ConstrainedDelaunayTriangulation, and it hands back a list of MultiCachedBuffer for a given
 * View. Other members toggle forced edge display, reset or block data by BufferType, clear
 * everything, and set a colour from an ElementId.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MeshProcessing.CGAL;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS
{
    interface IVisualisationManager
    {
        void Init(UIApplication uiapp);
        void ClearEverything();
        void SetVisualisationData(ConstrainedDelaunayTriangulation triangulation);
        IList<MultiCachedBuffer> GetBuffers(View view);
        void SetIsogypsData(ConstrainedDelaunayTriangulation triangulation,  IList<IsogypsData> isogypsDatas);
        void SetForceShowEdges(bool value);
        void ResetData(BufferType bufferType);
        /// <summary>
        /// The first parameter is a BufferType despite its name, and it is paired with a bool
        /// value.
        /// </summary>
        void BlockData(BufferType triangle, bool value);
        void SetColorForTriangulation(ElementId newTypeId);
    }
}

/*
 * Adds points to a toposolid through the ITopographyElement wrapper's AddPoints. Test builds the
 * toposolid and wraps it. It first adds the points from GetTopoRawEndPoints_Multi, then the
 * positions of the toposolid's own slab-shape vertices. Vertex lookups turn the wrapper back into
 * the Revit Toposolid through the shared doc field, so doc must be set before any helper runs.
 */
using UltimateTopographyEditTool.GlobalNS;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Tests.Common;

namespace UltimateTopographyEditTool.TestCommandsNS
{
    [Transaction(TransactionMode.Manual)]
    public partial class ToposolidElementTestCommand : IExternalCommand
    {
        /// <summary>
        /// The constructor leaves this null, so it must be assigned before Test or any lookup runs.
        /// </summary>
        private Document doc;
        private UIApplication uiapp;
        public ToposolidElementTestCommand()
        {

        }

        private void Test()
        {
            // Both RemoveToposolid calls add points to the same wrapper, the Multi set first.
            var toposolid = this.CreateToposolid(1100);
            var toporaw = this.GetTopoRaws_Sigle(toposolid, true, true);
            RemoveToposolid_Multi(toporaw);
            RemoveToposolid_Sigle(toporaw);
        }

        private void RemoveToposolid_Sigle(ITopographyElement topoRaw)
        {
            // Each vertex position becomes a SurveyPointItem bound to doc, and the list is cast to
            // IProfilePoint so AddPoints takes it in one call.
            var endpoints = Enumerable.Cast<IProfilePoint>(Enumerable.Select(CreateTopoRawEndPoints(topoRaw, 20, 10, 0), p => this.CreateTopoRawByEndpoint(p))).ToList();
            topoRaw.AddPoints(endpoints);
        }

        private IList<XYZ> CreateTopoRawEndPoints(ITopographyElement topoRaw, int n1, int n2, int n3)
        {
            // With 20, 10, 0 this yields up to 20 interior vertices, then up to 10 edge vertices,
            // then no corners.
            var raw1 = this.GetTopoRawEndPoints_Adjust(topoRaw, n1);
            var raw2 = this.GetTopoRawEndPoints_Contour(topoRaw, n2);
            var raw3 = this.GetTopoRawEndPoints(topoRaw, n3);
            return Enumerable.Concat(Enumerable.Concat(raw1, raw2), raw3).ToList();
        }

        private IList<XYZ> GetTopoRawEndPoints(ITopographyElement topoRaw, int n)
        {
            return this.GetTopoRawEndPoints(topoRaw, n, SlabShapeVertexType.Corner);
        }

        private IList<XYZ> GetTopoRawEndPoints_Contour(ITopographyElement topoRaw, int n)
        {
            return this.GetTopoRawEndPoints(topoRaw, n, SlabShapeVertexType.Edge);
        }

        private IList<XYZ> GetTopoRawEndPoints_Adjust(ITopographyElement topoRaw, int n)
        {
            return this.GetTopoRawEndPoints(topoRaw, n, SlabShapeVertexType.Interior);
        }

        private IList<XYZ> GetTopoRawEndPoints(ITopographyElement topoRaw, int n, SlabShapeVertexType type)
        {
            // The wrapper's Id must name a Toposolid, or the as-cast gives null and the editor
            // call fails.
            var toposolid = this.doc.GetElement(topoRaw.Id) as Autodesk.Revit.DB.Toposolid;
            using (var editor = toposolid.GetSlabShapeEditor())
            {
                // Enabling the editor changes the document, so a transaction must be open;
                // Regenerate lets the vertex list reflect the enabled shape before it is read.
                if (!editor.IsEnabled)
                {
                    editor.Enable();
                    this.doc.Regenerate();
                }

                // Keeps vertices of the given type in editor order and takes the first n; n = 0,
                // or no match, gives an empty list.
                return Enumerable.Select(
                    Enumerable.Take(
                        Enumerable
                            .Where(
                                Enumerable.Cast<SlabShapeVertex>(editor.SlabShapeVertices),
                                i => i.VertexType == type), n),
                    i => i.Position).ToList();
            }
        }


        private void RemoveToposolid_Multi(ITopographyElement topoRaw)
        {
            var endpoints = this.GetTopoRawEndPoints_Multi(20, 0);
            topoRaw.AddPoints(endpoints);
        }

        /// <summary>
        /// 多个范围，随机点
        /// </summary>
        private IList<XYZ> GetTopoRawEndPoints_Multi(int n, int n1)
        {
            var raw1 = this.GetTopoRawEndPoints_Edge(n);
            var raw2 = this.GetTopoRawEndPoints_Multi(n1);

            return Enumerable.Concat(raw1, raw2).ToList();
        }

        /// <summary>
        /// 获取结果
        /// </summary>
        private IList<XYZ> GetTopoRawEndPoints_Multi(int n)
        {
            return this.GetTopoRawEndPoints_Multi(n, 1100, 2000, 1100, 2000, 10);
        }

        /// <summary>
        /// 获取结果
        /// </summary>
        private IList<XYZ> GetTopoRawEndPoints_Edge(int n)
        {
            return this.GetTopoRawEndPoints_Multi(n, 10, 900, 10, 900, 10);
        }

        private ElementId GetToposolidTypeId()
        {
            // FirstElementId gives InvalidElementId when the document has no match, not an
            // exception.
            return new FilteredElementCollector(this.doc).OfClass(typeof(Autodesk.Revit.DB.ToposolidType)).FirstElementId();
        }

        private ElementId GetLevelId()
        {
            return new FilteredElementCollector(this.doc).OfClass(typeof(Level)).FirstElementId();
        }

        private XYZ CreateXYZ(Random random, int minx, int maxx, int minY, int maxY, int minZ)
        {
            // Random.Next excludes its upper bound and returns whole numbers, so minZ = 10 puts z
            // in -10 to 9.
            double x = this.GetRandom(random, minx, maxx);
            double y = this.GetRandom(random, minY, maxY);
            double z = this.GetRandom(random, -minZ, minZ);

            return new XYZ(x, y, z);
        }

        private double GetRandom(Random random, int min, int max)
        {
            return random.Next(min, max);
        }

        private SurveyPointItem CreateTopoRawByEndpoint(XYZ point)
        {
            return new SurveyPointItem(this.doc, point, false);
        }
    }
}

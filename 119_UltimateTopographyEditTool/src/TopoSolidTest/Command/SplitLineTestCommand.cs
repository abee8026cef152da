/*
 * Revit external command that builds a test Toposolid and times a pass over its shape-editing
 * vertices. Execute stores the active document in a field that every helper reads. It creates the
 * toposolid in one transaction from a seeded 101 by 101 point grid, then passes it to SplitLine.
 * That method indexes the vertices into a 2-D array by position, collects each adjacent and
 * diagonal pair, processes them in a second transaction and reports the elapsed seconds.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace TopoSolidTest.Command {
    /// <summary>
    /// Manual mode lets the command open its own transactions, which CreateToposolid and the inner
    /// SplitLine each do.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SplitLineTestCommand : IExternalCommand {
        private Document doc;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
            // Must be set before any helper runs, since all of them read doc.
            doc = commandData.Application.ActiveUIDocument.Document;

            Toposolid topoSolid = CreateToposolid();

            SplitLine( topoSolid );

            return Result.Succeeded;
        }

        private void SplitLine(Toposolid topoSolid) {
            using (var edit = topoSolid.GetSlabShapeEditor()) {
                if (!edit.IsEnabled) {
                    edit.Enable();
                }

                var verticesArray = GetVerticesArray( edit );

                var verticesLines = GetPlaneMatchedLines( verticesArray );
                // Only the pair-processing step is timed; array building and pair collection run
                // before the stopwatch starts.
                var sw = Stopwatch.StartNew();
                SplitLine( edit, verticesLines );
                sw.Stop();
                // Milliseconds are divided by 1000 and formatted with two decimals, e.g. 1534 ms
                // shows as 1.53.
                TaskDialog.Show( "的", (sw.ElapsedMilliseconds / 1000d).ToString( "F2" ) );
            }
        }

        private Toposolid CreateToposolid() {
            using (Transaction transaction = new Transaction( doc )) {
                transaction.Start( "create topo" );
                IList<XYZ> points = GeneratePointTable();
                var levelId = GetLevelId();
                var type = GetTopoTypeId();
                Toposolid topoSolid = Toposolid.Create( doc, points, type, levelId );
                topoSolid.GetSlabShapeEditor().Enable();
                transaction.Commit();
                return topoSolid;
            }
        }

        /// <summary>
        /// 由于Toposolid的创建需要一个类型，因此Toposolid的类型是可获取的对象，这里随便获取一个即可
        /// </summary>
        private ElementId GetTopoTypeId() => new FilteredElementCollector( doc )
                                                .OfClass( typeof( ToposolidType ) )
                                                .FirstElementId();

        /// <summary>
        /// 获取文档中的第一个标高
        /// </summary>
        private ElementId GetLevelId() => new FilteredElementCollector( doc )
                                        .OfClass( typeof( Level ) )
                                        .FirstElementId();

        /// <summary>
        /// 创建高度不同的，组成平面的点。<br/>
        /// 每个点相距10单位，呈100x100的网格状
        /// </summary>
        private IList<XYZ> GeneratePointTable() {
            // Seed 0 repeats the same heights on every run; Next(-10, 10) excludes its upper
            // bound, so heights span -10 to 9.
            Random r = new Random( 0 );
            var list = new List<XYZ>();
            // 101 points per axis at spacing 10 give coordinates 0 to 1000, that is 100 cells each
            // way and 10201 points.
            for (int i = 0; i < 101; i++) {
                for (int k = 0; k < 101; k++) {
                    list.Add( new XYZ( 10 * i, 10 * k, r.Next( -10, 10 ) ) );
                }
            }
            return list;
        }

        /// <summary>
        /// 获取二维的SlabShapeVertex数组。
        /// 利用SlabShapeVertex的坐标，计算出在数组中的位置
        /// </summary>
        /// <param name="edit">板形状编辑器</param>
        /// <returns>二维数组</returns>
        private SlabShapeVertex[,] GetVerticesArray(SlabShapeEditor edit) {
            // Each dimension is the largest coordinate divided by the 10-unit spacing, plus one,
            // so a maximum of 1000 gives 101 slots; positions are taken to start at zero.
            var rowCount = (int)Math.Round( edit.SlabShapeVertices.Cast<SlabShapeVertex>().Max( q => q.Position.Y ) / 10d ) + 1;
            var array = new SlabShapeVertex[(int)Math.Round( edit.SlabShapeVertices.Cast<SlabShapeVertex>().Max( q => q.Position.X ) / 10d ) + 1, rowCount];
            foreach (var vertex in edit.SlabShapeVertices.Cast<SlabShapeVertex>()) {
                // Rounding absorbs small coordinate drift, e.g. X 229.9997 maps to index 23.
                int i = (int)Math.Round( vertex.Position.X / 10d );
                int k = (int)Math.Round( vertex.Position.Y / 10d );

                //保存到二维表中
                array[i, k] = vertex;
            }
            return array;
        }


        /// <summary>
        /// 检测数组中的相邻四点，
        /// </summary>
        /// <param name="verticesArray">二维数组</param>
        /// <returns>需要分割的线</returns>
        private IList<(SlabShapeVertex id0, SlabShapeVertex id1)> GetPlaneMatchedLines(SlabShapeVertex[,] verticesArray) {
            var list = new List<(SlabShapeVertex, SlabShapeVertex)>();
            var maxI = verticesArray.GetLength( 0 );
            var maxK = verticesArray.GetLength( 1 );
            // A full 101 by 101 grid yields 101*100 pairs along k, 100*101 along i and 100*100
            // diagonals, 30200 in all; null cells add none.
            for (int i = 0; i < maxI; i++) {
                for (int k = 0; k < maxK; k++) {
                    var id0 = verticesArray[i, k];
                    if (id0 != null) {
                        int kNext = k + 1, iNext = i + 1;

                        bool hasINext = CanBeVerticeIndex( iNext, maxI ), hasKNext = CanBeVerticeIndex( kNext, maxK );

                        // Only forward neighbours are paired, so each edge is listed once rather
                        // than from both ends.
                        if (hasKNext && verticesArray[i, kNext] != null) {
                            list.Add( (id0, verticesArray[i, kNext]) );
                        }

                        if (hasINext && verticesArray[iNext, k] != null) {
                            list.Add( (id0, verticesArray[iNext, k]) );
                        }

                        if (hasINext && hasKNext && verticesArray[iNext, kNext] != null) {
                            list.Add( (id0, verticesArray[iNext, kNext]) );
                        }
                    }
                }
            }
            return list;
        }

        private void SplitLine(SlabShapeEditor edit, IList<(SlabShapeVertex id0, SlabShapeVertex id1)> verticesLines) {
            using (Transaction transaction = new Transaction( doc )) {
                transaction.Start( "splite" );
                for (int i = 0; i < verticesLines.Count; i++) {
                    var (id0, id1) = verticesLines[i];
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// True for 0 through max minus one, the valid indexes of an array dimension of length max.
        /// </summary>
        private bool CanBeVerticeIndex(int index, int max) {
            return index > -1 && index < max;
        }
    }
}

/*
 * Keeps, for one Revit view, the drawable form of a constrained Delaunay triangulation: a shaded
 * triangle surface, its edges as lines, and contour line segments. SetVisualisationData reads
 * triangles and vertices from the triangulation and updates keyed dictionaries in place. It adds
 * new keys, rewrites vertex indices and drops keys that are gone, then marks each updated buffer
 * type dirty. GetBuffers rebuilds only dirty buffers, splitting data into chunks of a bounded
 * vertex count, and returns those that exist and are shown. Per-type block flags let a caller
 * freeze one kind of data while the triangulation keeps changing.
 */
using System;
using CGALDotNetGeometry.Numerics;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using CGALDotNetGeometry.Shapes;
using MeshProcessing.CGAL;
using CGALDotNet.Triangulations;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS
{
    internal class ViewVisualisationDataSet
    {
        /// <summary>
        /// Vertex count per chunk. SplitData uses it for the surface and edges;
        /// GetIsogypsDataForVisualisation slices contours with it directly.
        /// </summary>
        private const int PointsCountPerSet = 50000;
        /// <summary>
        /// Surface vertices keyed by their 2D point. _vertexToIndexDict numbers these keys in
        /// enumeration order, and GetTrianglesVisualisationData lists the values in that same
        /// order.
        /// </summary>
        private readonly Dictionary<Point2d, VertexPosition> _pointToVertexPositionDict = new Dictionary<Point2d, VertexPosition>();
        /// <summary>
        /// The same points as the surface dictionary, coloured with the edge colour and lifted by
        /// 0.001 in Z.
        /// </summary>
        private readonly Dictionary<Point2d, VertexPositionColored> _pointToVertexPositionForEdgeDict = new Dictionary<Point2d, VertexPositionColored>();
        /// <summary>
        /// Point to index in the enumeration of _pointToVertexPositionDict. It is rebuilt from
        /// scratch at the end of every vertex pass, so edge and triangle passes must run after it.
        /// </summary>
        private Dictionary<Point2d, int> _vertexToIndexDict = new Dictionary<Point2d, int>();
        /// <summary>
        /// IndexTriangle objects are kept per triangle and their indices are overwritten in place
        /// when vertex numbering shifts.
        /// </summary>
        private readonly Dictionary<Triangle2d, IndexTriangle> _triangleToIndexTriangleDict = new Dictionary<Triangle2d, IndexTriangle>();
        /// <summary>
        /// Keyed by the 3D triangle, so a changed corner elevation produces a new key and a freshly
        /// built IsogypsSet, while the stale one is pruned.
        /// </summary>
        private readonly Dictionary<Triangle3d, IsogypsSet> _triangleToIsogypsDataDict = new Dictionary<Triangle3d, IsogypsSet>();
        private Dictionary<TriangleEdge2, IndexLine> _trinagleEdgeToIndexLineDict = new Dictionary<TriangleEdge2, IndexLine>();
        private readonly View _view;
        private IList<IsogypsData> _isogypsData;
        private readonly Dictionary<BuiltInCategory, ColorWithTransparency> _categoryToColorDictionary;
        /// <summary>
        /// Dirty flag per buffer type. Update passes and ResetData set it; UpdateBuffers clears it
        /// after rebuilding.
        /// </summary>
        private Dictionary<BufferType, bool> _needToUpdateDict;
        /// <summary>
        /// Built buffer per type; null until first built or after ResetData.
        /// </summary>
        private Dictionary<BufferType, MultiCachedBuffer> _buffersDict;
        /// <summary>
        /// Categories whose colour and visibility are read once in the constructor. They also form
        /// the keys of the colour map handed to each IsogypsSet.
        /// </summary>
        private IList<BuiltInCategory> _allIsogypsCategories = new List<BuiltInCategory>()
        {
            BuiltInCategory.OST_TitleBlocks,
            BuiltInCategory.OST_GenericAnnotation,
            BuiltInCategory.OST_GenericModel,
            BuiltInCategory.OST_DetailComponents,
            BuiltInCategory.OST_RasterImages,
            BuiltInCategory.OST_Toposolid,
            BuiltInCategory.OST_Topography
        };
        /// <summary>
        /// When true, GetEdgeBuffer returns the edge buffer even if GetAreEdgesVisible reports the
        /// gating category as hidden.
        /// </summary>
        private bool _isEdgeForceVisualisation = false;
        /// <summary>
        /// When a type's flag is true, its update pass returns at once, leaving its dictionary and
        /// dirty flag as they were.
        /// </summary>
        private Dictionary<BufferType, bool> _blockDictionary;
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly HashSet<BuiltInCategory> _visibleCategories;
        /// <summary>
        /// Surface colour, read only when the triangle buffer is rebuilt; it starts as mid grey
        /// (127, 127, 127).
        /// </summary>
        private Color _triangulationColor;

        /// <summary>
        /// Colours and visible categories are captured here only once, so later changes to the
        /// view's graphics settings do not reach this instance's contours.
        /// </summary>
        public ViewVisualisationDataSet(View view, IList<IsogypsData> isogypsData)
        {
            _view = view;
            _mainViewModelManager = IoCContainer.ResolveMain<IMainViewModelManager>();
            _isogypsData = isogypsData;
            var builtInCategoriesToColors = GetCurrentCategoryWithColor(_view);
            _visibleCategories = builtInCategoriesToColors
                .Where(x => x.IsVisible)
                .Select(s => s.Category)
                .ToHashSet();

            _categoryToColorDictionary = builtInCategoriesToColors
               .ToDictionary(s => s.Category, s => s.Color);
            // Every BufferType value gets an entry in all three maps, so indexer lookups elsewhere
            // never miss a key. Each entry starts not dirty, with no buffer and not blocked.
            _needToUpdateDict = Enum.GetValues(typeof(BufferType)).Cast<BufferType>().ToDictionary(s => s, a => false);
            _buffersDict = Enum.GetValues(typeof(BufferType)).Cast<BufferType>().ToDictionary(s => s, _ => (MultiCachedBuffer)null);
            _blockDictionary = Enum.GetValues(typeof(BufferType)).Cast<BufferType>().ToDictionary(s => s, a => false);
            _triangulationColor = new Color(127, 127, 127);
        }

        /// <summary>
        /// Returns one entry per category in _allIsogypsCategories, in list order. Each entry pairs
        /// the resolved colour with the view's current visibility.
        /// </summary>
        private IList<CategoryWithColor> GetCurrentCategoryWithColor(View view)
        {
            return _allIsogypsCategories
                .Select(s => new CategoryWithColor(s, GetColorForCategory(s, view), IsVisibleCategory(s, view))).ToList();
        }

        /// <summary>
        /// A category the view cannot hide is treated as visible; otherwise the result is the
        /// inverse of its hidden flag.
        /// </summary>
        private bool IsVisibleCategory(BuiltInCategory builtInCategory, View view)
        {
            ElementId elementId = new ElementId(builtInCategory);
            if (!view.CanCategoryBeHidden(elementId))
                return true;

            return view.GetCategoryHidden(elementId) == false;
        }
        
        /// <summary>
        /// The triangle list is fetched once and shared by all passes. Contours do not use the
        /// vertex index map, but the vertex pass must come before the edge and triangle passes:
        /// they look up each corner in _vertexToIndexDict and throw if a point is missing.
        /// </summary>
        public void SetVisualisationData(ConstrainedDelaunayTriangulation triangulation)
        {
            var triangles = GetTriangles(triangulation);
            UpdateIsogypsVisualisationData(triangulation, triangles);
            var triangleEdges = GetTriangleEdges(triangles);
            UpdateVerticesVisualisationData(triangulation);
            UpdateEdgesVisualisationData(triangleEdges);
            UpdateTrianglesVisualisationData(triangles);
        }

        /// <summary>
        /// Emits exactly three edges per triangle, as (A,B), (A,C) and (B,C). An edge shared by two
        /// triangles appears once per triangle, and UpdateEdgesVisualisationData collapses equal
        /// edges through a HashSet.
        /// </summary>
        private IList<TriangleEdge2> GetTriangleEdges(IList<Triangle2d> triangles)
        {
            var trianlgeEdges = new TriangleEdge2[triangles.Count * 3];
            for (var i = 0; i < triangles.Count; i++)
            {
                var triangle = triangles[i];
                trianlgeEdges[3 * i] = new TriangleEdge2(triangle.A, triangle.B);
                trianlgeEdges[3 * i + 1] = new TriangleEdge2(triangle.A, triangle.C);
                trianlgeEdges[3 * i + 2] = new TriangleEdge2(triangle.B, triangle.C);
            }

            return trianlgeEdges;
        }

        /// <summary>
        /// Runs in three steps: reuse or create an IndexLine for each distinct edge, overwrite both
        /// endpoint indices from the current vertex numbering, then drop edges no longer present.
        /// When blocked it returns before touching anything, dirty flag included.
        /// </summary>
        private void UpdateEdgesVisualisationData(IList<TriangleEdge2> triangleEdges)
        {
            if (_blockDictionary[BufferType.Edges])
                return;
            var triangleEdge2HashSet = new HashSet<TriangleEdge2>(triangleEdges);

            foreach (var triangleEdge2 in triangleEdge2HashSet)
            {
                bool contains = _trinagleEdgeToIndexLineDict.TryGetValue(triangleEdge2, out var indexLine);
                // IndexLine is a reference type stored in the dictionary, so setting its indices
                // below also updates the stored entry.
                var indexLine2 = contains ? indexLine : new IndexLine(0, 0);
                if (!contains)
                    _trinagleEdgeToIndexLineDict.Add(triangleEdge2, indexLine2);

                // The indexer throws KeyNotFoundException if an edge endpoint was not among the
                // vertices of the last vertex pass.
                int verticeIndex = _vertexToIndexDict[triangleEdge2.FirstPoint];
                if (indexLine2.Index0 != verticeIndex)
                    indexLine2.Index0 = verticeIndex;

                verticeIndex = _vertexToIndexDict[triangleEdge2.SecondPoint];
                if (indexLine2.Index1 != verticeIndex)
                    indexLine2.Index1 = verticeIndex;
            }

            // ToList takes a snapshot of the stale keys, so Remove does not modify the dictionary
            // while it is being enumerated.
            foreach (var item in _trinagleEdgeToIndexLineDict.Select(s => s.Key)
                         .Where(x => triangleEdge2HashSet.Contains(x) == false)
                         .ToList())
            {
                _trinagleEdgeToIndexLineDict.Remove(item);
            }

            _needToUpdateDict[BufferType.Edges] = true;
        }

        private IList<Triangle2d> GetTriangles(ConstrainedDelaunayTriangulation triangulation)
        {
            // The array is sized from TriangleCount, and GetTriangles fills exactly that many
            // entries.
            var triangles = new Triangle2d[triangulation.CDT.TriangleCount];
            triangulation.CDT.GetTriangles(triangles, triangulation.CDT.TriangleCount);
            return triangles;
        }

        /// <summary>
        /// Upserts two vertex entries per triangulation point, taking Z from GetElevation. It then
        /// removes points no longer present from both dictionaries and renumbers the remaining
        /// keys.
        /// </summary>
        private void UpdateVerticesVisualisationData(ConstrainedDelaunayTriangulation triangulation)
        {
            var vertices = new TriVertex2[triangulation.CDT.VertexCount];
            triangulation.CDT.GetVertices(vertices, triangulation.CDT.VertexCount);

            var edgeColor = GetEdgeColor();

            var n = vertices.Length;
            for (int i = 0; i < n; i++)
            {
                var vertex = vertices[i];
                // A VertexPosition is created only for a new point; afterwards only its Position
                // is overwritten, so existing objects keep their identity.
                if (_pointToVertexPositionDict.ContainsKey(vertex.Point) == false)
                    _pointToVertexPositionDict.Add(vertex.Point, new VertexPosition(XYZ.Zero));
                _pointToVertexPositionDict[vertex.Point].Position = new XYZ(vertex.Point.x, vertex.Point.y, triangulation.GetElevation(vertex.Point));

                if (_pointToVertexPositionForEdgeDict.ContainsKey(vertex.Point) == false)
                    _pointToVertexPositionForEdgeDict.Add(vertex.Point, new VertexPositionColored(XYZ.Zero, edgeColor));
                _pointToVertexPositionForEdgeDict[vertex.Point].Position = new XYZ(
                    vertex.Point.x,
                    vertex.Point.y,
                    triangulation.GetElevation(vertex.Point) + 0.001d);
            }

            var verticesHashSet = vertices.Select(s => s.Point).ToHashSet();
            foreach (var pair in _pointToVertexPositionDict.Where(x => verticesHashSet.Contains(x.Key) == false)
                         .Select(s => s.Key)
                         .ToList())
            {
                _pointToVertexPositionDict.Remove(pair);
                _pointToVertexPositionForEdgeDict.Remove(pair);
            }

            // Assigns indices 0..n-1 in enumeration order; for points p, q and r this gives 0, 1
            // and 2. Removing q renumbers r to 1, which is why the edge and triangle passes
            // rewrite every index on each call.
            _vertexToIndexDict = _pointToVertexPositionDict.Select(s => s.Key).Select((s, index) => (s, index)).ToDictionary(s => s.s, s => s.index);
        }

        /// <summary>
        /// Toposolid and any other type take the raster images category colour; Topography takes
        /// the toposolid category colour.
        /// </summary>
        private ColorWithTransparency GetEdgeColor()
        {
            var a = _mainViewModelManager.GetCurrentTopoElementType();

            switch (a)
            {
                case TopoElemType.Toposolid:
                    return GetColorForCategory(BuiltInCategory.OST_RasterImages, _view);
                case TopoElemType.Topography: 
                    return GetColorForCategory(BuiltInCategory.OST_Toposolid, _view);
                default:
                    return GetColorForCategory(BuiltInCategory.OST_RasterImages, _view);
            }
        }

        /// <summary>
        /// Prefers the view's projection line colour override and falls back to the document-wide
        /// category line colour.
        /// </summary>
        private ColorWithTransparency GetColorForCategory(BuiltInCategory builtInCategory, View view)
        {
            ColorWithTransparency? ovveridedcolor = GetOvverideColor(builtInCategory, view);
            if (ovveridedcolor == null)
                ovveridedcolor = GetCategoryColor(builtInCategory, view);

            return ovveridedcolor;
        }

        private ColorWithTransparency GetCategoryColor(BuiltInCategory builtInCategory, View view)
        {
            // The colour is built with transparency 0.
            var c = view.Document.Settings.Categories[builtInCategory].LineColor;
            return new ColorWithTransparency(c.Red, c.Green, c.Blue, 0);
        }

        /// <summary>
        /// Returns null at each gate: overrides not allowed in the view, the category not
        /// overridable, no override settings, or an invalid colour.
        /// </summary>
        private ColorWithTransparency GetOvverideColor(BuiltInCategory builtInCategory, View view)
        {
            if (!view.AreGraphicsOverridesAllowed())
                return null;

            ElementId elementId = new ElementId(builtInCategory);
            if (!view.IsCategoryOverridable(elementId))
                return null;

            var overrideGraphicSettings = view.GetCategoryOverrides(elementId);
            if (overrideGraphicSettings == null)
                return null;

            var c = overrideGraphicSettings.ProjectionLineColor;
            if ((!c.IsValid))
                return null;

            return new ColorWithTransparency(c.Red, c.Green, c.Blue, 0);
        }

        /// <summary>
        /// Mirrors the edge pass, but the input is not deduplicated first. A repeated triangle hits
        /// the TryGetValue path on its second occurrence and rewrites the same indices.
        /// </summary>
        private void UpdateTrianglesVisualisationData(IList<Triangle2d> triangles)
        {
            if (_blockDictionary[BufferType.Triagles])
                return;
            foreach (var triangle2d in triangles)
            {
                bool contains = _triangleToIndexTriangleDict.TryGetValue(triangle2d, out var indexTriangle);
                var indexTriangle2 = contains ? indexTriangle : new IndexTriangle(0, 0, 0);
                if (!contains)
                    _triangleToIndexTriangleDict.Add(triangle2d, indexTriangle2);

                if (indexTriangle2.Index0 != _vertexToIndexDict[triangle2d.A])
                    indexTriangle2.Index0 = _vertexToIndexDict[triangle2d.A];
                if (indexTriangle2.Index1 != _vertexToIndexDict[triangle2d.B])
                    indexTriangle2.Index1 = _vertexToIndexDict[triangle2d.B];
                if (indexTriangle2.Index2 != _vertexToIndexDict[triangle2d.C])
                    indexTriangle2.Index2 = _vertexToIndexDict[triangle2d.C];
            }

            var trianglesHashSet = triangles.ToHashSet();
            foreach (var collection in _triangleToIndexTriangleDict.Select(s => s.Key)
                         .Where(x => trianglesHashSet.Contains(x) == false)
                         .ToList())
            {
                _triangleToIndexTriangleDict.Remove(collection);
            }
            _needToUpdateDict[BufferType.Triagles] = true;
        }

        /// <summary>
        /// Does nothing without contour data or while blocked. It lifts each 2D triangle to 3D
        /// using GetElevation, builds an IsogypsSet only for 3D triangles not yet known, and prunes
        /// those no longer present.
        /// </summary>
        private void UpdateIsogypsVisualisationData(ConstrainedDelaunayTriangulation triangulation, IList<Triangle2d> triangles)
        {
            if (_isogypsData == null)
                return;
            if (_blockDictionary[BufferType.Isogypses])
                return;

            // Sized from TriangleCount, which matches triangles.Count when the list comes from
            // GetTriangles.
            var trianglesIsogypsToAdd = new Triangle3d[triangulation.CDT.TriangleCount];
            for (var i = 0; i < triangles.Count; i++)
            {
                var triangle = triangles[i];
                Point3d a = new Point3d(triangle.A.x, triangle.A.y, triangulation.GetElevation(triangle.A));
                Point3d b = new Point3d(triangle.B.x, triangle.B.y, triangulation.GetElevation(triangle.B));
                Point3d c = new Point3d(triangle.C.x, triangle.C.y, triangulation.GetElevation(triangle.C));
                Triangle3d newTriangle = new Triangle3d(a, b, c);

                trianglesIsogypsToAdd[i] = newTriangle;
            }

            foreach (var tr in trianglesIsogypsToAdd)
            {
                if (_triangleToIsogypsDataDict.ContainsKey(tr) == false)
                    _triangleToIsogypsDataDict.Add(tr, new IsogypsSet(tr, _isogypsData, _categoryToColorDictionary));
            }

            var trianglesHashSet = trianglesIsogypsToAdd.ToHashSet();
            foreach (var triangle in _triangleToIsogypsDataDict.Select(s => s.Key)
                         .Where(x => trianglesHashSet.Contains(x) == false)
                         .ToList())
            {
                _triangleToIsogypsDataDict.Remove(triangle);
            }

            _needToUpdateDict[BufferType.Isogypses] = true;
        }

        /// <summary>
        /// _isogypsData is the list object passed to the constructor or SetIsogypsData, so this
        /// also empties the caller's list. Dirty flags, block flags and built buffers are left
        /// unchanged.
        /// </summary>
        public void Clear()
        {
            _pointToVertexPositionDict?.Clear();
            _pointToVertexPositionForEdgeDict?.Clear();
            _vertexToIndexDict?.Clear();
            _triangleToIndexTriangleDict?.Clear();
            _triangleToIsogypsDataDict?.Clear();
            _isogypsData?.Clear();
            _categoryToColorDictionary?.Clear();
            _trinagleEdgeToIndexLineDict?.Clear();
        }

        /// <summary>
        /// Vertices come from _pointToVertexPositionDict's enumeration, the same order
        /// _vertexToIndexDict numbered, so the triangle indices point into this list.
        /// </summary>
        private VisualisationData GetTrianglesVisualisationData()
        {
            List<Vertex> vertices = _pointToVertexPositionDict
                .Select(s => s.Value).Cast<Vertex>().ToList();
            List<IndexPrimitive> triangles = _triangleToIndexTriangleDict.Select(s => s.Value).Cast<IndexPrimitive>().ToList();

            return new VisualisationData(vertices, triangles);
        }

        private VisualisationData GetEdgeVisualisationData()
        {
            List<Vertex> vertices = _pointToVertexPositionForEdgeDict
                .Select(s => s.Value).Cast<Vertex>().ToList();
            List<IndexPrimitive> triangles = _trinagleEdgeToIndexLineDict
                .Select(s => s.Value).Cast<IndexPrimitive>().ToList();

            return new VisualisationData(vertices, triangles);
        }

        /// <summary>
        /// Возвращает разделенное на несколько множество, которое используется при визуализации изогипсов.
        /// Разделение происходит из-за того, что тип Vertex является колличество координат. Если это больше определенного количества, то визуализация происходить не будет.
        /// </summary>
        public IList<VisualisationData> GetIsogypsDataForVisualisation()
        {
            // The slicing below assumes each contour segment adds two vertices and one IndexLine.
            // That makes numberSets, 25000, the line count of a full chunk.
            const int countInRange = PointsCountPerSet;
            var numberSets = countInRange / 2;

            // формирование списков с точками и индексами
            List<IsogypsSet> isogypsSets = _triangleToIsogypsDataDict.Select(s => s.Value).ToList();
            // Keeps only segments whose category was visible when this instance was constructed.
            var isogypses = isogypsSets
                .SelectMany(s => s.Isogypes)
                .Where(x => _visibleCategories.Contains(x.Category)).ToList();
            var vertices = isogypses.SelectMany(s => s.Vertices).ToList();
            var triangles = isogypses.Select(s => s.Index).ToList();

            // Ceiling division: 120000 vertices give 2 full chunks plus a 20000 remainder, so 3
            // chunks; exactly 100000 gives 2.
            var listListCount = vertices.Count / countInRange;
            var lastSetCount = vertices.Count % countInRange;
            if (lastSetCount != 0)
                listListCount++;

            VisualisationData[] visualisationDatas = new VisualisationData[listListCount];
            for (var i = 0; i < listListCount; i++)
            {
                // In the 120000 example, chunk 2 takes vertices 100000..119999 and 10000 lines
                // starting at 50000; chunks 0 and 1 take 50000 vertices and 25000 lines each.
                int currentCount = i == listListCount - 1 && lastSetCount != 0 ? lastSetCount : countInRange;
                var verticesSubrange = vertices.GetRange(i * countInRange, currentCount);
                var trianglesSubrange = i == listListCount - 1 && lastSetCount != 0 ? lastSetCount / 2 : numberSets;
                var trianglesSubset = triangles.GetRange(i * numberSets, trianglesSubrange);

                // Indices are rewritten relative to the chunk: line j uses vertices 2j and 2j+1 of
                // verticesSubrange.
                for (var j = 0; j < trianglesSubset.Count; j++)
                {
                    IndexLine currentIndexLine = trianglesSubset[j];
                    if (currentIndexLine.Index0 != 2 * j)
                        currentIndexLine.Index0 = 2 * j;

                    if (currentIndexLine.Index1 != 2 * j + 1)
                        currentIndexLine.Index1 = 2 * j + 1;
                }

                visualisationDatas[i] =
                    new VisualisationData(verticesSubrange.Cast<Vertex>().ToList(), trianglesSubset.Cast<IndexPrimitive>().ToList());
            }

            return visualisationDatas;
        }

        /// <summary>
        /// Rebuilds dirty buffers first, then drops nulls: buffers never built, buffers reset, or
        /// edges hidden and not forced.
        /// </summary>
        public IList<MultiCachedBuffer> GetBuffers()
        {
            UpdateBuffers();
            List<MultiCachedBuffer> result = new List<MultiCachedBuffer>()
            {
                GetTrianglesBuffer(),
                GetEdgeBuffer(),
                GetIsogypsBuffer(),
            };

            return result.Where(x => x != null).ToList();
        }

        private MultiCachedBuffer GetIsogypsBuffer()
        {
            return _buffersDict[BufferType.Isogypses];
        }

        private MultiCachedBuffer GetEdgeBuffer()
        {
            // Edges are hidden unless their gating category is visible or forced display is on.
            if (GetAreEdgesVisible() == false && _isEdgeForceVisualisation == false)
                return null;

            return _buffersDict[BufferType.Edges];
        }

        /// <summary>
        /// Reads the view's hidden flags live on each call. Toposolid uses the detail components
        /// category, Topography uses the toposolid category, and any other type returns false.
        /// </summary>
        private bool GetAreEdgesVisible()
        {
            var a = _mainViewModelManager.GetCurrentTopoElementType();

            switch (a)
            {
                case TopoElemType.Toposolid:
                    return _view.GetCategoryHidden(new ElementId(BuiltInCategory.OST_DetailComponents)) == false;
                case TopoElemType.Topography:
                    return _view.GetCategoryHidden(new ElementId(BuiltInCategory.OST_Toposolid)) == false;
                default:
                    return false;
            }
        }

        private MultiCachedBuffer GetTrianglesBuffer()
        {
            return _buffersDict[BufferType.Triagles];
        }

        /// <summary>
        /// Each flag is cleared only after its buffer has been rebuilt.
        /// </summary>
        private void UpdateBuffers()
        {
            if (_needToUpdateDict[BufferType.Triagles])
            {
                UpdateTrianglesBuffer();
                _needToUpdateDict[BufferType.Triagles] = false;
            }

            if (_needToUpdateDict[BufferType.Edges])
            {
                UpdateEdgeBuffer();
                _needToUpdateDict[BufferType.Edges] = false;
            }

            if (_needToUpdateDict[BufferType.Isogypses])
            {
                UpdateIsogypsBuffer();
                _needToUpdateDict[BufferType.Isogypses] = false;
            }
        }

        /// <summary>
        /// Contour chunking is done in GetIsogypsDataForVisualisation rather than by SplitData.
        /// </summary>
        private void UpdateIsogypsBuffer()
        {
            var isogypsVisualisationData = GetIsogypsDataForVisualisation();

            _buffersDict[BufferType.Isogypses] = new MultiCachedBuffer(isogypsVisualisationData, false);
        }

        private void UpdateEdgeBuffer()
        {
            var edgeVisualisationDatas = GetEdgeVisualisationData().SplitData(PointsCountPerSet);

            _buffersDict[BufferType.Edges] = new MultiCachedBuffer(edgeVisualisationDatas, false);
        }

        private void UpdateTrianglesBuffer()
        {
            var trianglesVisualisationDatas = GetTrianglesVisualisationData().SplitData(PointsCountPerSet);

            // The surface colour is read at rebuild time, so a new colour shows only after the
            // triangle buffer is next marked dirty.
            _buffersDict[BufferType.Triagles] = new MultiCachedBuffer(trianglesVisualisationDatas, true, _triangulationColor, 0.5);
        }

        /// <summary>
        /// Clearing the contour map first forces a new IsogypsSet for every triangle. If contour
        /// data is null or contours are blocked, the map stays empty and the dirty flag is not set.
        /// </summary>
        public void SetIsogypsData(ConstrainedDelaunayTriangulation triangulation, IList<IsogypsData> isogypsDatas)
        {
            _isogypsData = isogypsDatas;
            _triangleToIsogypsDataDict.Clear();
            var triangles = GetTriangles(triangulation);
            UpdateIsogypsVisualisationData(triangulation, triangles);
        }

        public void SetForceShowEdges(bool value)
        {
            _isEdgeForceVisualisation = value;
        }

        /// <summary>
        /// The next GetBuffers call rebuilds this buffer from the current dictionaries.
        /// </summary>
        public void ResetData(BufferType bufferType)
        {
            _needToUpdateDict[bufferType] = true;
            _buffersDict[bufferType] = null;
        }

        /// <summary>
        /// Blocking stops future update passes only; data and buffers already built remain and are
        /// still returned.
        /// </summary>
        public void BlockData(BufferType bufferType, bool value)
        {
            _blockDictionary[bufferType] = value;
        }

        /// <summary>
        /// Reflects whether the captured view is still a valid Revit object.
        /// </summary>
        public bool IsValid()
        {
            return _view.IsValidObject;
        }

        /// <summary>
        /// Takes effect on the next triangle buffer rebuild, for example after ResetData for the
        /// triangle buffer type.
        /// </summary>
        public void SetTriangulationColor(Color color)
        {
            _triangulationColor = color;
        }
    }
}

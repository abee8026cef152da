/*
 * Holds one view's render data for a constrained Delaunay triangulation and turns it into
 * DirectContext3D buffers for three layers: mesh triangles, triangle edges and isogyps.
 * SetVisualisationData reads the triangles and edges, then updates dictionaries keyed by geometry:
 * it adds entries for new geometry, updates vertex indices on existing ones, drops entries that
 * are no longer present, and flags each layer for rebuild. GetBuffers rebuilds only the flagged
 * layers, splits their data into chunks and returns the buffers that exist. The vertex index map
 * must be rebuilt before triangles and edges are processed, so the order of steps in
 * SetVisualisationData matters. BlockData freezes a layer, and ResetData discards a built buffer.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using CGALDotNetGeometry.Numerics;
using CGALDotNetGeometry.Shapes;
using MeshProcessing.CGAL;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System;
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
        /// Chunk size passed to SplitData when the mesh and edge data are split into several
        /// buffers.
        /// </summary>
        private const int PointsCountPerSet = 50000;

        /// <summary>
        /// Surface vertex for each 2D triangulation point. The order in which this dictionary is
        /// enumerated sets the vertex index used by every mesh and edge primitive.
        /// </summary>
        private readonly Dictionary<Point2d, VertexPosition> _pointToVertexPositionDict = new Dictionary<Point2d, VertexPosition>();

        /// <summary>
        /// Copy of each vertex for edge drawing, carrying the edge colour. It receives the same
        /// keys as the surface dictionary and loses the same keys on removal.
        /// </summary>
        private readonly Dictionary<Point2d, VertexPositionColored> _pointToVertexPositionForEdgeDict = new Dictionary<Point2d, VertexPositionColored>();

        /// <summary>
        /// Point to index, rebuilt after each vertex update from the enumeration order of
        /// _pointToVertexPositionDict.
        /// </summary>
        private Dictionary<Point2d, int> _vertexToIndexDict = new Dictionary<Point2d, int>();

        private readonly Dictionary<Triangle2d, IndexTriangle> _triangleToIndexTriangleDict = new Dictionary<Triangle2d, IndexTriangle>();

        /// <summary>
        /// Keyed by the 3D triangle, so a change in any corner elevation produces a new key and a
        /// new IsogypsSet.
        /// </summary>
        private readonly Dictionary<Triangle3d, IsogypsSet> _triangleToIsogypsDataDict = new Dictionary<Triangle3d, IsogypsSet>();

        private Dictionary<TriangleEdge2, IndexLine> _trinagleEdgeToIndexLineDict = new Dictionary<TriangleEdge2, IndexLine>();

        private readonly View _view;

        private IList<IsogypsData> _isogypsData;

        private readonly Dictionary<BuiltInCategory, ColorWithTransparency> _categoryToColorDictionary;

        /// <summary>
        /// Dirty flag for each buffer type. UpdateBuffers rebuilds a buffer only while its flag is
        /// true, then clears the flag.
        /// </summary>
        private Dictionary<BufferType, bool> _needToUpdateDict;

        /// <summary>
        /// Built buffers. An entry stays null until its first rebuild and returns to null after
        /// ResetData.
        /// </summary>
        private Dictionary<BufferType, MultiCachedBuffer> _buffersDict;

        private IList<BuiltInCategory> _allIsogypsCategories = new List<BuiltInCategory>
        {
            BuiltInCategory.OST_Isolines,
            BuiltInCategory.OST_IsolinesAbove,
            BuiltInCategory.OST_IsolinesBelow,
            BuiltInCategory.OST_IsolinesIndexAbove,
            BuiltInCategory.OST_IsolinesIndexBelow,
            BuiltInCategory.OST_GeomFloor,
            BuiltInCategory.OST_IsolinesIndexMinor,
        };

        private bool _isEdgeForceVisualisation;

        /// <summary>
        /// When true for a buffer type, the matching Update…VisualisationData method returns at
        /// once and leaves that layer's dictionaries and dirty flag as they are.
        /// </summary>
        private Dictionary<BufferType, bool> _blockDictionary;
        private readonly IMainViewModelManager _mainViewModelManager;
        /// <summary>
        /// Only isogyps whose category is in this set are emitted. The set is filled once in the
        /// constructor.
        /// </summary>
        private readonly HashSet<BuiltInCategory> _visibleCategories;
        private Color _triangulationColor;

        public ViewVisualisationDataSet(View view, IList<IsogypsData> isogypsData)
        {
            _view = view;
            _isogypsData = isogypsData;
            // Colours and visibility for the isogyps categories are read from the view once here.
            // Later view changes reach edge colour and edge visibility only, because those two are
            // queried again each time.
            var categoryWithColor = GetCurrentCategoryWithColor(_view);
            _visibleCategories = categoryWithColor.Where(x => x.IsVisible).Select(s => s.Category).ToHashSet();
            _categoryToColorDictionary = categoryWithColor.ToDictionary(s => s.Category, s => s.Color);
            // Every buffer type starts dirty and unblocked with no buffer, so the first GetBuffers
            // call builds all layers that have data.
            _needToUpdateDict = Enum.GetValues(typeof(BufferType)).Cast<BufferType>().ToDictionary(s => s, s => true);
            _buffersDict = Enum.GetValues(typeof(BufferType)).Cast<BufferType>().ToDictionary(s => s, _ => (MultiCachedBuffer)null);
            _blockDictionary = Enum.GetValues(typeof(BufferType)).Cast<BufferType>().ToDictionary(s => s, s => false);
            _mainViewModelManager = IoCContainer.ResolveMain<IMainViewModelManager>();
            _triangulationColor = new Color(127, 127, 127);
            _isEdgeForceVisualisation = false;
        }

        private IList<CategoryWithColor> GetCurrentCategoryWithColor(View view)
        {
            return _allIsogypsCategories.Select(s => new CategoryWithColor(s, GetColorForCategory(s, view), IsVisibleCategory(s, view))).ToList();
        }

        private bool IsVisibleCategory(BuiltInCategory builtInCategory, View view)
        {
            // A category that the view cannot hide is treated as visible.
            if (!view.CanCategoryBeHidden(new ElementId(builtInCategory)))
            {
                return true;
            }
            return view.GetCategoryHidden(new ElementId(builtInCategory)) == false;
        }

        public void SetVisualisationData(ConstrainedDelaunayTriangulation triangulation)
        {
            // Step order matters. UpdateVerticesVisualisationData rebuilds _vertexToIndexDict, and
            // both the triangle and the edge updates look up every corner in that map, which
            // throws if a point is missing.
            var triangles = GetTriangles(triangulation);
            IList<TriangleEdge2> edges = GetTriangleEdges(triangles);
            UpdateVerticesVisualisationData(triangulation);
            UpdateTrianglesVisualisationData(triangles);
            UpdateEdgesVisualisationData(edges);
            UpdateIsogypsVisualisationData(triangulation, triangles);
        }

        private IList<TriangleEdge2> GetTriangleEdges(IList<Triangle2d> triangles)
        {
            // Each triangle gives three edges in fixed slots: A-B at 3i, A-C at 3i+1 and B-C at
            // 3i+2. For example, 2 triangles give 6 entries. An edge shared by two triangles
            // appears twice here.
            var triangleEdges = new TriangleEdge2[triangles.Count * 3];
            for (int i = 0; i < triangles.Count; i++)
            {
                var triangle = triangles[i];
                triangleEdges[3 * i] = new TriangleEdge2(triangle.A, triangle.B);
                triangleEdges[3 * i + 2] = new TriangleEdge2(triangle.B, triangle.C);
                triangleEdges[3 * i + 1] = new TriangleEdge2(triangle.A, triangle.C);
            }

            return triangleEdges;
        }

        private void UpdateEdgesVisualisationData(IList<TriangleEdge2> triangleEdges)
        {
            if (_blockDictionary[BufferType.Edge]) { return; }
            // The set removes duplicate edges, so each distinct edge gets exactly one IndexLine.
            var triangleEdge2HashSet = new HashSet<TriangleEdge2>(triangleEdges);
            foreach (var triangleEdge in triangleEdge2HashSet)
            {
                var pointsAreFound = _trinagleEdgeToIndexLineDict.TryGetValue(triangleEdge, out var foundIndexLine);
                // New edges start as (0,0). The real indices are written into this same object
                // below, and that object is the one held in the dictionary.
                var indexLine = pointsAreFound ? foundIndexLine : new IndexLine(0, 0);
                if (!pointsAreFound)
                {
                    // не найден, нужно добавить
                    _trinagleEdgeToIndexLineDict.Add(triangleEdge, indexLine);
                }

                var firstIndex = _vertexToIndexDict[triangleEdge.FirstPoint];
                if (indexLine.Index0 != firstIndex)
                {
                    indexLine.Index0 = firstIndex;
                }

                var secondIndex = _vertexToIndexDict[triangleEdge.SecondPoint];
                if (indexLine.Index1 != secondIndex)
                {
                    indexLine.Index1 = secondIndex;
                }
            }

            // Edges that are no longer produced by the triangulation are dropped, so stale lines
            // are not drawn.
            var keysToDeleteFromArray = _trinagleEdgeToIndexLineDict.Select(s => s.Key).Where(x => !triangleEdge2HashSet.Contains(x)).ToList();
            foreach (var triangleEdge in keysToDeleteFromArray)
            {
                _trinagleEdgeToIndexLineDict.Remove(triangleEdge);
            }

            _needToUpdateDict[BufferType.Edge] = true;
        }

        private IList<Triangle2d> GetTriangles(ConstrainedDelaunayTriangulation triangulation)
        {
            // The array is sized to the triangulation's triangle count, and GetTriangles fills it
            // up to that count.
            var triangles = new Triangle2d[triangulation.CDT.TriangleCount];
            triangulation.CDT.GetTriangles(triangles, triangulation.CDT.TriangleCount);

            return triangles;
        }

        private void UpdateVerticesVisualisationData(ConstrainedDelaunayTriangulation triangulation)
        {
            var vertices = new TriVertex2[triangulation.CDT.VertexCount];
            triangulation.CDT.GetVertices(vertices, triangulation.CDT.VertexCount);
            var edgeColor = GetEdgeColor();
            // The points present now. It is used after the loop to find and remove vertices that
            // have disappeared.
            var verticesHashSet = vertices.Select(s => s.Point).ToHashSet();
            foreach (var vertex in vertices)
            {
                var position = new XYZ(vertex.Point.x, vertex.Point.y, triangulation.GetElevation(vertex.Point));
                var vertexPosition = new VertexPosition(XYZ.Zero);
                var baseVertexColor = new VertexPositionColored(new XYZ(0, 0, 0), edgeColor);
                // Existing entries keep their object and only get a new position. Only points not
                // seen before get a new vertex.
                if (!_pointToVertexPositionDict.ContainsKey(vertex.Point))
                {
                    _pointToVertexPositionDict.Add(vertex.Point, vertexPosition);
                }

                _pointToVertexPositionDict[vertex.Point].Position = position;
                if (!_pointToVertexPositionForEdgeDict.ContainsKey(vertex.Point))
                {
                    _pointToVertexPositionForEdgeDict.Add(vertex.Point, baseVertexColor);
                }

                // Edge vertices sit 0.001 above the surface vertex at the same point, so the edge
                // lines lie just over the mesh.
                _pointToVertexPositionForEdgeDict[vertex.Point].Position = new XYZ(vertex.Point.x, vertex.Point.y, triangulation.GetElevation(vertex.Point) + 0.001);
            }

            var keysToDeleteFromArray = _pointToVertexPositionDict.Where(x => !verticesHashSet.Contains(x.Key)).Select(x => x.Key).ToList();
            foreach (var key in keysToDeleteFromArray)
            {
                _pointToVertexPositionDict.Remove(key);
                // The edge vertex is removed with the surface vertex, so both dictionaries keep
                // the same key set.
                _pointToVertexPositionForEdgeDict.Remove(key);
            }

            // Indices run 0, 1, 2… in the enumeration order of the surface dictionary. That is the
            // same order GetTrianglesVisualisationData uses to list the vertices, so index i
            // points at the i-th vertex sent to the buffer.
            _vertexToIndexDict = _pointToVertexPositionDict.Select(s => s.Key).Select((s, index) => (s, index)).ToDictionary(s => s.s, s => s.index);
        }

        private ColorWithTransparency GetEdgeColor()
        {
            // TopoSurface and any unhandled type use the road surface category colour. SheetPile
            // uses the floor geometry colour.
            var topoType = _mainViewModelManager.GetCurrentTopoElementType();
            if (topoType == TopoElemType.TopoSurface)
            {
                return GetColorForCategory(BuiltInCategory.OST_RoadSurface, _view);
            }

            if (topoType == TopoElemType.SheetPile)
            {
                return GetColorForCategory(BuiltInCategory.OST_GeomFloor, _view);
            }

            return GetColorForCategory(BuiltInCategory.OST_RoadSurface, _view);
        }

        private ColorWithTransparency GetColorForCategory(BuiltInCategory builtInCategory, View view)
        {
            // A valid projection line colour set as a view override wins. Otherwise the colour
            // falls back to the category line colour from the document settings.
            var overrideColor = GetOvverideColor(builtInCategory, view);
            overrideColor ??= GetCategoryColor(builtInCategory, view);
            return overrideColor;
        }

        private ColorWithTransparency GetCategoryColor(BuiltInCategory builtInCategory, View view)
        {
            var color = view.Document.Settings.Categories[builtInCategory].LineColor;
            // The colour channels are copied with a transparency of 0.
            var colorWithT = new ColorWithTransparency((uint)color.Red, (uint)color.Green, (uint)color.Blue, 0);
            return colorWithT;
        }

        private ColorWithTransparency GetOvverideColor(BuiltInCategory builtInCategory, View view)
        {
            // Returns null at the first check that fails: overrides not allowed, category not
            // overridable, no override settings, or an invalid colour. Null makes the caller fall
            // back to the category colour.
            var areCategoriesOverrridable = view.AreGraphicsOverridesAllowed();
            if (!areCategoriesOverrridable)
            {
                return null;
            }
            var categoryId = new ElementId(builtInCategory);
            var isCategoryOverridable = view.IsCategoryOverridable(categoryId);
            if (!isCategoryOverridable)
            {
                return null;
            }
            var overrideGraphicSettings = view.GetCategoryOverrides(categoryId);
            if (overrideGraphicSettings == null)
            {
                return null;
            }
            var color = overrideGraphicSettings.ProjectionLineColor;
            if (!color.IsValid)
            {
                return null;
            }
            var colorWithT = new ColorWithTransparency((uint)color.Red, (uint)color.Green, (uint)color.Blue, 0);
            return colorWithT;
        }

        private void UpdateTrianglesVisualisationData(IList<Triangle2d> triangles)
        {
            if (_blockDictionary[BufferType.Mesh]) { return; }
            foreach (var triangle in triangles)
            {
                // An existing triangle keeps its IndexTriangle, and only its corner indices are
                // refreshed. The refresh is needed because removed vertices shift the indices in
                // _vertexToIndexDict.
                var pointsAreFound = _triangleToIndexTriangleDict.TryGetValue(triangle, out var foundIndexTriangle);
                var indexTriangle = pointsAreFound ? foundIndexTriangle : new IndexTriangle(0, 0, 0);
                if (!pointsAreFound)
                {
                    _triangleToIndexTriangleDict.Add(triangle, indexTriangle);
                }

                if (indexTriangle.Index0 != _vertexToIndexDict[triangle.A])
                {
                    indexTriangle.Index0 = _vertexToIndexDict[triangle.A];
                }

                if (indexTriangle.Index1 != _vertexToIndexDict[triangle.B])
                {
                    indexTriangle.Index1 = _vertexToIndexDict[triangle.B];
                }

                if (indexTriangle.Index2 != _vertexToIndexDict[triangle.C])
                {
                    indexTriangle.Index2 = _vertexToIndexDict[triangle.C];
                }
            }

            // Triangles absent from the current triangulation are removed from the mesh.
            var trianglesHashSet = triangles.ToHashSet();
            var keysToDeleteFromArray = _triangleToIndexTriangleDict.Select(s => s.Key).Where(x => !trianglesHashSet.Contains(x)).ToList();
            foreach (var triangle in keysToDeleteFromArray)
            {
                _triangleToIndexTriangleDict.Remove(triangle);
            }

            _needToUpdateDict[BufferType.Mesh] = true;
        }

        private void UpdateIsogypsVisualisationData(ConstrainedDelaunayTriangulation triangulation, IList<Triangle2d> triangles)
        {
            // With no isogyps data the layer is left alone and not flagged, so its buffer stays as
            // it was or stays null.
            if (_isogypsData == null) { return; }
            if (_blockDictionary[BufferType.Isogyps]) { return; }
            // The 3D triangles reuse the 2D corners and take their z from the triangulation's
            // elevation at each corner.
            var triangles3d = new Triangle3d[triangulation.CDT.TriangleCount];
            for (int i = 0; i < triangles.Count; i++)
            {
                var triangle = triangles[i];
                Point3d a = new Point3d(triangle.A.x, triangle.A.y, triangulation.GetElevation(triangle.A));
                Point3d b = new Point3d(triangle.B.x, triangle.B.y, triangulation.GetElevation(triangle.B));
                Point3d c = new Point3d(triangle.C.x, triangle.C.y, triangulation.GetElevation(triangle.C));
                var triangle3d = new Triangle3d(a, b, c);
                triangles3d[i] = triangle3d;
            }
            foreach (var triangle in triangles3d)
            {
                // An IsogypsSet is computed only for triangles not already present. Unchanged
                // triangles keep their earlier sets, even after _isogypsData has been replaced,
                // unless the dictionary has first been cleared.
                if (!_triangleToIsogypsDataDict.ContainsKey(triangle))
                {
                    _triangleToIsogypsDataDict.Add(triangle, new IsogypsSet(triangle, _isogypsData, _categoryToColorDictionary));
                }
            }
            var trianglesHashSet = triangles3d.ToHashSet();
            var keysToDeleteFromArray = _triangleToIsogypsDataDict.Select(s => s.Key).Where(x => !trianglesHashSet.Contains(x)).ToList();
            foreach (var triangle in keysToDeleteFromArray)
            {
                _triangleToIsogypsDataDict.Remove(triangle);
            }
            _needToUpdateDict[BufferType.Isogyps] = true;
        }

        public void Clear()
        {
            _pointToVertexPositionDict?.Clear();
            _pointToVertexPositionForEdgeDict?.Clear();
            _vertexToIndexDict?.Clear();
            _triangleToIndexTriangleDict?.Clear();
            _triangleToIsogypsDataDict?.Clear();
            // This clears the list object given to the constructor or to SetIsogypsData. Buffers,
            // dirty flags and block flags are left unchanged here.
            _isogypsData?.Clear(); // clear old data
            _categoryToColorDictionary?.Clear();
            _trinagleEdgeToIndexLineDict?.Clear();
        }

        private VisualisationData GetTrianglesVisualisationData()
        {
            // Vertices are listed in the same enumeration order that produced _vertexToIndexDict,
            // so the triangle indices line up with this list.
            var vertices = _pointToVertexPositionDict.Select(s => s.Value).Cast<Vertex>().ToList();
            var trianglesPrimitives = _triangleToIndexTriangleDict.Select(s => s.Value).Cast<IndexPrimitive>().ToList();
            return new VisualisationData(vertices, trianglesPrimitives);
        }

        private VisualisationData GetEdgeVisualisationData()
        {
            var vertices = _pointToVertexPositionForEdgeDict.Select(s => s.Value).Cast<Vertex>().ToList();
            var trianglesPrimitives = _trinagleEdgeToIndexLineDict.Select(s => s.Value).Cast<IndexPrimitive>().ToList();
            return new VisualisationData(vertices, trianglesPrimitives);
        }

        public IList<VisualisationData> GetIsogypsDataForVisualisation()
        {
            // Chunks hold 50000 vertices and half as many lines. This relies on each isogyp
            // contributing exactly two vertices and one line.
            int numberOfVertices = 50000;
            int numberOfIndexes = numberOfVertices / 2;
            var isogypses = _triangleToIsogypsDataDict.Select(s => s.Value).ToList();
            var isogypses2 = isogypses.SelectMany(s => s.Isogypes).Where(x => _visibleCategories.Contains(x.Category)).ToList();
            List<VertexPositionColored> vertices = isogypses2.SelectMany(s => s.Vertices).ToList();
            var indexes = isogypses2.Select(s => s.Index).ToList();
            // A remainder adds one partial chunk. For example, 120000 vertices give 120000 / 50000
            // = 2 full chunks plus a remainder of 20000, so 3 chunks. Zero vertices give no chunks
            // and an empty array.
            var setsOfIsogypsData = vertices.Count % numberOfVertices != 0;
            int countOfDataGroups = vertices.Count / numberOfVertices;
            if (setsOfIsogypsData)
            {
                countOfDataGroups++;
            }
            var visualisationData = new VisualisationData[countOfDataGroups];
            for (int i = 0; i < countOfDataGroups; i++)
            {
                // Кол-во вершин в данном датасете
                int countOfVerticesInData = i == (countOfDataGroups - 1) ? vertices.Count - i * numberOfVertices : numberOfVertices;
                var verticesInData = vertices.GetRange(i * numberOfVertices, countOfVerticesInData);
                // Кол-во линий (или полигонов) в данном датасете
                int countOfIndexes = i == (countOfDataGroups - 1) ? (vertices.Count - i * numberOfVertices) / 2 : numberOfIndexes;
                var indexes2 = indexes.GetRange(i * numberOfIndexes, countOfIndexes);
                for (int j = 0; j < indexes2.Count; j++)
                {
                    var index = indexes2[j];
                    // Indices are rewritten to be local to the chunk: the j-th line uses vertices
                    // 2j and 2j+1 of verticesInData. These IndexLine objects are shared with the
                    // stored isogyps, so each call rewrites them.
                    if (index.Index0 != 2 * j)
                    {
                        index.Index0 = 2 * j;
                    }

                    if (index.Index1 != 2 * j + 1)
                    {
                        index.Index1 = 2 * j + 1;
                    }
                }
                visualisationData[i] = new VisualisationData(verticesInData.Cast<Vertex>().ToList(), indexes2.Cast<IndexPrimitive>().ToList());
            }

            return visualisationData;
        }

        public IList<MultiCachedBuffer> GetBuffers()
        {
            // Only layers flagged dirty are rebuilt before the current buffers are collected.
            UpdateBuffers();
            var buffers = new List<MultiCachedBuffer>();
            buffers.Add(GetTrianglesBuffer());
            buffers.Add(GetEdgeBuffer());
            buffers.Add(GetIsogypsBuffer());
            // Buffers that were never built, have been reset, or are edges hidden in the view are
            // left out, so the list can hold from zero to three buffers.
            return buffers.Where(x => x is not null).ToList();
        }

        private MultiCachedBuffer GetIsogypsBuffer()
        {
            return _buffersDict[BufferType.Isogyps];
        }

        private MultiCachedBuffer GetEdgeBuffer()
        {
            // Edges are shown when their category is visible for the current element type, or when
            // SetForceShowEdges(true) was called.
            if (!GetAreEdgesVisible() && _isEdgeForceVisualisation == false)
            {
                return null;
            }
            return _buffersDict[BufferType.Edge];
        }

        private bool GetAreEdgesVisible()
        {
            var topoType = _mainViewModelManager.GetCurrentTopoElementType();
            if (topoType == TopoElemType.TopoSurface)
            {
                // For TopoSurface the road edge surface category controls edges. For SheetPile the
                // floor geometry category does. Any other type hides edges unless they are forced
                // on.
                return _view.GetCategoryHidden(new ElementId((BuiltInCategory.OST_RoadEdgeSurface))) == false;
            }

            if (topoType == TopoElemType.SheetPile)
            {
                return _view.GetCategoryHidden(new ElementId(BuiltInCategory.OST_GeomFloor)) == false;
            }

            return false;
        }

        private MultiCachedBuffer GetTrianglesBuffer()
        {
            return _buffersDict[BufferType.Mesh];
        }

        private void UpdateBuffers()
        {
            // Each flag is cleared only after its buffer has been rebuilt, so a later GetBuffers
            // call reuses the cached buffer until an update flags the layer again.
            if (_needToUpdateDict[BufferType.Mesh])
            {
                UpdateTrianglesBuffer();
                _needToUpdateDict[BufferType.Mesh] = false;
            }
            if (_needToUpdateDict[BufferType.Edge])
            {
                UpdateEdgeBuffer();
                _needToUpdateDict[BufferType.Edge] = false;
            }

            if (_needToUpdateDict[BufferType.Isogyps])
            {
                UpdateIsogypsBuffer();
                _needToUpdateDict[BufferType.Isogyps] = false;
            }
        }

        private void UpdateIsogypsBuffer()
        {
            var visualisationData = GetIsogypsDataForVisualisation();
            // The isogyps data is already chunked by GetIsogypsDataForVisualisation, so it is not
            // passed through SplitData.
            _buffersDict[BufferType.Isogyps] = new MultiCachedBuffer(visualisationData, false);
        }

        private void UpdateEdgeBuffer()
        {
            var splittedData = GetEdgeVisualisationData().SplitData(PointsCountPerSet);
            _buffersDict[BufferType.Edge] = new MultiCachedBuffer(splittedData, false);
        }

        private void UpdateTrianglesBuffer()
        {
            var splittedData = GetTrianglesVisualisationData().SplitData(PointsCountPerSet);
            // The mesh buffer is the only one built with _triangulationColor and the extra 0.3
            // argument. A later SetTriangulationColor takes effect only when the mesh buffer is
            // rebuilt.
            _buffersDict[BufferType.Mesh] = new MultiCachedBuffer(splittedData, true, _triangulationColor, 0.3);
        }

        public void SetIsogypsData(ConstrainedDelaunayTriangulation triangulation, IList<IsogypsData> isogypsDatas)
        {
            _isogypsData = isogypsDatas;
            // Clearing first forces an IsogypsSet to be rebuilt for every triangle from the new
            // data. Without it, the triangles already present would keep sets built from the old
            // data.
            _triangleToIsogypsDataDict.Clear();
            var triangles = GetTriangles(triangulation);
            UpdateIsogypsVisualisationData(triangulation, triangles);
        }

        public void SetForceShowEdges(bool value)
        {
            _isEdgeForceVisualisation = value;
        }

        public void ResetData(BufferType bufferType)
        {
            _needToUpdateDict[bufferType] = true;
            // Dropping the buffer and flagging the type makes the next GetBuffers rebuild it from
            // the current dictionaries.
            _buffersDict[bufferType] = null;
        }

        public void BlockData(BufferType bufferType, bool value)
        {
            _blockDictionary[bufferType] = value;
        }

        public bool IsValid()
        {
            // This becomes false once the Revit view is deleted or otherwise no longer valid.
            return _view.IsValidObject;
        }

        public void SetTriangulationColor(Color color)
        {
            _triangulationColor = color;
        }
    }
}

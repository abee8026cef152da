/*
 * Produces a new topography surface from an existing one and picks the method by host version.
 * From 2024 on, a surface is rebuilt from the source's points and points are added where borders
 * intersect. The caller is then told to start the splitter when shortcuts exist and the border
 * points differ from the source. Below 2024, or when the version is unknown, the surface is copied
 * from its mesh without degenerate triangles, and the result always reports success.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.TopoBorderPointsComparerNS;
using InsertCivilData.Entities.TopoExploderNS.TopoBordersModifierNS;
using InsertCivilData.Entities.TopoExploderNS.TopoSplitterNS.ShortcutManagerNS;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using InsertCivilData.Entities.VersionCheckerNS;
using System.Linq;

namespace InsertCivilData.Entities.TopoExploderNS
{
    internal class ComplexTopoExploder : ITopoExploder
    {
        private readonly ITopoBordersModifier _topoBordersModifier;
        private readonly IShortcutManager _shortcutManager;
        private readonly ITopoBorderPointsComparer _topoBorderPointsComparer;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        private readonly IVersionChecker _versionChecker;
        /// <summary>
        /// InitVariables sets this at the start of the 2024 path and CreateEditableTopo reads it,
        /// so that call order must be kept.
        /// </summary>
        private Document _doc;

        public ComplexTopoExploder(ITopoBordersModifier topoBordersModifier, IShortcutManager shortcutManager,
            ITopoBorderPointsComparer topoBorderPointsComparer, IRTreeXYZComparer rTreeXyzComparer,
            IVersionChecker versionChecker)
        {
            _topoBordersModifier = topoBordersModifier;
            _shortcutManager = shortcutManager;
            _topoBorderPointsComparer = topoBorderPointsComparer;
            _rTreeXyzComparer = rTreeXyzComparer;
            _versionChecker = versionChecker;
        }

        public ViewResult Explode(TopographySurface topo, out TopographySurface resultTopo)
        {
            var version = _versionChecker.GetVersion();
            return !IsUnder2024(version)
                ? Explode2024(topo, out resultTopo)
                : Explode2023(topo, out resultTopo);
        }

        private ViewResult Explode2024(TopographySurface topo, out TopographySurface resultTopo)
        {
            InitVariables(topo);
            var editableTopo = CreateEditableTopo(topo);
            resultTopo = AddPointsOnBorderInterscetions(editableTopo, topo);
            return CheckIsSplitNeeded(resultTopo, topo);
        }

        private ViewResult Explode2023(TopographySurface topo, out TopographySurface resultTopo)
        {
            resultTopo = CopyTopo(topo);
            return ViewResult.Succeed;
        }

        private bool IsUnder2024(int? version)
        {
            // Example: null or 2023 gives true and takes the mesh copy path; 2024 or 2025 gives
            // false.
            return !version.HasValue || version.Value < 2024;
        }

        private TopographySurface CopyTopo(TopographySurface topo)
        {
            var mesh = GetMesh(topo);
            return CreateFromMesh(topo.Document, mesh);
        }

        private TopographySurface CreateFromMesh(Document document, Mesh mesh)
        {
            var vertices = mesh.Vertices;
            // Facets keep the mesh's own vertex indices, so the full vertex list is passed even
            // when some triangles are dropped; their vertices simply stay in the list.
            var facets = GetFacets(mesh);
            return TopographySurface.Create(document, vertices, facets);
        }

        private IList<PolymeshFacet> GetFacets(Mesh mesh)
        {
            return Enumerable.Range(0, mesh.NumTriangles)
                .Select(mesh.get_Triangle)
                .Select(GetPolymeshFacet)
                .Where(x => x != null)
                .ToList();
        }

        private PolymeshFacet GetPolymeshFacet(MeshTriangle meshTriangle)
        {
            var points = Enumerable.Range(0, 3)
                .Select(meshTriangle.get_Vertex)
                .ToList();
            // A triangle whose vertices collapse to fewer than three distinct points within 1e-05
            // has no area. It yields null, and GetFacets filters it out.
            if (_rTreeXyzComparer.InitialiseAndDistinct(points, 1e-05, true).Count != 3)
            {
                return null;
            }

            return new PolymeshFacet((int)meshTriangle.get_Index(0), (int)meshTriangle.get_Index(1),
                (int)meshTriangle.get_Index(2));
        }

        private Mesh GetMesh(TopographySurface topo)
        {
            // Takes the first mesh in the surface's default geometry, or null if there is none.
            return topo.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh) as Mesh;
        }

        private ViewResult CheckIsSplitNeeded(TopographySurface newTopo, TopographySurface iniTopo)
        {
            return !IsSplitNeededAndPossible(newTopo, iniTopo)
                ? ViewResult.Succeed
                : ViewResult.CloseAndStartTopoSplitter;
        }

        private bool IsSplitNeededAndPossible(TopographySurface newTopo, TopographySurface iniTopo)
        {
            // When the new surface's border points match the source, Succeed is returned even if
            // shortcuts exist.
            return DoShortcutsExist() && !AreBoundaryPointsTheSame(newTopo, iniTopo);
        }

        private bool AreBoundaryPointsTheSame(TopographySurface newTopo, TopographySurface iniTopo)
        {
            return _topoBorderPointsComparer.AreTopoBorderPointsSame(newTopo, iniTopo);
        }

        private bool DoShortcutsExist()
        {
            return _shortcutManager.DoShortcutsExist();
        }

        private void InitVariables(TopographySurface topo)
        {
            _doc = topo.Document;
        }

        private TopographySurface CreateEditableTopo(TopographySurface topo)
        {
            var editableTopo = TopographySurface.Create(_doc, topo.GetPoints());
            // Regenerate brings the document up to date so the new element's geometry is available
            // to the border modifier.
            _doc.Regenerate();
            return editableTopo;
        }

        private TopographySurface AddPointsOnBorderInterscetions(TopographySurface editableTopo,
            TopographySurface topo)
        {
            // The modifier receives both the editable copy and the source surface, and the surface
            // it returns becomes resultTopo.
            return _topoBordersModifier.AddPointsOnIntersection(editableTopo, topo);
        }
    }
}

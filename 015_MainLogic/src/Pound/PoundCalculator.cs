/*
 * Finds puddle regions on a topography surface. CalculatePound, the only public method, must run
 * first: it fills the mesh, hull-line and triangle fields that GetDistance, StartPuddleFilling and
 * PoundData read. It draws the convex hull of the boundary points as model lines and passes the
 * locally lowest triangles to StartPuddleFilling. That method orders the candidates, grows a
 * PoundData from each remaining anchor, and removes filled triangles from the candidates. It then
 * calls DrowTriangle on the anchors and filled triangles and stores triangle groups in _puddles.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using g3;
using g3.comp_geom;
using g3.math;
using g3.mesh;
using MainLogic.GeometryConversion;
using MainLogic.Pound;
using PluginLib.Creators;
using PluginLib.Extensions;
using PluginLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Line = Autodesk.Revit.DB.Line;

namespace MainLogic.Pound
{
    public class PoundCalculator
    {
        private readonly Document _document;
        private readonly TopographySurface _topography;
        private List<List<TriangleData>> _puddles;
        private Autodesk.Revit.DB.Mesh _revitMesh;
        private DMesh3 _dMesh;
        private List<Line> _polygon;
        private List<TriangleData> _worldTriangles;
        private List<TriangleData> _topTriangles;

        public PoundCalculator(TopographySurface topography)
        {
            this._topography = topography;
            this._document = this._topography.Document;
        }

        /// <summary>
        /// Projects the point from t.Min.UpTo(0.0) onto every hull line and returns the largest of
        /// those distances, its distance to the farthest hull edge.
        /// </summary>
        private double GetDistance(TriangleData t)
        {
            XYZ point = t.Min.UpTo(0.0);
            return this._polygon.Select<Line, double>((Func<Line, double>)(l => l.Project(point).Distance)).Max<double>();
        }

        private List<Line> GetPolygonRectangle()
        {
            List<Line> result = new List<Line>();
            ConvexHull2 convexHull2 = new ConvexHull2(this._topography.GetBoundaryPoints().Select<XYZ, Vector2d>((Func<XYZ, Vector2d>)(xyz => xyz.ToVector2D())).ToList<Vector2d>(), 0.001, QueryNumberType.QT_INT64);
            for (int index = 0; index < convexHull2.GetHullPolygon().VertexCount; ++index)
            {
                XYZ xyz1 = convexHull2.GetHullPolygon().Vertices[index].ToXYZ();
                XYZ xyz2 = convexHull2.GetHullPolygon().Vertices[index == convexHull2.GetHullPolygon().VertexCount - 1 ? 0 : index + 1].ToXYZ();
                result.Add(Line.CreateBound(xyz1, xyz2));
            }
            return result;
        }

        private List<List<TriangleData>> StartPuddleFilling(List<TriangleData> triangles)
        {
            // The second OrderBy becomes the main key, and because LINQ sorting is stable, the
            // distance order only breaks ties. Triangles whose normal is not parallel to Z come
            // first, each part by highest Max.Z, then by distance.
            List<TriangleData> list1 = triangles.OrderBy<TriangleData, object>((Func<TriangleData, object>)(t => (object)this.GetDistance(t))).OrderBy<TriangleData, bool>((Func<TriangleData, bool>)(t => t.Normal.IsParallel(XYZ.BasisZ))).ThenByDescending<TriangleData, double>((Func<TriangleData, double>)(t => t.Max.Z)).ToList<TriangleData>();
            int num1 = list1.Count * 3;
            List<PoundData> list2 = new List<PoundData>();
            while (list1.Count > 0 && num1 > 0)
            {
                TriangleData anchor = list1.PopAtStart<TriangleData>();
                anchor.DrowTriangle();
                PoundData poundData = new PoundData(anchor, this._dMesh, this._worldTriangles);
                poundData.Fill();
                // Filled triangles leave the candidate list, so none of them becomes a later
                // anchor.
                this.RemoveFilledTriangles(poundData, list1);
                list2.Add(poundData);
                ++num1;
            }
            // The returned groups are built from the input candidates, keyed by the string of
            // their rounded Min point, not from the filled pounds.
            List<List<TriangleData>> list3 = triangles.GroupBy<TriangleData, string>((Func<TriangleData, string>)(t => t.Min.Round(10).ToString())).Select<IGrouping<string, TriangleData>, List<TriangleData>>((Func<IGrouping<string, TriangleData>, List<TriangleData>>)(g => g.ToList<TriangleData>())).ToList<List<TriangleData>>();
            foreach (PoundData poundData in list2)
            {
                foreach (TriangleData triangle in poundData.GetTriangles())
                    triangle.DrowTriangle();
            }
            return list3;
        }

        private void RemoveFilledTriangles(PoundData newPound, List<TriangleData> worldTriangles)
        {
            // List.Remove drops the first equal entry and ignores triangles already absent.
            foreach (TriangleData triangle in newPound.GetTriangles())
                worldTriangles.Remove(triangle);
        }

        private void CreateTheBane()
        {
            foreach (TriangleData triangle in this._worldTriangles)
            {
                CurveCreator.CreateModelLine((Autodesk.Revit.DB.Curve)triangle.Centroid.CreateLineFromPoint(triangle.Normal, 25.0, false), (Document)null, (SketchPlane)null);
                for (int index = 0; index < triangle.Points.Count; ++index)
                {
                    XYZ point1 = triangle.Points[index];
                    XYZ point2 = triangle.Points[index == triangle.Points.Count - 1 ? 0 : index + 1];
                    CurveCreator.CreateModelLine((Autodesk.Revit.DB.Curve)Line.CreateBound(point1, point2), (Document)null, (SketchPlane)null);
                }
            }
        }

        private List<TriangleData> FiltrationTriangles()
        {
            return new List<TriangleData>();
        }

        public void CalculatePound()
        {
            this._revitMesh = global::a.ap<Autodesk.Revit.DB.Mesh>(this._topography.GetAllMeshes((View)null, false));
            this._dMesh = MeshHelper.ToMesh(this._revitMesh);
            this._polygon = this.GetPolygonRectangle();
            this._worldTriangles = this._dMesh.GetTriangles();
            Log.Debug((object)this._polygon.Select<Line, ElementId>((Func<Line, ElementId>)(l => CurveCreator.CreateModelLine((Autodesk.Revit.DB.Curve)l, (Document)null, (SketchPlane)null).Id)), string.Empty);
            // Every triangle, highest Max.Z first.
            this._topTriangles = this._worldTriangles.OrderByDescending<TriangleData, double>((Func<TriangleData, double>)(t => t.Max.Z)).ToList<TriangleData>();
            // Candidates are only triangles for which IsLocalMin against the full world list
            // returns true.
            this._puddles = this.StartPuddleFilling(this._worldTriangles.Where<TriangleData>((Func<TriangleData, bool>)(x => x.IsLocalMin(this._worldTriangles))).ToList<TriangleData>());
        }
    }
}

/*
 * Sorts an element's faces by which way they point. Each query reads the element's geometry with
 * the given Options and applies the transform. GetFaces then flattens the nested geometry into
 * faces, and a face is kept when its normal at parameter (0,0) points up, down or neither, with a
 * 1e-5 threshold on the vertical part. Top and bottom queries on a topography surface skip this
 * sorting and return the separate converter's faces unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeZa.GeometryTools.FaceAnalyserNS;
using Autodesk.Revit.DB;
using TopoSurface = Autodesk.Revit.DB.Architecture.TopographySurface;

internal sealed class FaceAnalyser : IFaceAnalyser
{
    public IList<Face> GetBottomFaces(Element x, Options y, Transform z)
    {
        // A topography surface gets every converted face unfiltered, so its top and bottom lists
        // are the same.
        if (x is TopoSurface j)
        {
            return GetTopoFaces(j, y, z);
        }

        return GetElementBottomFaces(x, y, z);
    }

    private IList<Face> GetTopoFaces(TopoSurface x, Options y, Transform t)
    {
        return NordeZa.TopographyTools.TopoAnalyseTools.TopoToFacesConverter.Convert(x, y, t);
    }

    private IList<Face> GetElementBottomFaces(Element x, Options y, Transform t)
    {
        IEnumerable<GeometryObject> geometry = x.get_Geometry(y).GetTransformed(t);
        Func<GeometryObject, IEnumerable<Face>> getFaces = GetFaces;
        IEnumerable<Face> faces = geometry.SelectMany(getFaces);
        Func<Face, bool> isBottomFace = IsBottomFace;
        IEnumerable<Face> bottomFaces = faces.Where(isBottomFace);
        IList<Face> result = bottomFaces.ToList();
        return result;
    }

    private bool IsBottomFace(Face x)
    {
        // True when the normal's downward part exceeds 1e-5: a normal of (0, 0.6, -0.8) gives 0.8
        // and counts, while a vertical face gives 0 and does not. Only the normal at UV (0,0) is
        // read, so a curved face is judged at that one point.
        return x.ComputeNormal(UV.Zero).DotProduct(XYZ.BasisZ.Negate()) > 1e-05;
    }

    private IEnumerable<Face> GetFaces(GeometryObject x)
    {
        // Recurses through nested elements and instances. Other geometry, such as curves or
        // meshes, yields no faces.
        if (x is Face y)
        {
            return new List<Face> {y};
        }
        if (x is GeometryElement j)
        {
            return j.SelectMany(GetFaces);
        }
        if (x is GeometryInstance k)
        {
            return k.GetInstanceGeometry().SelectMany(GetFaces);
        }
        if (x is Solid s)
        {
            return s.Faces.Cast<Face>();
        }
        return new List<Face>();
    }

    public IList<Face> GetTopFaces(Element x, Options y, Transform z)
    {
        if (x is TopoSurface j)
        {
            return GetTopoFaces(j, y, z);
        }

        return GetElementTopFaces(x, y, z);
    }

    private IList<Face> GetElementTopFaces(Element x, Options y, Transform t)
    {
        IEnumerable<GeometryObject> geometry = x.get_Geometry(y).GetTransformed(t);
        Func<GeometryObject, IEnumerable<Face>> getFaces = GetFaces;
        IEnumerable<Face> faces = geometry.SelectMany(getFaces);
        Func<Face, bool> isTopFace = IsTopFace;
        IEnumerable<Face> topFaces = faces.Where(isTopFace);
        IList<Face> result = topFaces.ToList();
        return result;
    }

    private bool IsTopFace(Face x)
    {
        return x.ComputeNormal(UV.Zero).DotProduct(XYZ.BasisZ) > 1e-05;
    }

    public IList<Face> GetSideFaces(Element x, Options y, Transform z)
    {
        return GetElementSideFaces(x, y, z);
    }

    /// <summary>
    /// There is no topography branch here, so a topography surface takes the general path. A side
    /// face has a normal z part between -1e-5 and 1e-5, so an ordinary element's faces split across
    /// the top, bottom and side lists with none in two.
    /// </summary>
    private IList<Face> GetElementSideFaces(Element x, Options y, Transform z)
    {
        IEnumerable<GeometryObject> geometry = x.get_Geometry(y).GetTransformed(z);
        Func<GeometryObject, IEnumerable<Face>> getFaces = GetFaces;
        IEnumerable<Face> faces = geometry.SelectMany(getFaces);
        Func<Face, bool> isNotTopFace = IsNotTopFace;
        IEnumerable<Face> notTopFaces = faces.Where(isNotTopFace);
        Func<Face, bool> isNotBottomFace = IsNotBottomFace;
        IEnumerable<Face> sideFaces = notTopFaces.Where(isNotBottomFace);
        IList<Face> result = sideFaces.ToList();
        return result;
    }

    private bool IsNotTopFace(Face x)
    {
        return !IsTopFace(x);
    }

    private bool IsNotBottomFace(Face x)
    {
        return !IsBottomFace(x);
    }
}

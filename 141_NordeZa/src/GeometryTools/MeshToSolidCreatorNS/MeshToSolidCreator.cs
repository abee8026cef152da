/*
 * Turns a Revit Mesh into Solids by making one TessellatedFace per triangle and passing faces to
 * GeometryCreationTools.GeometryObjectFromFaces. In list mode each face is built on its own; in
 * single mode faces are built in chunks of at most MaxFacesCount. In both modes only results that
 * are Solids are kept. Before building, GetFaces drops triangles with coinciding corners and faces
 * that do not build into a Solid on their own.
 */
using System.Collections.Generic;
using System.Linq;
using NordeZa.InnerToolsNS;
using Autodesk.Revit.DB;

namespace NordeZa.GeometryTools.MeshToSolidCreatorNS
{
  internal class MeshToSolidCreator : IMeshToSolidCreator
  {
    #region Настройки фейсов

    /// <summary>
    /// Chunk size used by SortFacesByMaxCount; 100000 faces give chunks of 44000, 44000 and 12000.
    /// </summary>
    private const int MaxFacesCount = 44000;

    #endregion

    public IList<Solid> Create(Mesh mesh, bool isSingle)
    {
      if (isSingle)
      {
        return CreateSingle(mesh);
      }
      else
      {
        return CreateList(mesh);
      }
    }

    /// <summary>
    /// Создает несколько тел из меша
    /// </summary>
    private IList<Solid> CreateList(Mesh mesh)
    {
      //В отдельные массивы каждый фейс
      var facesList = GetFaces(mesh);
      // Each face goes to the builder alone, so the result has at most one Solid per kept
      // triangle; null or non-Solid results are removed by the Where.
      var solids = facesList.Select(s =>
      {
        var singleFaceList = new List<TessellatedFace>() {s};
        return GeometryCreationTools.GeometryObjectFromFaces(singleFaceList);
      }).Where(x => x is Solid).Cast<Solid>().ToList();
      return solids;
    }

    /// <summary>
    /// Создает цельное тело из меша
    /// </summary>
    private IList<Solid> CreateSingle(Mesh mesh)
    {
      //Собираем фейсы
      var facesList = GetFaces(mesh);
      //делим фейсы на части
      var sortedFacesLists = SortFacesByMaxCount(facesList);
      // Despite the name, this can return several Solids, one for each chunk that builds into a
      // Solid.
      return sortedFacesLists.Where(x => x is Solid).Cast<Solid>().ToList();
    }

    /// <summary>
    /// Получает фейсы из треугольников меша
    /// </summary>
    private List<TessellatedFace> GetFaces(Mesh mesh)
    {
      // Makes a face for each triangle index and drops nulls from degenerate triangles.
      // FaceIsValid then runs the shape builder once for every remaining face.
      return Enumerable.Range(0, mesh.NumTriangles)
        .Select(mesh.get_Triangle)
        .Select(GetTessellatedFaceFromTriangle)
        .Where(x => x != null)
        .Where(FaceIsValid)
        .ToList();
    }

    /// <summary>
    /// Получает фейс из треугольника
    /// </summary>
    private TessellatedFace GetTessellatedFaceFromTriangle(MeshTriangle meshTriangle)
    {
      // Corners closer than XYZComparer's tolerance merge into one point, so a triangle with two
      // coinciding corners gives fewer than three points and returns null.
      var xyz2 = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).Distinct(new XYZComparer()).ToList();
      if (xyz2.Count != 3) return null;
      return new TessellatedFace(xyz2, ElementId.InvalidElementId);
    }

    /// <summary>
    /// Делит список фейсов на списки по max фейсов возвращает геометрии
    /// </summary>
    private IList<GeometryObject> SortFacesByMaxCount(List<TessellatedFace> facesList)
    {
      var tessellatedFiguresDosetovayaList = new List<List<TessellatedFace>>();
      var previouspoint = 0;
      var tesslatedCount = facesList.Count;
      // With an empty face list the loop still runs once and adds an empty range: min is 0,
      // previouspoint stays 0, and the loop ends.
      do
      {
        var min = System.Math.Min(tesslatedCount - previouspoint, MaxFacesCount);
        tessellatedFiguresDosetovayaList.Add(facesList.GetRange(previouspoint, min));
        previouspoint += min;
      }
      while (!(previouspoint == tesslatedCount));

      var geo = tessellatedFiguresDosetovayaList
        .Select(GeometryCreationTools.GeometryObjectFromFaces).ToList();
      return geo;
    }

    /// <summary>
    /// Проверяет корректность фейса
    /// </summary>
    private bool FaceIsValid(TessellatedFace face)
    {
      // Rebuilds the face from its own boundary loops, then requires both that the new face is a
      // valid object and that it builds into a Solid on its own.
      var newface = new TessellatedFace(face.GetBoundaryLoops(), ElementId.InvalidElementId);
      return newface.IsValidObject && IsValidGeometry(newface);
    }

    private bool IsValidGeometry(TessellatedFace face)
    {
      return GeometryCreationTools.GeometryObjectFromFaces(new List<TessellatedFace>() {face}) is Solid;
    }
  }
}

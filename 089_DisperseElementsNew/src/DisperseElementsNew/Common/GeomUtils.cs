/*
 * Geometry helpers for Revit. One helper chains loose curves into curve loops by matching
 * endpoints, reversing or prepending curves as needed. Another wraps geometry objects in
 * DirectShape elements after dropping degenerate ones. A third turns a curve loop into a closed
 * polygon of straight lines through its tessellation points.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Misc;
using MultiLan;

namespace DisperseElementsNew.Common
{
  public static class GeomUtils
  {
    /// <summary>
    /// The input must be non-empty, since First() is taken at once. Each curve is attached to the
    /// tail if its start or end meets the tail's end point, reversing it in the second case.
    /// Otherwise it is attached to the head if its end or start meets the head's start point. If no
    /// curve connects, the chain is closed and a new one starts. Example: A (0,0)-&gt;(1,0) starts
    /// the chain; B (1,1)-&gt;(1,0) ends at the tail, so it is appended reversed; C (1,1)-&gt;(0,0)
    /// then starts at the new tail and is appended.
    /// </summary>
    public static IList<CurveLoop> OrderCurves2(IList<Curve> iniCurves)
    {
      // The copy is consumed as curves are placed, so the caller's list is left untouched.
      IList<Curve> IN = new List<Curve>(iniCurves);
      IList<Curve> curveList = new List<Curve>(){ IN.First() };
      List<IList<Curve>> listlist = new List<IList<Curve>>();
      IN.RemoveAt(0);
      while (IN.Count > 0)
      {
        XYZ endPoint = curveList.Last().GetEndPoint(1);
        Curve curve;
        if ((curve = IN.FirstOrDefault(e => e.GetEndPoint(0).IsAlmostEqualTo(endPoint))) != null)
        {
          curveList.Add(curve);
          IN.Remove(curve);
        }
        else
        {
          Curve c;
          if ((c = IN.FirstOrDefault(e => e.GetEndPoint(1).IsAlmostEqualTo(endPoint))) != null)
          {
            curveList.Add(c.CreateReversed());
            IN.Remove(c);
          }
          else
          {
            endPoint = curveList.First().GetEndPoint(0);
            Curve curve1;
            if ((curve1 = IN.FirstOrDefault(e => e.GetEndPoint(1).IsAlmostEqualTo(endPoint))) != null)
            {
              curveList.Insert(0, curve1);
              IN.Remove(curve1);
            }
            else
            {
              Curve curve2;
              if ((curve2 = IN.FirstOrDefault(e => e.GetEndPoint(0).IsAlmostEqualTo(endPoint))) != null)
              {
                curveList.Insert(0, curve2.CreateReversed());
                IN.Remove(curve2);
              }
              else
              {
                // No remaining curve touches either end of the chain, so it becomes a separate
                // loop and the next unused curve seeds a new chain.
                listlist.Add(curveList);
                curveList = new List<Curve>(){ IN.First() };
                IN.RemoveAt(0);
              }
            }
          }
        }
      }
      listlist.Add(curveList);
      
      // Each chain becomes one CurveLoop, in the order the chains were found.
      IList<CurveLoop> list = listlist.Select(CurveLoop.Create).ToList();
      return list;
    }
  
    /// <summary>
    /// This wraps a single object and delegates to the list overload, returning null under the same
    /// conditions.
    /// </summary>
    public static DirectShape CreateDirectShape(GeometryObject geometryObject, Document doc)
    {
      DirectShape directShape = CreateDirectShape(new List<GeometryObject>() { geometryObject }, doc);
      return directShape;
    }
    
    /// <summary>
    /// Returns null for an empty list or when every object fails the validity filter; otherwise it
    /// creates a Generic Model DirectShape holding the kept objects.
    /// </summary>
    public static DirectShape CreateDirectShape(List<GeometryObject> geometryObjectList, Document doc)
    {
      DirectShape directShape2;
      
      if (!geometryObjectList.IsNotEmpty())
      {
        directShape2 = null;
      }
      else
      {
        ElementId categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
        DirectShape directShape = DirectShape.CreateElement(doc, categoryId);
                
        IList<GeometryObject> list = CreateDirectShape(directShape, geometryObjectList);
        
        bool a = !list.Any();
        if (a)
        {
          directShape2 = null;
        }
        else
        {
          directShape.SetShape(list);
          directShape2 = directShape;
        }
      }
      
      return directShape2;
    }
    
    public static DirectShape CreateDirectShape(List<GeometryObject> geometryObjectList, Document doc, Category category)
    {
      DirectShape directShape2;
      
      if (!geometryObjectList.IsNotEmpty())
      {
        directShape2 = null;
      }
      else
      {
     
        // The category is checked against DirectShape's allowed categories before any element is
        // created, so an unsuitable category yields null.
        bool q = !DirectShape.IsValidCategoryId(category.Id, doc);
        if (q)
        {
          directShape2 = null;
        }
        else
        {
          ElementId categoryId = category.Id;
          DirectShape directShape = DirectShape.CreateElement(doc, categoryId);
                
          IList<GeometryObject> list = CreateDirectShape(directShape, geometryObjectList);
          bool a = !list.Any();
          if (a)
          {
            directShape2 = null;
          }
          else
          {
            directShape.SetShape(list);
            directShape2 = directShape;
          }
        }
      }
      
      return directShape2;
    }
    
    /// <summary>
    /// Keeps solids with positive volume, meshes with at least one triangle, curves with positive
    /// length and polylines with coordinates. Any other geometry type is dropped.
    /// </summary>
    private static IList<GeometryObject> CreateDirectShape(DirectShape a, List<GeometryObject> b)
    {
      IList<GeometryObject> list = b.Where(e =>
      {
        bool flag = false;
        if (e is Solid)
          flag = ((e as Solid).Volume > 0.0);
        else if (e is Mesh)
          flag = ((e as Mesh).NumTriangles > 0);
        else if (e is Curve)
          flag = ((e as Curve).Length > 0.0);
        else if (e is PolyLine)
          flag = ((e as PolyLine).GetCoordinates().Count > 0);
        return flag;
      }).ToList();
      return list;
    }
    
    /// <summary>
    /// Builds a closed polygon through the loop's unique tessellation points in order. Example: a
    /// square of four lines tessellates to eight points with shared corners; deduplication leaves
    /// four points, which gives four lines.
    /// </summary>
    public static CurveLoop TessellateCurveLoopToLines(CurveLoop curveLoop)
    {
      IList<XYZ> xyzList = GetXYZ(curveLoop);
      CurveLoop curveLoop2 = new CurveLoop();
      for (int index = 0; index < xyzList.Count; ++index)
      {
        
        XYZ xyz1 = xyzList[index];
        // The last point connects back to the first, which closes the loop.
        int index2 = index == xyzList.Count - 1 ? 0 : index + 1;
        curveLoop2.Append(Line.CreateBound(xyz1, xyzList[index2]));
      }
      CurveLoop curveLoop1 = curveLoop2;
      return curveLoop1;
    }
    
    private static IList<XYZ> GetXYZ(CurveLoop curveLoop)
    {
      List<XYZ> list = curveLoop.SelectMany(curve => curve.Tessellate()).ToList();
      // Distinct keeps the first of any points that XYZComparer, at twice UnitConstants.Tolerance,
      // treats as equal. This removes the shared endpoints of adjacent curves while keeping the
      // original order.
      IList<XYZ> list2 = list.Distinct(new XYZComparer(2.0 * UnitConstants.Tolerance)).ToList();
      
      return list2;

    }
  }
}

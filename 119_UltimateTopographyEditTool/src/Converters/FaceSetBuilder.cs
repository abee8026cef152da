/*
 * Turns a host element's geometry into sets of face testers. Faces found in the element's geometry
 * are grouped by the sign of their normal's Z, and each orientation group is split further by the
 * face grouper. Every resulting subgroup becomes one ElementSet2 of FaceSolidShape testers that
 * share the document and transform. Null or non-host elements yield an empty list.
 */
using UltimateTopographyEditTool.GlobalNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Converters
{
  internal sealed class FaceSetBuilder : IService, IInstanceCollector
  {
    private readonly IFaceFinder faceFinder;
    private readonly IFaceGrouper faceGrouper;

    public FaceSetBuilder(IFaceFinder faceFinder, IFaceGrouper faceGrouper)
    {
      this.faceFinder = faceFinder;
      this.faceGrouper = faceGrouper;
    }

    public IList<ElementSet2> CollectInstances(
      Autodesk.Revit.DB.Document document,
      Autodesk.Revit.DB.Element element,
      Autodesk.Revit.DB.Transform transform)
    {
      if (element == null)
        return (IList<ElementSet2>) new List<ElementSet2>();
      if (!(element is Autodesk.Revit.DB.HostObject))
        return (IList<ElementSet2>) new List<ElementSet2>();
      // Geometry is read with default Options.
      IList<Autodesk.Revit.DB.Face> faces = this.faceFinder.FindFaces((Autodesk.Revit.DB.GeometryObject) element.get_Geometry(new Autodesk.Revit.DB.Options()));
      IList<IGrouping<FaceOrientation, Autodesk.Revit.DB.Face>> groups = this.GroupByOrientation(faces);
      IList<ElementSet2> result = (IList<ElementSet2>) new List<ElementSet2>();
      foreach (IGrouping<FaceOrientation, Autodesk.Revit.DB.Face> grouping in (IEnumerable<IGrouping<FaceOrientation, Autodesk.Revit.DB.Face>>) groups)
      {
        // Sets are added for each orientation group in first-seen order, then for each subgroup.
        // For example, three upward faces and one downward face, with the upward ones split in
        // two, give three sets.
        foreach (List<Autodesk.Revit.DB.Face> faceList in (IEnumerable<List<Autodesk.Revit.DB.Face>>) this.SplitIntoGroups((IList<Autodesk.Revit.DB.Face>) grouping.ToList<Autodesk.Revit.DB.Face>()))
        {
          ElementSet2 elementSet = this.CreateElementSet(document, (IList<Autodesk.Revit.DB.Face>) faceList, transform);
          result.Add(elementSet);
        }
      }
      return result;
    }

    private ElementSet2 CreateElementSet(
      Autodesk.Revit.DB.Document document,
      IList<Autodesk.Revit.DB.Face> faces,
      Autodesk.Revit.DB.Transform transform)
    {
      // Each face in the subgroup becomes its own FaceSolidShape with the same document and
      // transform.
      List<IGeometryTester> list = faces.Select<Autodesk.Revit.DB.Face, FaceSolidShape>((Func<Autodesk.Revit.DB.Face, FaceSolidShape>) (x => new FaceSolidShape(document, x, transform))).Cast<IGeometryTester>().ToList<IGeometryTester>();
      return new ElementSet2(document, list);
    }

    private IList<IGrouping<FaceOrientation, Autodesk.Revit.DB.Face>> GroupByOrientation(
      IList<Autodesk.Revit.DB.Face> faceList)
    {
      // GroupBy keeps the groups in the order in which each orientation first appears.
      return (IList<IGrouping<FaceOrientation, Autodesk.Revit.DB.Face>>) faceList.GroupBy<Autodesk.Revit.DB.Face, FaceOrientation>((Func<Autodesk.Revit.DB.Face, FaceOrientation>) (x => this.GetOrientation(x))).ToList<IGrouping<FaceOrientation, Autodesk.Revit.DB.Face>>();
    }

    /// <summary>
    /// The normal is sampled only at UV (0, 0), so a curved face is classified by that one point.
    /// </summary>
    private FaceOrientation GetOrientation(Autodesk.Revit.DB.Face face) => SignHelpers.ClassifySign(face.ComputeNormal(Autodesk.Revit.DB.UV.Zero).Z);

    private IList<List<Autodesk.Revit.DB.Face>> SplitIntoGroups(IList<Autodesk.Revit.DB.Face> faceList) => this.faceGrouper.GroupFaces(faceList);
  }
}

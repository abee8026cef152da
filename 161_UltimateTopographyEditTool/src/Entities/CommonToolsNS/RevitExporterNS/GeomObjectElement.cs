/*
 * Turns one geometry object into a generic-model DirectShape shown only in one view, or re-shows
 * the shape made by an earlier call. Before the shape is built, closed curves are split into two
 * Hermite splines, and polylines are split into line segments. Pieces that DirectShape rejects are
 * dropped. Each new shape is marked in the fake element storage, gets a line thickness override of
 * 1, and is hidden in every other view. Creating the element needs an open transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
  internal class GeomObjectElement
  {
    private readonly Document _doc;
    private readonly GeometryObject _geometryObject;
    private readonly View _view;

    /// <summary>
    /// Stays invalid until the first CreateElement. It is reused by later calls and by HideElement.
    /// </summary>
    private ElementId _elemId = ElementId.InvalidElementId;

    public GeomObjectElement(Document doc, GeometryObject geometryObject, View view)
    {
      _doc = doc;
      _geometryObject = geometryObject;
      _view = view;
    }

    public GeometryObject GeometryObject => _geometryObject;

    public void CreateElement()
    {
      // The shape already exists in the document, so it only needs to be shown again in this view.
      if (IsValidElement())
      {
        UnhideElement();
        return;
      }
      CreateNewElement();
    }

    private void CreateNewElement()
    {
      var directShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
      var finGeomObjects = GetFinGeomObject();
      // Each piece is tested on its own, so one bad piece does not discard the others.
      var geomObjects = ValidateGeomObjects(directShape, finGeomObjects);
      directShape.SetShape(geomObjects);
      IoCContainer.ResolveMain<ICadFakeElementStorage>().Mark(directShape);
      IoCContainer.ResolveMain<IInterfaceManager>().SetProjectLineThicknessOverride(directShape, 1);
      _elemId = directShape.Id;
      IoCContainer.ResolveMain<IInterfaceManager>().HideOnEachViewExcept(_elemId, _view);
    }

    private static IList<GeometryObject> ValidateGeomObjects(DirectShape directShape, IList<GeometryObject> finGeomObjects)
    {
      return finGeomObjects
        .Where(x => directShape
          .IsValidShape(new List<GeometryObject> { x }))
        .ToList();
    }

    /// <summary>
    /// Метод преобразования геометрических объектов:
    /// - замкнутые контуры разбиваются на 2 части;
    /// </summary>
    private IList<GeometryObject> GetFinGeomObject()
    {
      if (_geometryObject is PolyLine polyLine)
      {
        return CreateLinesFromPolyLine(polyLine);
      }

      if (_geometryObject is not Curve curveCLoud)
      {
        return new List<GeometryObject> { _geometryObject };
      }
      
      if (!curveCLoud.IsClosed)
      {
        return new List<GeometryObject> { _geometryObject };
      }

      // Example: with 9 points the central index is 4, so the first range is points 0 to 4 and the
      // second is points 4 to 8. With 8 points the ranges are 0 to 4 and 4 to 7. Both halves share
      // the middle point.
      var points = curveCLoud.Tessellate().ToList();

      var centralIndex = (points.Count / 2);

      var firstPoints = points.GetRange(0, centralIndex + 1);
      var secondPoints = points.GetRange(centralIndex, (points.Count - 1) - centralIndex + 1);

      var hermits = new List<GeometryObject>
      {
        CreateHermit(firstPoints),
        CreateHermit(secondPoints)
      };

      // A half whose spline could not be built is left out, so the result may hold one piece or
      // none.
      return hermits.Where(x => x != null).ToList();
    }

    private IList<GeometryObject> CreateLinesFromPolyLine(PolyLine polyLine)
    {
      // Measured in the model's internal length units.
      const double minLengthLimit = 0.001;

      var edges = new List<GeometryObject>();
      var points = polyLine.GetCoordinates();

      // Walks consecutive point pairs. Fewer than two points give an empty list.
      for (var index = 0; index < points.Count - 1; index += 1)
      {
        var p1 = points[index];
        var p2 = points[index+1];

        if (p1.DistanceTo(p2) < minLengthLimit)
        {
          continue;
        }

        edges.Add(Line.CreateBound(p1, p2));
      }

      return edges;
    }

    private GeometryObject? CreateHermit(IList<XYZ> firstPoints)
    {
      try
      {
        // False builds an open, non-periodic spline through the points.
        return HermiteSpline.Create(firstPoints, false);
      }
      catch
      {
        // Any failure yields null, which the caller filters out.
        return null;
      }
    }

    private void UnhideElement()
    {
      _view.UnhideElements(new List<ElementId> { _elemId });
    }

    private bool IsValidElement()
    {
      if (_elemId.Equals(ElementId.InvalidElementId))
      {
        return false;
      }

      var element = _doc.GetElement(_elemId);
      return element is not null 
             && element.IsValidObject;
    }

    public void HideElement()
    {
      IoCContainer.ResolveMain<IInterfaceManager>().HideElement(_elemId);
    }

  }
}

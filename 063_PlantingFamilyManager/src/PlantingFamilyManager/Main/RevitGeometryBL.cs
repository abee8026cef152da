/*
 * Reads geometry out of a Revit family document and rebuilds it in another one. Reading starts at
 * one of two views: a 3D view or the view whose name contains the filled-region view name. Each
 * visible element there is turned into an Env* object and added to EnvPlantingGeometry.Geometries.
 * Instances shown at the chosen detail level are followed into their own family documents, with
 * transforms combined at each level. Writing replays those objects: creation in one transaction,
 * then combined filled-region families saved, loaded and placed. Further methods build standalone
 * filled-region families, a circle or a centre mark, save them and return the saved path.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Entities.EnvGeometry;
using PlantingFamilyManager.Entities.EnvParameters;
using PlantingFamilyManager.FailureHandling;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Utils;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;

#endregion

namespace PlantingFamilyManager.Main;

/// <summary>
///     Special class for dealing with geometry from revit elements
/// </summary>
public static class RevitGeometryBL
{
  /// <summary>
  ///     Built-in parameter holding the rpc path
  /// </summary>
  private const BuiltInParameter RpcPathParameter = (BuiltInParameter)(-1005195);

  /// <summary>
  ///     Built-in parameter holding the rpc settings
  /// </summary>
  private const BuiltInParameter RpcSettingsParameter = (BuiltInParameter)(-1005198);

  /// <summary>
  ///     Built-in family parameter switching the family to rpc content
  /// </summary>
  private const BuiltInParameter ComponentOptionsParameter = (BuiltInParameter)(-1005196);

  /// <summary>
  ///     Built-in family parameter holding the symbol size
  /// </summary>
  private const BuiltInParameter SymbolSizeParameter = (BuiltInParameter)(-1005193);

  /// <summary>
  ///     Built-in parameter holding the blend bottom offset
  /// </summary>
  private const BuiltInParameter BlendBottomOffsetParameter = (BuiltInParameter)(-1001804);

  /// <summary>
  ///     Built-in parameter holding the blend top offset
  /// </summary>
  private const BuiltInParameter BlendTopOffsetParameter = (BuiltInParameter)(-1001805);

  /// <summary>
  ///     Built-in parameter holding the element visibility
  /// </summary>
  private const BuiltInParameter ElementVisibilityParameter = (BuiltInParameter)(-1001808);

  /// <summary>
  ///     Getting geometry from new family
  /// </summary>
  /// <param name="familyGraphicSelectorViewModel">View for creating geometry</param>
  /// <param name="envPlantingGeometry"> For writing geometry </param>
  public static void GettingGeometryFromFamily(
    FamilyGraphicSelectorViewModel familyGraphicSelectorViewModel, EnvPlantingGeometry envPlantingGeometry)
  {
    // The group spans the whole read, so rolling it back at the end undoes the type switch
    // committed below and leaves the family as it was.
    using var transactionGroup = new TransactionGroup(familyGraphicSelectorViewModel.FamilyDocument);
    transactionGroup.Start(StringResources.GeometryTransactionName);

    // Matches the selected symbol name to a family type, ignoring case; First throws if no type
    // has that name.
    var currentType = familyGraphicSelectorViewModel.FamilyDocument.FamilyManager.Types.Cast<FamilyType>()
      .Where(x => x.Name.Equals(familyGraphicSelectorViewModel.SelectedSymbol, StringComparison.OrdinalIgnoreCase))
      .First();

    // CurrentType can only change inside a transaction, and it is committed here so the selected
    // type's geometry is in place before the read.
    using var transaction = new Transaction(familyGraphicSelectorViewModel.FamilyDocument);
    transaction.Start( StringResources.GeometryTransactionName);
    familyGraphicSelectorViewModel.FamilyDocument.FamilyManager.CurrentType = currentType;
    transaction.Commit();


    // Only 3D and floor plan views are read; any other view type leaves envPlantingGeometry
    // unchanged. Null symbol and transform mark the top level, read in the family's own
    // coordinates.
    switch (familyGraphicSelectorViewModel.SelectedViewType)
    {
      case ViewType.ThreeD:
        GetGeometryFrom3DView(familyGraphicSelectorViewModel.FamilyDocument,
          familyGraphicSelectorViewModel.SelectedViewType, familyGraphicSelectorViewModel.SelectedDetailLevel.SystemName,
          envPlantingGeometry, null, null);
        break;
      case ViewType.FloorPlan:
        GetGeometryFrom2DView(familyGraphicSelectorViewModel.FamilyDocument,
          familyGraphicSelectorViewModel.SelectedViewType, familyGraphicSelectorViewModel.SelectedDetailLevel.SystemName,
          envPlantingGeometry, null, null);
        break;
    }
    // Discards the committed type change; the geometry already copied into envPlantingGeometry is
    // kept.
    transactionGroup.RollBack();
  }


  /// <summary>
  ///     Getting geometry from 2d view
  /// </summary>
  /// <param name="document">Document for selecting geometry</param>
  /// <param name="viewType">Type of view</param>
  /// <param name="viewDetailLevel">Detail level of view</param>
  /// <param name="envPlantingGeometry">For writing geometry</param>
  /// <param name="currentFamilySymbol">Current symbol(for nested elements)</param>
  /// <param name="instanceTransform">Instance transform(for nested elements)</param>
  private static void GetGeometryFrom2DView(Document document, ViewType viewType, ViewDetailLevel viewDetailLevel,
    EnvPlantingGeometry envPlantingGeometry, FamilySymbol? currentFamilySymbol, Transform? instanceTransform)
  {
    // At the top level the given document is read directly. For a nested symbol it is swapped for
    // that symbol's family document.
    var documentToCheck = document;
    //if symbol of nested family is present we need to open it and activate current type
    if (currentFamilySymbol != null)
    {
      // EditFamily opens a separate family document for the nested family; it is closed without
      // saving at the end of this method.
      documentToCheck = document.EditFamily(currentFamilySymbol.Family);
      // If no type matches the symbol name, the nested family keeps its current type and is read
      // as is.
      var currentType = documentToCheck.FamilyManager.Types.Cast<FamilyType>()
        .Where(x => x.Name.Equals(currentFamilySymbol.Name, StringComparison.OrdinalIgnoreCase))
        .FirstOrDefault();

      if (currentType != null)
      {
        using var transaction = new Transaction(documentToCheck);
        transaction.Start( StringResources.GeometryTransactionName);
        documentToCheck.FamilyManager.CurrentType = currentType;
        transaction.Commit();
      }
    }


    // This unrestricted collector is only used to find the view by name.
    var filteredElementCollector = new FilteredElementCollector(documentToCheck);


    // Looks for a view whose name contains the filled-region view name, ignoring case; First
    // throws when a family, nested or not, has no such view.
    var filledRegionViews = filteredElementCollector.OfClass(typeof(View)).Cast<View>()
      .Where(x => x.Name.Contains(FailureLoggingMessages.FilledRegionViewName, StringComparison.OrdinalIgnoreCase))
      .First();
    if (filledRegionViews != null!)
    {
      // From here on the collector is limited to elements visible in that view, so hidden elements
      // never reach the conversions below.
      filteredElementCollector = new FilteredElementCollector(documentToCheck, filledRegionViews.Id);


      // Only model lines that are not detail curves are taken; they become EnvModelCurve entries
      // with the current instance transform applied.
      var modelCurves = filteredElementCollector.Where(x => x is ModelLine and not DetailCurve).ToList().Cast<ModelCurve>()
        .ToList();
      if (modelCurves.Any())
      {
        var geometry2D = Get2DGeometry(modelCurves, instanceTransform, viewDetailLevel);
        envPlantingGeometry.Geometries.AddRange(geometry2D);
      }


      // Symbolic curves go through the SymbolicCurve overload and are stored as EnvSymbolicCurve,
      // so writing can recreate them as symbolic curves.
      var symbolicCurves = filteredElementCollector.Where(x => x is SymbolicCurve and not DetailCurve).ToList()
        .Cast<SymbolicCurve>().ToList();
      if (symbolicCurves.Any())
      {
        var symbolicGeometries2 = Get2DGeometry(symbolicCurves, instanceTransform, viewDetailLevel);
        envPlantingGeometry.Geometries.AddRange(symbolicGeometries2);
      }

      // Filled regions keep their boundary loops, type data and a move vector. Writing later turns
      // each one into its own loaded family.
      var filledRegions = filteredElementCollector.Where(x => x is FilledRegion).ToList().Cast<FilledRegion>().ToList();
      if (filledRegions.Any())
      {
        var geometryFilledRegions = Get2DGeometry(filledRegions, instanceTransform, viewDetailLevel);
        envPlantingGeometry.Geometries.AddRange(geometryFilledRegions);
      }


      // Every family instance visible in the view is visited recursively, so nesting of any depth
      // adds to the same geometry list.
      var instancesIn2DView = filteredElementCollector.OfClass(typeof(FamilyInstance)).ToList().Cast<FamilyInstance>()
        .ToList();


      // For example, a parent placed with a translation of (10,0,0) holding an instance translated
      // by (0,5,0) passes a translation of (10,5,0) one level down.
      foreach (var instance in instancesIn2DView)
      {
        // An instance hidden at the chosen detail level is skipped with everything nested inside
        // it.
        if (!ParametersBL.CheckIfCurrentInstanceIsVisibleOnCurrentDetail(instance, viewDetailLevel))
        {
          continue;
        }

        // Recursion passes the nested instance's total transform, so its curves are placed in the
        // coordinates of the document being read. The transform of the direct instance is
        // combined with the parent transform.
        GetGeometryFrom2DView(documentToCheck, viewType, viewDetailLevel, envPlantingGeometry, instance.Symbol,
          instanceTransform != null ? instanceTransform.Multiply(instance.GetTotalTransform()) : instance.GetTotalTransform());
      }
    }

    // Only documents opened here through EditFamily are closed. Passing false drops the type
    // change made in them; the caller's document stays open.
    if (currentFamilySymbol != null)
    {
      documentToCheck.Close(false);
    }
  }

  /// <summary>
  ///     Getting geometry from 3d view
  /// </summary>
  /// <param name="document">Document for selecting geometry</param>
  /// <param name="viewType">Type of view</param>
  /// <param name="viewDetailLevel">Detail level of view</param>
  /// <param name="envPlantingGeometry">For writing geometry</param>
  /// <param name="currentFamilySymbol">Current symbol(for nested elements)</param>
  /// <param name="instanceTransform">Instance transform(for nested elements)</param>
  private static void GetGeometryFrom3DView(Document document, ViewType viewType, ViewDetailLevel viewDetailLevel,
    EnvPlantingGeometry envPlantingGeometry, FamilySymbol? currentFamilySymbol, Transform? instanceTransform)
  {
    // Starts with the given document; a nested symbol switches reading to that symbol's own family
    // document.
    var documentToCheck = document;
    //if symbol of nested family is present we need to open it and activate current type
    if (currentFamilySymbol != null)
    {
      // The nested family is opened as its own document and closed, unsaved, once all its geometry
      // and nested instances are read.
      documentToCheck = document.EditFamily(currentFamilySymbol.Family);
      // Without a type of the same name, the nested family's current type decides which geometry
      // is read.
      var currentType = documentToCheck.FamilyManager.Types.Cast<FamilyType>()
        .Where(x => x.Name.Equals(currentFamilySymbol.Name, StringComparison.OrdinalIgnoreCase))
        .FirstOrDefault();

      if (currentType != null)
      {
        using var transaction = new Transaction(documentToCheck);
        transaction.Start(StringResources.GeometryTransactionName);
        documentToCheck.FamilyManager.CurrentType = currentType;
        transaction.Commit();
      }
    }


    // Used only to locate the default 3D view before it is replaced by a view-scoped collector.
    var filteredElementCollector = new FilteredElementCollector(documentToCheck);


    // Picks a view whose name contains the default 3D view name, ignoring case; First throws if
    // none exists.
    var currentView = filteredElementCollector.OfClass(typeof(View)).Cast<View>()
      .Where(x => x.Name.Contains(FailureLoggingMessages.Default3DViewName, StringComparison.OrdinalIgnoreCase))
      .First();
    if (currentView != null!)
    {
      // Scoping to the 3D view means only elements visible there are collected.
      filteredElementCollector = new FilteredElementCollector(documentToCheck, currentView.Id);


      // Model lines seen in the 3D view are stored as EnvModelCurve, in the same way as in the 2D
      // read.
      var modelCurves = filteredElementCollector.Where(x => x is ModelLine and not DetailCurve).ToList().Cast<ModelCurve>()
        .ToList();
      if (modelCurves.Any())
      {
        var geometry2D = Get2DGeometry(modelCurves, instanceTransform, viewDetailLevel);
        envPlantingGeometry.Geometries.AddRange(geometry2D);
      }

      // Detail curves are not rebuilt as curves. Their view geometry is copied into one direct
      // shape per element.
      var detailedElements = filteredElementCollector.Where(x => x is DetailCurve).ToList();
      if (detailedElements.Any())
      {
        var detailGeometry = Get3DGeometry(currentView, detailedElements, instanceTransform);
        envPlantingGeometry.Geometries.AddRange(detailGeometry);
      }


      // Only the first reference plane is used. Its two RPC string parameters become a single
      // EnvRPCFamily entry for this document level.
      var referenceCurves = filteredElementCollector.Where(x => x is ReferencePlane).FirstOrDefault();
      if (referenceCurves != null)
      {
        var referenceGeometry = Get3DGeometry(referenceCurves);
        envPlantingGeometry.Geometries.Add(referenceGeometry);
      }


      // Takes generic forms and geom combinations together; members of combinations are filtered
      // out inside Get3DGeometry.
      var listOf3DGeometry =
        filteredElementCollector.Where(x => x is CombinableElement).
        ToList().Cast<CombinableElement>().ToList();
      if (listOf3DGeometry.Any())
      {
        // false means these elements are not inside a geom combination, so their material and
        // associated material parameter are read at every family level.
        var geometriesForDirectShape = Get3DGeometry(currentView, listOf3DGeometry, instanceTransform,
          viewDetailLevel, envPlantingGeometry.FamilyMaterialParameters, false);
        envPlantingGeometry.Geometries.AddRange(geometriesForDirectShape);
      }


      // Nested instances are read recursively with the combined transform, so their forms land in
      // the coordinates of the top-level family.
      var instancesIn3DView = filteredElementCollector.OfClass(typeof(FamilyInstance)).ToList().Cast<FamilyInstance>()
        .ToList();


      foreach (var instance in instancesIn3DView)
      {
        // Hidden instances at the chosen detail level add nothing, nor does anything nested in
        // them.
        if (!ParametersBL.CheckIfCurrentInstanceIsVisibleOnCurrentDetail(instance, viewDetailLevel))
        {
          continue;
        }

        GetGeometryFrom3DView(documentToCheck, viewType, viewDetailLevel, envPlantingGeometry, instance.Symbol,
          instanceTransform != null ? instanceTransform.Multiply(instance.GetTotalTransform()) : instance.GetTotalTransform());
      }
    }

    // Closes the nested family document without saving once its whole subtree has been read.
    if (currentFamilySymbol != null)
    {
      documentToCheck.Close(false);
    }
  }

  /// <summary>
  ///     Getting rpc from family
  /// </summary>
  /// <param name="elementToConvert">Element for conversion</param>
  /// <returns>Converted rpc</returns>
  private static EnvGeometryObject? Get3DGeometry(Element elementToConvert)
  {
    // Only the RPC path and settings strings are kept. No geometry is taken from the element, and
    // writing turns these into family parameter values.
    var envRpcFamily = new EnvRPCFamily();
    envRpcFamily.RpcPath = elementToConvert.get_Parameter(RpcPathParameter).AsString();
    envRpcFamily.RpcSettings = elementToConvert.get_Parameter(RpcSettingsParameter).AsString();

    return envRpcFamily;
  }

  /// <summary>
  ///     Converting element 3d geometry to transformed direct shape array
  /// </summary>
  /// <param name="viewToTransform">View for applying transform</param>
  /// <param name="elementsToConvert">Elements for conversion</param>
  /// <param name="transform">Current instance transform</param>
  /// <returns>Converted geometry</returns>
  private static List<EnvGeometryObject> Get3DGeometry(View viewToTransform, List<Element> elementsToConvert,
    Transform? transform)
  {
    // Each element yields exactly one EnvDirectShape, even if none of its geometry objects are
    // kept.
    var geometryObjects = new List<EnvGeometryObject>();
    foreach (var element in elementsToConvert)
    {
      var envDirectShape = new EnvDirectShape();
      // Category may be absent. CategoryId is then left as created, and writing falls back to the
      // generic model category when it is null.
      var category = element.Category;
      if (category != null!)
      {
        envDirectShape.CategoryId = category.Id;
      }

      // Passing the view in Options gives the geometry as that view shows it.
      var elementGeometry = element.get_Geometry(new Options { View = viewToTransform });
      foreach (var geometryObject in elementGeometry)
      {
        // Solid, Mesh and Curve are the only kinds copied; other geometry objects, such as
        // instances, are ignored.
        if (geometryObject is Solid solid)
        {
          // A solid with no faces or no edges is left out of the direct shape.
          if (!(solid.Faces.IsEmpty || solid.Edges.IsEmpty))
          {
            // SolidUtils.Clone makes a copy of the solid that is not tied to the element, which
            // matters because nested family documents are closed after reading.
            var envSolid = new EnvSolid
              { Solid = SolidUtils.Clone(solid) };
            envDirectShape.GeometryPrimitives.Add(envSolid);
          }
        }
        else if (geometryObject is Mesh mesh)
        {
          if (mesh.Vertices.Any())
          {
            // Transforming by the identity returns a mesh copy with unchanged coordinates.
            var envMesh = new EnvMesh
              { Mesh = mesh.get_Transformed(Transform.Identity) };
            envDirectShape.GeometryPrimitives.Add(envMesh);
          }
        }
        else if (geometryObject is Curve curve)
        {
          var envCurve = new EnvCurve
            { Curve = curve.Clone() };
          envDirectShape.GeometryPrimitives.Add(envCurve);
        }
      }

      // The instance transform is handed to CalculateAngle. CreateElementsOnView later moves and
      // rotates the shape by its MoveVector, Axis and Angle when Axis is set.
      envDirectShape.CalculateAngle(transform);

      geometryObjects.Add(envDirectShape);
    }

    return geometryObjects;
  }

  /// <summary>
  ///     Converting geometry from 2d view to transformed geometry
  /// </summary>
  /// <param name="modelCurves">Elements for conversion</param>
  /// <param name="transform">Current instance transform</param>
  /// <param name="viewDetailLevel">To decide if the curve should be added</param>
  /// <returns>Converted geometry</returns>
  private static List<EnvGeometryObject> Get2DGeometry(List<ModelCurve> modelCurves, Transform? transform,
    ViewDetailLevel viewDetailLevel)
  {
    var geometryObjects = new List<EnvGeometryObject>();
    foreach (var modelCurve in modelCurves)
    {
      // The continue statements inside this switch skip to the next curve, not just out of the
      // switch. Detail levels other than the three listed apply no filter.
      switch (viewDetailLevel)
      {
        case ViewDetailLevel.Coarse:
          if (!modelCurve.GetVisibility().IsShownInCoarse)
          {
            continue;
          }

          break;
        case ViewDetailLevel.Medium:
          if (!modelCurve.GetVisibility().IsShownInMedium)
          {
            continue;
          }

          break;
        case ViewDetailLevel.Fine:
          if (!modelCurve.GetVisibility().IsShownInFine)
          {
            continue;
          }

          break;
      }

      var envModelCurve = new EnvModelCurve();
      // Both the sketch plane and the curve go through the same instance transform, so the curve
      // stays on its plane after the move.
      envModelCurve.EnvPlane = TransformBL.TransformPlane(modelCurve.SketchPlane.GetPlane(), transform);
      envModelCurve.EnvCurve = TransformBL.TransformCurve(modelCurve.GeometryCurve, transform);
      // LineStyle is read as a GraphicsStyle; GetLineStyleForCurve turns it into the stored line
      // style, which writing uses to find or create a matching style.
      var graphicStyle = modelCurve.LineStyle as GraphicsStyle;
      envModelCurve.LineStyle = CommonRevitBL.GetLineStyleForCurve(graphicStyle);
      geometryObjects.Add(envModelCurve);
    }

    return geometryObjects;
  }

  /// <summary>
  ///     Converting geometry from 2d view to transformed geometry
  /// </summary>
  /// <param name="modelCurves">Elements for conversion</param>
  /// <param name="transform">Current instance transform</param>
  /// <param name="viewDetailLevel">To decide if the curve should be added</param>
  /// <returns>Converted geometry</returns>
  private static List<EnvGeometryObject> Get2DGeometry(List<SymbolicCurve> modelCurves, Transform? transform,
    ViewDetailLevel viewDetailLevel)
  {
    var geometryObjects = new List<EnvGeometryObject>();
    foreach (var modelCurve in modelCurves)
    {
      // Same visibility filter as for model curves: a curve not shown at the selected level is
      // dropped.
      switch (viewDetailLevel)
      {
        case ViewDetailLevel.Coarse:
          if (!modelCurve.GetVisibility().IsShownInCoarse)
          {
            continue;
          }

          break;
        case ViewDetailLevel.Medium:
          if (!modelCurve.GetVisibility().IsShownInMedium)
          {
            continue;
          }

          break;
        case ViewDetailLevel.Fine:
          if (!modelCurve.GetVisibility().IsShownInFine)
          {
            continue;
          }

          break;
      }

      // Built the same way as a model curve, but as EnvSymbolicCurve so the 2D write creates a
      // symbolic curve from it.
      var envModelCurve = new EnvSymbolicCurve();
      envModelCurve.EnvPlane = TransformBL.TransformPlane(modelCurve.SketchPlane.GetPlane(), transform);
      envModelCurve.EnvCurve = TransformBL.TransformCurve(modelCurve.GeometryCurve, transform);
      var graphicStyle = modelCurve.LineStyle as GraphicsStyle;
      envModelCurve.LineStyle = CommonRevitBL.GetLineStyleForCurve(graphicStyle);
      geometryObjects.Add(envModelCurve);
    }

    return geometryObjects;
  }

  /// <summary>
  ///     Converting geometry from 2d view to transformed geometry
  /// </summary>
  /// <param name="filledRegions">Elements for conversion</param>
  /// <param name="transform">Current instance transform</param>
  /// <param name="viewDetailLevel">To decide if the curve should be added</param>
  /// <returns>Converted geometry</returns>
  private static List<EnvGeometryObject> Get2DGeometry(List<FilledRegion> filledRegions, Transform? transform,
    ViewDetailLevel viewDetailLevel)
  {
    var geometryObjects = new List<EnvGeometryObject>();
    foreach (var region in filledRegions)
    {
      // A region without a point location is treated as sitting at the origin.
      var locationPoint = XYZ.Zero;
      if (region.Location is LocationPoint pointLocation)
      {
        locationPoint = pointLocation.Point;
      }

      // Boundary loops are transformed together with the instance transform. EnvFilledRegionType
      // captures the region's type so it can be found or rebuilt by name in the new family.
      var envFilledRegion = new EnvFilledRegion
      {
        CurveLoops = TransformBL.TransformCurve(region.GetBoundaries().ToList(), transform),
        RegionType = new EnvFilledRegionType(region),
        LocationPoint = locationPoint
      };

      // The move vector computed here is used after loading, to move the placed region family from
      // the origin to its position.
      envFilledRegion.CalculateMoveVector(transform);

      geometryObjects.Add(envFilledRegion);
    }

    return geometryObjects;
  }

  /// <summary>
  ///     Converting geometry from 3d view to transformed geometry
  /// </summary>
  /// <param name="viewToTransform">View for applying transform</param>
  /// <param name="combinableElements">Elements for conversion</param>
  /// <param name="transform">Current instance transform</param>
  /// <param name="viewDetailLevel">To decide if the curve should be added</param>
  /// <param name="materialParameters">Collection of family material parameters</param>
  /// <param name="isNested">If elements belong to a geom combination</param>
  /// <returns>Converted geometry</returns>
  private static List<EnvGeometryObject> Get3DGeometry(View viewToTransform, List<CombinableElement> combinableElements,
    Transform? transform, ViewDetailLevel viewDetailLevel, EnvFamilyAssociatedMaterialParameterCollection materialParameters, bool isNested = true)
  {
    var geometryObjects = new List<EnvGeometryObject>();
    //members of geom combinations are skipped since they are collected through their combination
    var combinationMemberIds = combinableElements
      .Where(y => y is GeomCombination)
      .Cast<GeomCombination>()
      .Select(y => y.AllMembers.Cast<CombinableElement>()) //convert each combination into its simple geometry
      .SelectMany(y => y)
      .Select(y => y.UniqueId);
    // The member id query is deferred and runs again for each element tested, which gives the same
    // result because the list does not change meanwhile.
    combinableElements = combinableElements
      .Where(x => !combinationMemberIds.Contains(x.UniqueId)).ToList();

    foreach (var combinableElement in combinableElements)
    {
      // Reset for every element; an element that matches no branch below adds a null entry.
      EnvGeometryObject envGeometryObject = null;
      EnvMaterial envMaterial = null;
      EnvFamilyAssociatedMaterialParameter envFamilyAssociatedMaterialParameter = null;
      //take related geometry from element
      if (combinableElement is GenericForm genericForm)
      {
        // Only generic forms are filtered by detail-level visibility. A geom combination is always
        // kept, and its members are filtered on the recursive call.
        switch (viewDetailLevel)
        {
          case ViewDetailLevel.Coarse:
            if (!genericForm.GetVisibility().IsShownInCoarse)
            {
              continue;
            }

            break;
          case ViewDetailLevel.Medium:
            if (!genericForm.GetVisibility().IsShownInMedium)
            {
              continue;
            }

            break;
          case ViewDetailLevel.Fine:
            if (!genericForm.GetVisibility().IsShownInFine)
            {
              continue;
            }

            break;
        }

        if (genericForm is Extrusion extrusion)
        {
          var envExtrusion = new EnvExtrusion();
          // The extrusion is rebuilt from its sketch plane, moved along the plane normal by the
          // smaller of the two offsets.
          var extrusionPlane = extrusion.Sketch.SketchPlane.GetPlane();
          var offsetTransform = Transform.CreateTranslation(
            extrusionPlane.Normal * Math.Min(extrusion.StartOffset, extrusion.EndOffset));
          // Multiplying in this order applies the offset in local coordinates first, then the
          // instance transform.
          if (transform != null) offsetTransform = transform.Multiply(offsetTransform);
          envExtrusion.EnvPlane = TransformBL.TransformPlane(extrusionPlane, offsetTransform);
          // The plane and profile are moved to the lower offset, so the depth stays positive.
          // For example, offsets of 2 and -1 give a depth of 3 from -1 to 2.
          envExtrusion.Offset = Math.Abs(extrusion.EndOffset - extrusion.StartOffset);
          // The profile gets the same offset transform as the plane, so it sits on the moved
          // plane.
          envExtrusion.Profile = TransformBL.TransformCurve(extrusion.Sketch.Profile, offsetTransform);
          envExtrusion.IsSolid = extrusion.IsSolid;
          envGeometryObject = envExtrusion;
        }
        else if (genericForm is Revolution revolution)
        {
          var envRevolution = new EnvRevolution();
          envRevolution.IsSolid = revolution.IsSolid;
          // Plane, axis and profile share the instance transform. The start and end angles are
          // copied unchanged.
          envRevolution.EnvPlane = TransformBL.TransformPlane(revolution.Sketch.SketchPlane.GetPlane(), transform);
          envRevolution.Axis = TransformBL.TransformCurve(revolution.Axis.GeometryCurve, transform) as Line;
          envRevolution.Profile = TransformBL.TransformCurve(revolution.Sketch.Profile, transform);
          envRevolution.StartAngle = revolution.StartAngle;
          envRevolution.EndAngle = revolution.EndAngle;
          envGeometryObject = envRevolution;
        }
        else if (genericForm is SweptBlend sweptBlend)
        {
          var envSweptBlend = new EnvSweptBlend();
          envSweptBlend.IsSolid = sweptBlend.IsSolid;
          // The path is the first curve of the first loop of the path sketch; any further path
          // curves are not read.
          envSweptBlend.PathPlane = TransformBL.TransformPlane(sweptBlend.PathSketch.SketchPlane.GetPlane(), transform);
          envSweptBlend.Path =
            TransformBL.TransformCurve(sweptBlend.PathSketch.Profile[0][0], transform);
          envSweptBlend.BottomPlane =
            TransformBL.TransformPlane(sweptBlend.BottomSketch.SketchPlane.GetPlane(), transform);
          envSweptBlend.TopPlane =
            TransformBL.TransformPlane(sweptBlend.TopSketch.SketchPlane.GetPlane(), transform);
          // The bottom profile is placed relative to the start of the already transformed path,
          // and the top profile relative to its end.
          envSweptBlend.BottomProfile =
            TransformBL.TransformToXYOrigin(sweptBlend.BottomProfile,
              envSweptBlend.Path.GetEndPoint(0),
              sweptBlend.BottomSketch.SketchPlane.GetPlane(), transform);
          envSweptBlend.TopProfile =
            TransformBL.TransformToXYOrigin(sweptBlend.TopProfile, envSweptBlend.Path.GetEndPoint(1),
              sweptBlend.TopSketch.SketchPlane.GetPlane(), transform);
          envGeometryObject = envSweptBlend;
        }
        else if (genericForm is Sweep sweep)
        {
          var envSweep = new EnvSweep();
          envSweep.IsSolid = sweep.IsSolid;

          // A sweep drawn on a sketch uses the first curve array of that sketch. Otherwise the
          // first loop of the picked 3D path is used.
          CurveArray curveToConvert = null;
          if (sweep.PathSketch != null!)
          {
            curveToConvert = sweep.PathSketch.Profile[0];
          }
          else //if path was created by simple lines
          {
            curveToConvert = sweep.Path3d.AllCurveLoops[0];
          }

          envSweep.SweepPath = TransformBL.TransformCurve(curveToConvert, transform);
          // Without a path sketch, the plane is taken from the 3D path curves.
          var pathPlane = sweep.PathSketch != null!
            ? sweep.PathSketch.SketchPlane.GetPlane()
            : CurveLoop.Create(curveToConvert.Cast<Curve>().ToList()).GetPlane();
          envSweep.PathPlane = TransformBL.TransformPlane(pathPlane, transform);
          envSweep.ProfilePlane = TransformBL.TransformPlane(sweep.ProfileSketch.SketchPlane.GetPlane(), transform);
          // The profile is placed relative to the start point of the first transformed path curve,
          // which is where the profile sits at creation.
          envSweep.Profile =
            TransformBL.TransformToXYOrigin(sweep.ProfileSketch.Profile, envSweep.SweepPath[0].GetEndPoint(0),
              sweep.ProfileSketch.SketchPlane.GetPlane(), transform);
          envGeometryObject = envSweep;
        }
        else if (genericForm is Blend blend)
        {
          var envBlend = new EnvBlend();
          envBlend.IsSolid = blend.IsSolid;
          //all blends have bottom sketch and visually you can adjust location of bottom and top profile by moving correct edit point, hence use their plane for transforming
          envBlend.BlendPlane = TransformBL.TransformPlane(blend.BottomSketch.SketchPlane.GetPlane(), transform);

          // The two offsets are read as internal-unit doubles from built-in parameters and become
          // the elevations of the base and top profiles.
          envBlend.StartElevation = blend.get_Parameter(BlendBottomOffsetParameter).AsDouble();
          envBlend.EndElevation =
            blend.get_Parameter(BlendTopOffsetParameter).AsDouble();
          // Only the first loop of each profile is used. GetXYProfile is given the elevation
          // together with the instance transform.
          envBlend.BaseProfile = TransformBL.GetXYProfile(blend.BottomProfile[0],
            envBlend.StartElevation, transform);
          envBlend.TopProfile = TransformBL.GetXYProfile(blend.TopProfile[0], envBlend.EndElevation,
            transform);
          envGeometryObject = envBlend;
        }
        else if (genericForm is FreeFormElement freeFormElement)
        {
          var envFreeForm = new EnvFreeForm();
          envFreeForm.IsSolid = freeFormElement.IsSolid;
          var geometry = freeFormElement.get_Geometry(new Options { View = viewToTransform });
          // Only the first solid found is kept. If there is none, GeometryPrimitive stays unset
          // and writing creates no element for this form.
          foreach (var geometryObject in geometry)
          {
            if (geometryObject is Solid solid)
            {
              var envSolid = new EnvSolid
                { Solid = SolidUtils.Clone(solid) };
              envFreeForm.GeometryPrimitive = envSolid;
              break;
            }
          }

          // As with direct shapes, the transform becomes a move and rotation that is applied after
          // FreeFormElement.Create.
          envFreeForm.CalculateAngle(transform);

          envGeometryObject = envFreeForm;
        }
      }
      else if (combinableElement is GeomCombination geomCombination)
      {
        var envGeomCombination = new EnvGeomCombination();

        var combinableElementsNested = geomCombination.AllMembers.Cast<CombinableElement>();
        // Members are read recursively with isNested true, so they get no material lookup of their
        // own; the combination keeps them as an ordered list.
        var geometryObjectsNested = Get3DGeometry(viewToTransform, combinableElementsNested.ToList(), transform, viewDetailLevel, materialParameters, true);

        envGeomCombination.GeometryCombinationList.AddRange(geometryObjectsNested);
        envGeometryObject = envGeomCombination;
      }

      //if we are not in nested family
      if (!isNested)
      {
        ParametersBL.GetMaterialForCurrentElement(viewToTransform.Document, combinableElement, out envMaterial, out envFamilyAssociatedMaterialParameter);
        if (envMaterial != null)
        {
          envGeometryObject.EnvMaterial = envMaterial;
        }

        if (envFamilyAssociatedMaterialParameter != null)
        {
          // The object returned by AddDistinctElement, not the one just read, is attached to the
          // geometry, so equal parameters end up as one shared entry in the collection.
          envGeometryObject.EnvGlobalAssotiatedParameter = materialParameters.AddDistinctElement(envFamilyAssociatedMaterialParameter);
        }
      }

      geometryObjects.Add(envGeometryObject);
    }

    return geometryObjects;
  }

  /// <summary>
  ///     Recreating geometry in the new family
  /// </summary>
  /// <param name="familyDocument">Document for creating new elements</param>
  /// <param name="envPlantingGeometry">Plantings geometry for recreation</param>
  /// <param name="selectedViewType">Selected view type from combobox</param>
  public static void SettingGeometryToNewFamily(Document familyDocument, EnvPlantingGeometry envPlantingGeometry,
    ViewType selectedViewType)
  {
    // All recreated elements, curves and parameter changes go into this one transaction.
    using var familyTransaction = new Transaction(familyDocument);
    familyTransaction.Start(StringResources.PastingGeometryTransactionName);
    // The warning handler is attached before creation so warnings raised on commit go through
    // DeleteLineAxisWarning; it stays attached during the filled-region step and is removed at the
    // end.
    familyDocument.Application.FailuresProcessing += DeleteWarnings.DeleteLineAxisWarning;


    switch (selectedViewType)
    {
      case ViewType.ThreeD:
        // In 3D mode every stored object is recreated, and top-level combinable elements get their
        // materials.
        CreateElementsOnView(familyDocument, envPlantingGeometry.Geometries, envPlantingGeometry, true);
        break;
      case ViewType.FloorPlan:
        SetGeometryFor2DView(familyDocument, envPlantingGeometry);
        break;
    }

    // The commit comes before filled-region families are handled, because that step opens its own
    // transactions in this document and a second transaction cannot start while one is open.
    familyTransaction.Commit();
    
    //add all filled regions to single family for avoiding many of them in one family
    if (selectedViewType == ViewType.FloorPlan)
    {
      // Only the floor-plan read produces EnvFilledRegion entries. Each one becomes its own small
      // family, loaded and placed here.
      var filledPatternLists = envPlantingGeometry.Geometries.Where(x => x is EnvFilledRegion).Cast<EnvFilledRegion>();
      if (filledPatternLists.Any())
      {
        CreateCombinedFilledRegion(familyDocument, filledPatternLists, envPlantingGeometry.Name);
      }
    }

    // remove hook on failures processing
    familyDocument.Application.FailuresProcessing -= DeleteWarnings.DeleteLineAxisWarning;
  }

  /// <summary>
  ///  Creation of new filled region collection, which will moved on the same point as their hosted region and nested into new family
  /// </summary>
  /// <param name="familyDocument"> Family the region is being created in </param>
  /// <param name="filledPatternsLists"> Filled regions written in envPlanting geometry </param>
  /// <param name="familyName"> family name </param>
  private static void CreateCombinedFilledRegion(Document familyDocument, IEnumerable<EnvFilledRegion> filledPatternsLists, string familyName)
  {
    //create family for each filled regions collection
    List<(string,XYZ)> familyPaths = [];
    // Every region gets a new family document from the filled-region template. Its path and move
    // vector are saved so loading can happen in a second pass.
    for (int i = 0; i < filledPatternsLists.Count(); i++)
    {
      var currentFilledRegion = filledPatternsLists.ElementAt(i);
      
      var newFamilyDocumentPath = familyDocument.Application.NewFamilyDocument(ApplicationSettings.FilledRegionTemplate);
      var viewCollector = new FilteredElementCollector(newFamilyDocumentPath);
      
      // The template must contain a view whose name contains the filled-region view name
      // (case-sensitive here); First throws otherwise.
      var filledRegionView =
        viewCollector.OfClass(typeof(View)).Cast<View>().Where(x => x.Name.Contains(FailureLoggingMessages.FilledRegionViewName)).First();
      using var transaction = new Transaction(newFamilyDocumentPath);
      transaction.Start(StringResources.CreateFilledRegion);
      
        //if borders of region were not filled we can not filter factual visibility of filled region type and have to create masking region 
        if (currentFilledRegion.RegionType.WithoutTypeMasking)
        {
          FilledRegion.CreateMaskingRegion(newFamilyDocumentPath,
            filledRegionView.Id,
            currentFilledRegion.CurveLoops);
        }
        else
        {
          //regenerate document
          newFamilyDocumentPath.Regenerate();
          //after regeneration we have to collect all filled types(because new created exists) and if type with name founded use it, else duplicate
          viewCollector = new FilteredElementCollector(newFamilyDocumentPath);
          // If the template has no FilledRegionType at all, no region is created, but the empty
          // family is still saved, loaded and placed.
          var filledRegionItems =
            viewCollector.OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>();
          //also there can be a problem where no standard type exists so firstly we dup existing custom type and then check

          if (filledRegionItems.Any())
          {
            // A type with the exact same name is reused as it is. Otherwise the first existing
            // type is duplicated under that name and its colours, line weight and masking flag are
            // copied.
            var filledRegionType =
              filledRegionItems.Where(x => x.Name.Equals(currentFilledRegion.RegionType.Name)).FirstOrDefault();

            if (filledRegionType == null)
            {
              var elementType = filledRegionItems.First();

              filledRegionType = elementType.Duplicate(currentFilledRegion.RegionType.Name) as FilledRegionType;
              filledRegionType.BackgroundPatternColor = currentFilledRegion.RegionType.BackgroundPatternColor;
              filledRegionType.ForegroundPatternColor = currentFilledRegion.RegionType.ForegroundPatternColor;
              filledRegionType.LineWeight = currentFilledRegion.RegionType.LineWeight;
              filledRegionType.IsMasking = currentFilledRegion.RegionType.IsMasking;

              // The fill pattern is matched by name; when it is missing, a FillPatternElement is
              // created from the stored pattern and given that name before being assigned.
              if (currentFilledRegion.RegionType.BackgroundFillPattern != null!)
              {
                viewCollector = new FilteredElementCollector(newFamilyDocumentPath);
                var currentBackgroundFillPatternElement = viewCollector.OfClass(typeof(FillPatternElement))
                  .Cast<FillPatternElement>()
                  .Where(x => x.Name.Equals(currentFilledRegion.RegionType.BackgroundFillPatternName))
                  .FirstOrDefault();

                if (currentBackgroundFillPatternElement == null)
                {
                  currentBackgroundFillPatternElement = FillPatternElement.Create(newFamilyDocumentPath,
                    currentFilledRegion.RegionType.BackgroundFillPattern);
                  currentBackgroundFillPatternElement.Name =
                    currentFilledRegion.RegionType.BackgroundFillPatternName;
                }

                filledRegionType.BackgroundPatternId = currentBackgroundFillPatternElement.Id;
              }

              if (currentFilledRegion.RegionType.ForegroundFillPattern != null!)
              {
                newFamilyDocumentPath.Regenerate();
                viewCollector = new FilteredElementCollector(newFamilyDocumentPath);
                var currentForegroundFillPatternElement = viewCollector.OfClass(typeof(FillPatternElement))
                  .Cast<FillPatternElement>()
                  .Where(x => x.Name.Equals(currentFilledRegion.RegionType.ForegroundFillPatternName))
                  .FirstOrDefault();

                if (currentForegroundFillPatternElement == null)
                {
                  currentForegroundFillPatternElement = FillPatternElement.Create(newFamilyDocumentPath,
                    currentFilledRegion.RegionType.ForegroundFillPattern);
                  currentForegroundFillPatternElement.Name =
                    currentFilledRegion.RegionType.ForegroundFillPatternName;
                }

                filledRegionType.ForegroundPatternId = currentForegroundFillPatternElement.Id;
              }
            }

            FilledRegion.Create(newFamilyDocumentPath, filledRegionType.Id, filledRegionView.Id,
              currentFilledRegion.CurveLoops);
          }
        }
        transaction.Commit();
        
        //save new created family for further insertion into main family document
        familyPaths.Add( (FileSystemBL.SaveFilledRegion(newFamilyDocumentPath, familyName, i),  currentFilledRegion.MoveVector));
    }

    foreach (var (familyPath, moveVector) in familyPaths)
    {
      Family? familyObject = null;
      var collector = new FilteredElementCollector(familyDocument);
      var doc =  collector.OfClass(typeof(View)).Cast<View>().Where(x => x.Name.Equals(FailureLoggingMessages.Default3DViewName)).First();
      using var transaction = new Transaction(familyDocument);
      transaction.Start(StringResources.LoadFamilyTransactionName);
      // If loading fails, nothing is placed, but the empty transaction is still committed.
      if (familyDocument.LoadFamily(familyPath, out familyObject))
      {
        var placement = familyObject.FamilyPlacementType;
        var filledRegionType = familyDocument.GetElement(familyObject.GetFamilySymbolIds().First()) as FamilySymbol;
      
        // The symbol is activated before placement, as Revit requires for placing an instance of a
        // newly loaded symbol.
        filledRegionType.Activate();
        // The first symbol of the loaded family is placed at the origin, the document is
        // regenerated, and then the instance is moved by the region's move vector.
        var instance = familyDocument.FamilyCreate.NewFamilyInstance(XYZ.Zero, filledRegionType,
          StructuralType.NonStructural);
        familyDocument.Regenerate();
        // Without a move vector the instance stays at the origin.
        if (moveVector != null)
        {
          ElementTransformUtils.MoveElement(familyDocument, instance.Id, moveVector);   
        }
      }
      transaction.Commit();
    }
  }

  /// <summary>
  ///     Create custom filled region based on FilledRegionCustom model
  /// </summary>
  /// <param name="familyDocument">Family from which line style will be created</param>
  /// <param name="filledRegionCustom">Model with information about filled region</param>
  /// <returns></returns>
  public static string CreateCustomFilledRegion(Document familyDocument, EnvFilledRegionCustom filledRegionCustom,
    FamilySymbol currentSelectedSymbol, double symbolSize, bool isSymbolSizeSetted)
  {
    // The region is drawn in a family made from the filled-region template; that family is later
    // loaded into a second family made from the family template, which is saved.
    var newFamilyDocumentPath = familyDocument.Application.NewFamilyDocument(ApplicationSettings.FilledRegionTemplate);
    var viewCollector = new FilteredElementCollector(newFamilyDocumentPath);
    var filledRegionView =
      viewCollector.OfClass(typeof(View)).Cast<View>().Where(x => x.Name.Contains(FailureLoggingMessages.FilledRegionViewName)).First();
    using var transaction = new Transaction(newFamilyDocumentPath);
    transaction.Start(StringResources.CreateCustomFilledRegion);
    newFamilyDocumentPath.Regenerate();

    viewCollector = new FilteredElementCollector(newFamilyDocumentPath);
    // If the template has no FilledRegionType, no region is drawn, yet the empty family is still
    // loaded and saved.
    var filledRegionItems = viewCollector.OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>();
    if (filledRegionItems.Any())
    {
      var filledRegionType = filledRegionItems.First();
      // The first existing type is duplicated under the custom type name, and background and
      // foreground colours both get the chosen colour.
      var duplicatedFilledRegion = filledRegionType.Duplicate(StringResources.CustomFilledRegionTypeName) as FilledRegionType;
      duplicatedFilledRegion.BackgroundPatternColor = filledRegionCustom.RevitColor;
      duplicatedFilledRegion.ForegroundPatternColor = filledRegionCustom.RevitColor;
      var viewCollector2 = new FilteredElementCollector(newFamilyDocumentPath);
      // Line style is matched by the exact display name of the chosen line weight; no match leaves
      // the region's default line style.
      var lineStyle = viewCollector2.OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>()
        .Where(x => x.Name.Equals(filledRegionCustom.LineWeight.DisplayName))
        .FirstOrDefault();

      var curveLoops = new List<CurveLoop>();
      // Two half-circle arcs of radius symbolSize/2 form a closed circle around the origin. For
      // example, a symbolSize of 1.0 gives radius 0.5 and arcs from 0 to π and from π to 2π.
      var halfSymbolSizeInInternalUnits = symbolSize / 2;
      var arc1 = Arc.Create(XYZ.Zero, halfSymbolSizeInInternalUnits, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
      var arc2 = Arc.Create(XYZ.Zero, halfSymbolSizeInInternalUnits, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
      var curveLoop = CurveLoop.Create(new List<Curve> { arc1, arc2 });
      curveLoops.Add(curveLoop);
      
      var createdRegion = FilledRegion.Create(newFamilyDocumentPath, duplicatedFilledRegion.Id, filledRegionView.Id,
        curveLoops);
      // Regeneration comes before the line style is applied to the new region.
      if (lineStyle != null!)
      {
        newFamilyDocumentPath.Regenerate();
        createdRegion.SetLineStyleId(lineStyle.Id);
      }
    }


    transaction.Commit();

    var familyDocument2 = familyDocument.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);
    var viewCollector3 = new FilteredElementCollector(familyDocument2);
    var defaultView3D = viewCollector3.OfClass(typeof(View)).Cast<View>().Where(x =>
        x.Name.Equals(FailureLoggingMessages.Default3DViewName, StringComparison.OrdinalIgnoreCase))
      .First();

    // Loads the region family into the second family and closes the region document without
    // saving; only the loaded copy lives on.
    var newFamilyDocumentPath2 = newFamilyDocumentPath.LoadFamily(familyDocument2);
    newFamilyDocumentPath.Close(false);
    
    if (newFamilyDocumentPath2 != null!)
    {
      using var transaction2 = new Transaction(familyDocument2);
      transaction2.Start(StringResources.SetVisibilityForElement);
      // The first symbol of the loaded family is activated and placed at the origin in the second
      // family.
      var filledRegionType = familyDocument2.GetElement(newFamilyDocumentPath2.GetFamilySymbolIds().First()) as FamilySymbol;
      filledRegionType.Activate();
      var instance = familyDocument2.FamilyCreate.NewFamilyInstance(XYZ.Zero, filledRegionType,
        StructuralType.NonStructural);
      // The visibility value comes from ForCombineData and is written to the instance's visibility
      // parameter only when the instance has one.
      var visibilityValue = RevitElementVisibilityUtils.GetVisibilityParameterValue(filledRegionCustom.ForCombineData, true);
      var visibilityParameter =
        instance.get_Parameter(ElementVisibilityParameter);

      if (visibilityParameter != null!)
      {
        visibilityParameter.Set(visibilityValue);
      }

      //if the symbol size was not setted then it's pretty easy just get symbol size parameter and set it from familyDocument
      if (!isSymbolSizeSetted)
      {
      var symbolSizeParameter = familyDocument2.FamilyManager.get_Parameter(SymbolSizeParameter);
      if (symbolSizeParameter != null!)
            {
              familyDocument2.FamilyManager.Set(symbolSizeParameter, symbolSize);
            }  
      }
      
      transaction2.Commit();
    }

    // Saves the second family with false as the flag and returns the path SaveFilledRegionCustom
    // gives back.
    var pathSaved = FileSystemBL.SaveFilledRegionCustom(familyDocument2, false);
    return pathSaved;
  }


  /// <summary>
  ///     Create center mark in filled region based on FilledRegionCustom model
  /// </summary>
  /// <param name="familyDocument">Family from which line style will be created</param>
  /// <param name="filledRegionCustom">Model with information about filled region</param>
  /// <returns></returns>
  public static string CreateCenterMarkFilledRegion(Document familyDocument,
    EnvFilledRegionCustom filledRegionCustom, FamilySymbol currentSelectedSymbol)
  {
    var newFamilyDocumentPath =
      familyDocument.Application.NewFamilyDocument(ApplicationSettings.FilledRegionTemplate);
    var viewCollector = new FilteredElementCollector(newFamilyDocumentPath);
    var filledRegionView =
      viewCollector.OfClass(typeof(View)).Cast<View>().Where(x => x.Name.Contains(FailureLoggingMessages.FilledRegionViewName))
        .First();

    using var transaction = new Transaction(newFamilyDocumentPath);
    transaction.Start( StringResources.CreateCustomFilledRegionCenterMark);
    newFamilyDocumentPath.Regenerate();

    viewCollector = new FilteredElementCollector(newFamilyDocumentPath);
    var filledRegionItems = viewCollector.OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>();
    if (filledRegionItems.Any())
    {
      var filledRegionType = filledRegionItems.First();
      var duplicatedFilledRegion = filledRegionType.Duplicate(StringResources.CustomFilledRegionTypeName) as FilledRegionType;
      // Centre marks use black for both pattern colours, whatever colour the custom model holds.
      duplicatedFilledRegion.BackgroundPatternColor = new Color(0, 0, 0);
      duplicatedFilledRegion.ForegroundPatternColor = new Color(0, 0, 0);
      var viewCollector2 = new FilteredElementCollector(newFamilyDocumentPath);
      // Unlike the custom circle, the line style is matched ignoring case.
      var lineStyle = viewCollector2.OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>()
        .Where(x =>
          x.Name.Equals(filledRegionCustom.LineWeight.DisplayName, StringComparison.OrdinalIgnoreCase))
        .FirstOrDefault();

      List<Curve> curves = null;
      List<CurveLoop> curveLoops = null;
      // Every mark is sized from half the plan size. For example, 0.2 gives a dot of radius 0.1, a
      // box with corners at ±0.1 and plus or cross lines spanning 0.2.
      var centerMarkSize = filledRegionCustom.CenterMarkSizeInPlan / 2;
      // Dot and box build either closed loops, when the mark is filled, or loose curves, when it
      // is not; plus and cross always build loose curves.
      if (filledRegionCustom.SelectedCenterMark.IsDot)
      {
        var arc1 = Arc.Create(XYZ.Zero, centerMarkSize, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
        var arc2 = Arc.Create(XYZ.Zero, centerMarkSize, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);

        if (filledRegionCustom.CenterMarkFilled)
        {
          curveLoops = new List<CurveLoop>();
          var curveLoop = CurveLoop.Create(new List<Curve> { arc1, arc2 });
          curveLoops.Add(curveLoop);
        }
        else
        {
          curves = new List<Curve> { arc1, arc2 };
        }
      }
      else if (filledRegionCustom.SelectedCenterMark.IsBox)
      {
        var topLeft = new XYZ(-centerMarkSize, centerMarkSize, 0);
        var topRight = new XYZ(centerMarkSize, centerMarkSize, 0);
        var bottomLeft = new XYZ(-centerMarkSize, -centerMarkSize, 0);
        var bottomRight = new XYZ(centerMarkSize, -centerMarkSize, 0);

        var line1 = Line.CreateBound(topLeft, topRight);
        var line2 = Line.CreateBound(topRight, bottomRight);
        var line3 = Line.CreateBound(bottomRight, bottomLeft);
        var line4 = Line.CreateBound(bottomLeft, topLeft);

        if (filledRegionCustom.CenterMarkFilled)
        {
          curveLoops = new List<CurveLoop>();
          var curveLoop = CurveLoop.Create(new List<Curve> { line1, line2, line3, line4 });
          curveLoops.Add(curveLoop);
        }
        else
        {
          curves = new List<Curve> { line1, line2, line3, line4 };
        }
      }
      else if (filledRegionCustom.SelectedCenterMark.IsPlus)
      {
        var topPoint = new XYZ(0, centerMarkSize, 0);
        var bottomPoint = new XYZ(0, -centerMarkSize, 0);
        var leftPoint = new XYZ(-centerMarkSize, 0, 0);
        var rightPoint = new XYZ(centerMarkSize, 0, 0);

        var line1 = Line.CreateBound(topPoint, bottomPoint);
        var line2 = Line.CreateBound(leftPoint, rightPoint);

        curves = new List<Curve> { line1, line2 };
      }
      else if (filledRegionCustom.SelectedCenterMark.IsCrossed)
      {
        curves = new List<Curve>();
        var topLeft = new XYZ(-centerMarkSize, centerMarkSize, 0);
        var topRight = new XYZ(centerMarkSize, centerMarkSize, 0);
        var bottomLeft = new XYZ(-centerMarkSize, -centerMarkSize, 0);
        var bottomRight = new XYZ(centerMarkSize, -centerMarkSize, 0);

        var line1 = Line.CreateBound(topLeft, bottomRight);
        var line2 = Line.CreateBound(bottomLeft, topRight);
        curves = new List<Curve> { line1, line2 };
      }

      // If no mark type flag is set, both lists stay null and nothing is drawn, though the family
      // is still saved.
      if (curveLoops != null || curves != null!)
      {
        if (curveLoops != null)
        {
          // Filled marks become a filled region of the black type; only they get the matched line
          // style.
          var createdRegion = FilledRegion.Create(newFamilyDocumentPath, duplicatedFilledRegion.Id,
            filledRegionView.Id, curveLoops);

          if (lineStyle != null!)
          {
            newFamilyDocumentPath.Regenerate();
            createdRegion.SetLineStyleId(lineStyle.Id);
          }
        }
        else
        {
          // Unfilled marks are drawn as detail curves in the filled-region view, keeping the
          // default line style.
          curves.ForEach(x => newFamilyDocumentPath.FamilyCreate.NewDetailCurve(filledRegionView, x));
        }
      }
    }


    transaction.Commit();


    // This family is saved directly with true as the flag and is not loaded into a second family
    // as the custom circle is.
    var pathSaved = FileSystemBL.SaveFilledRegionCustom(newFamilyDocumentPath, true);
    return pathSaved;
  }


  /// <summary>
  ///     Recreating geometry for 2d view in the new family
  /// </summary>
  /// <param name="familyDocument">Document for creating new elements</param>
  /// <param name="envPlantingGeometry">Plantings geometry for recreation</param>
  private static void SetGeometryFor2DView(Document familyDocument, EnvPlantingGeometry envPlantingGeometry)
  {
    // Collects the created model curves so they can be converted to symbolic curves in one call
    // afterwards.
    var curveArray = new ModelCurveArray();
    var collector = new FilteredElementCollector(familyDocument);
    // Conversion and the preview view both use the view named exactly as the default 3D view;
    // First throws if it is missing.
    var doc = collector.OfClass(typeof(View)).Cast<View>().Where(x => x.Name.Equals(FailureLoggingMessages.Default3DViewName))
      .First();
    // Only model and symbolic curves are recreated here; filled regions are handled by
    // SettingGeometryToNewFamily after its commit.
    foreach (var geometryObject in envPlantingGeometry.Geometries)
    {
      //here we write only Env Model and Symbolic Curves, it is done only because all geometry from 2dview could be transformed to standard view by PlantMix,
      //so it is the easiest and ok way to create only thees since they are edited more often
      if (geometryObject is EnvModelCurve envModelCurve)
      {
        //but also these curves can have another start points as endpoints
        var curveIsNormal = CheckIfCurveCanBeCreatedInFamily(familyDocument, envModelCurve.EnvCurve);
        // Curves whose ends are too close in plan are skipped before creation.
        if (curveIsNormal)
        {
          // Each curve gets its own sketch plane built from the stored plane.
          var sketchPlane = SketchPlane.Create(familyDocument, envModelCurve.EnvPlane);
          var modelCurve = familyDocument.FamilyCreate.NewModelCurve(envModelCurve.EnvCurve, sketchPlane);
          // The stored line style is found or created in the target family; when that yields null
          // the curve keeps its default style.
          var lineStyle = CommonRevitBL.GetOrCreateLineStyle(familyDocument, envPlantingGeometry,
            envModelCurve.LineStyle);
          if (lineStyle != null!)
          {
            modelCurve.LineStyle = lineStyle;
          }

          curveArray.Append(modelCurve);
        }
      }
      else if (geometryObject is EnvSymbolicCurve symbolicCurve)
      {
        var curveIsNormal = CheckIfCurveCanBeCreatedInFamily(familyDocument, symbolicCurve.EnvCurve);

        // Symbolic curves are created directly and never added to the conversion array.
        if (curveIsNormal)
        {
          var sketchPlane = SketchPlane.Create(familyDocument, symbolicCurve.EnvPlane);
          var symCurve = familyDocument.FamilyCreate.NewSymbolicCurve(symbolicCurve.EnvCurve, sketchPlane);

          var lineStyle = CommonRevitBL.GetOrCreateLineStyle(familyDocument, envPlantingGeometry,
            symbolicCurve.LineStyle);
          if (lineStyle != null!)
          {
            symCurve.LineStyle = lineStyle;
          }
        }
      }
    }

    var previewSettings = familyDocument.GetDocumentPreviewSettings();
    //we have to replace preview view in document for avoiding problems with model curves conversion to symbolic
    previewSettings.PreviewViewId = doc.Id;

    // Conversion runs only when at least one model curve was created; regeneration comes first.
    if (curveArray.Size > 0)
    {
      familyDocument.Regenerate();
      try
      {
        // If conversion fails, the model curves are kept and not deleted.
        familyDocument.ConvertModelToSymbolicCurves(doc, curveArray);
      }
      catch (Exception)
      {
        // Returning here also skips deleting the model curves.
        return;
      }

      //then delete old geometry
      try
      {
        // Any failure while deleting the converted model curves is ignored.
        familyDocument.Delete(curveArray.Cast<ModelCurve>().Select(x => x.Id).ToArray());
      }
      catch (Exception)
      {
      }
    }
  }

  /// <summary>
  ///     Checking if curve lost after conversion because of too small distance(related with 1 element curve loops)
  /// </summary>
  /// <param name="familyDocument">Given family document</param>
  /// <param name="curve">Curve for preverification</param>
  /// <returns>If curve can be normally converted</returns>
  private static bool CheckIfCurveCanBeCreatedInFamily(Document familyDocument, Curve curve)
  {
    // Unbound curves, such as full circles, have no end points to compare and are always accepted.
    if (!curve.IsBound)
    {
      return true;
    }

    var startPoint = curve.GetEndPoint(0);
    var endPoint = curve.GetEndPoint(1);

    // Only the XY distance between the ends counts. With a tolerance of 0.01 the limit is 0.012,
    // so a curve from (0,0,0) to (0.01,0,5) is rejected despite its height, as is a long arc whose
    // ends nearly meet.
    var startPoint2D = new XYZ(startPoint.X, startPoint.Y, 0);
    var endPoint2D = new XYZ(endPoint.X, endPoint.Y, 0);

    return startPoint2D.DistanceTo(endPoint2D) > familyDocument.Application.ShortCurveTolerance * 1.2;
  }


  /// <summary>
  ///     Creating geometry referring to list from geometries in the family
  /// </summary>
  /// <param name="familyDocument">Document for creating new elements</param>
  /// <param name="envPlantingGeometry">Plantings geometry for recreation</param>
  /// <param name="geometryObjectsList">List with createable geometry objects</param>
  /// <param name="paintMaterials">A parameter showing that created top level elements get their materials</param>
  /// <returns>Combined geometry array for element recreation</returns>
  private static CombinableElementArray CreateElementsOnView(Document familyDocument,
    List<EnvGeometryObject> geometryObjectsList, EnvPlantingGeometry envPlantingGeometry, bool paintMaterials)
  {
    // Collects created combinable elements; the caller uses them when building a geom combination.
    var combinableElements = new CombinableElementArray();
    foreach (var geometryObject in geometryObjectsList)
    {
      // element stays null for objects that are not combinable (model curves, RPC data, direct
      // shapes), so they get no material either.
      CombinableElement? element = null;
      if (geometryObject is EnvExtrusion envExtrusion)
      {
        var sketchPlane = SketchPlane.Create(familyDocument, envExtrusion.EnvPlane);
        // The extrusion goes from the stored plane to the stored positive depth.
        element = familyDocument.FamilyCreate.NewExtrusion(envExtrusion.IsSolid, envExtrusion.Profile, sketchPlane,
          envExtrusion.Offset);
        combinableElements.Append(element);
      }
      else if (geometryObject is EnvRevolution envRevolution)
      {
        var sketchPlane = SketchPlane.Create(familyDocument, envRevolution.EnvPlane);

        element = familyDocument.FamilyCreate.NewRevolution(envRevolution.IsSolid, envRevolution.Profile, sketchPlane,
          envRevolution.Axis, envRevolution.StartAngle, envRevolution.EndAngle);
        combinableElements.Append(element);
      }
      else if (geometryObject is EnvSweptBlend envSweptBlend)
      {
        var sketchPlane = SketchPlane.Create(familyDocument, envSweptBlend.PathPlane);
        // The stored profile loop lists are wrapped into SweepProfile objects for the swept blend.
        var bottomSketchPlane = familyDocument.Application.Create.NewCurveLoopsProfile(envSweptBlend.BottomProfile);
        var topSketchPlane = familyDocument.Application.Create.NewCurveLoopsProfile(envSweptBlend.TopProfile);

        element = familyDocument.FamilyCreate.NewSweptBlend(envSweptBlend.IsSolid, envSweptBlend.Path, sketchPlane,
          bottomSketchPlane, topSketchPlane);
        combinableElements.Append(element);
      }
      else if (geometryObject is EnvSweep envSweep)
      {
        var sketchPlane = SketchPlane.Create(familyDocument, envSweep.PathPlane);
        var profileSketchPlane = familyDocument.Application.Create.NewCurveLoopsProfile(envSweep.Profile);

        // The profile is attached at the start of the path, using loop index 0 of the path.
        element = familyDocument.FamilyCreate.NewSweep(envSweep.IsSolid, envSweep.SweepPath, sketchPlane, profileSketchPlane, 0, ProfilePlaneLocation.Start);
        combinableElements.Append(element);
      }
      else if (geometryObject is EnvBlend envBlend)
      {
        var sketchPlane = SketchPlane.Create(familyDocument, envBlend.BlendPlane);

        // NewBlend takes the top profile before the base profile.
        element = familyDocument.FamilyCreate.NewBlend(envBlend.IsSolid, envBlend.TopProfile,
          envBlend.BaseProfile, sketchPlane);
        combinableElements.Append(element);
      }
      else if (geometryObject is EnvFreeForm envFreeForm)
      {
        if (envFreeForm.GeometryPrimitive is EnvSolid envSolid)
        {
          element = FreeFormElement.Create(familyDocument, envSolid.Solid);
          if (envFreeForm.Axis != null!)
          {
            // The move comes before the rotation because the rotation axis is given in the moved
            // position.
            ElementTransformUtils.MoveElement(familyDocument, element.Id, envFreeForm.MoveVector);
            ElementTransformUtils.RotateElement(familyDocument, element.Id, envFreeForm.Axis, envFreeForm.Angle);
          }

          combinableElements.Append(element);
        }
      }
      else if (geometryObject is EnvModelCurve envModelCurve)
      {
        // Model curves read from the 3D view are recreated but not combined or painted.
        var sketchPlane = SketchPlane.Create(familyDocument, envModelCurve.EnvPlane);
        var modelCurve = familyDocument.FamilyCreate.NewModelCurve(envModelCurve.EnvCurve, sketchPlane);
        var lineStyle =
          CommonRevitBL.GetOrCreateLineStyle(familyDocument, envPlantingGeometry, envModelCurve.LineStyle);
        if (lineStyle != null!)
        {
          modelCurve.LineStyle = lineStyle;
        }
      }
      else if (geometryObject is EnvRPCFamily envRpcFamily) //you can't write rpc in combinableElements
      {
        var currentFamily = familyDocument.OwnerFamily;
        if (currentFamily != null!)
        {
          var componentOptions = currentFamily.get_Parameter(ComponentOptionsParameter);
          if (componentOptions != null!)
          {
            // Switches the owner family's component option to the value 4 and writes the stored
            // RPC path and settings into the family parameters when those parameters exist.
            componentOptions.Set(4);
            var pathParameter = familyDocument.FamilyManager.get_Parameter(RpcPathParameter);
            if (pathParameter != null!)
            {
              familyDocument.FamilyManager.Set(pathParameter, envRpcFamily.RpcPath);
            }

            var settingsParameter = familyDocument.FamilyManager.get_Parameter(RpcSettingsParameter);
            if (settingsParameter != null!)
            {
              familyDocument.FamilyManager.Set(settingsParameter, envRpcFamily.RpcSettings);
            }
          }
        }
      }
      else if (geometryObject is EnvDirectShape envDirectShape)
      {
        // Falls back to the generic model category when no category was stored.
        var categoryId = envDirectShape.CategoryId ??
                         new ElementId(BuiltInCategory.OST_GenericModel);
        var directShape = DirectShape.CreateElement(familyDocument, categoryId);

        foreach (var geometryPrimitive in envDirectShape.GeometryPrimitives)
        {
          // Each primitive is appended separately, turned back into a Revit geometry object by its
          // own GetRevitGeometryObject.
          directShape.AppendShape(new[] { geometryPrimitive.GetRevitGeometryObject() });
        }

        // The stored move and rotation put the shape where the nested instance placed it, moving
        // before rotating as for free forms.
        if (envDirectShape.Axis != null!)
        {
          ElementTransformUtils.MoveElement(familyDocument, directShape.Id, envDirectShape.MoveVector);
          ElementTransformUtils.RotateElement(familyDocument, directShape.Id, envDirectShape.Axis, envDirectShape.Angle);
        }
      }
      else if (geometryObject is EnvGeomCombination envGeomCombination)
      {
        // Members are created recursively without materials; a null planting geometry is passed,
        // so member line styles cannot be looked up there.
        var elementArray = CreateElementsOnView(familyDocument, envGeomCombination.GeometryCombinationList, null!, false);
        // Only two or more created members are combined. A lone member stays in the family
        // uncombined and is not added to the returned array.
        if (elementArray.Size > 1)
        {
          element = familyDocument.CombineElements(elementArray);
          combinableElements.Append(element);
        }
      }

      //set materials for elements if needed. This set is done only for elements directly on top level. Child geometry will not have associated parameters
      if (paintMaterials)
      {
        if (element != null!)
        {
          ParametersBL.PaintElementWithMaterial(envPlantingGeometry, element, geometryObject);
        }
      }
    }

    return combinableElements;
  }
}

using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;

namespace ModifyTopography.Geometry
{
   internal static class HostObjectFunctions
   {
      /// <summary>
      /// This function retrieves the HostObject (for now, just Floor objects uses this) boundary's curves 
      /// list organized in a list of CurveLoop. CurveLoop are the closed curve's lists that we call contours. 
      /// Attention, contours are not inherint closed curves, so they are not necessarily colsed curves, in orde to be a
      /// closed curve, there are functions to do like ContourGeometry.IsClosed() and available for most geometric class
      /// elements as Autodesk.Revit.DB.Face, Autodesk.Revit.DB.Solid and many others geometric classes for
      /// Revit context.
      /// </summary>
      public static List<CurveLoop> GetBoundaryContours
      (
         HostObject sourceElement
      )
      {
         // ------------------------------------------------------------------------------------
         // Get geometry from sourceElement, i.e., retrieve all geometric informations
         // ------------------------------------------------------------------------------------
         var geometryElem = sourceElement.get_Geometry
         (
            new Options()
            {
               ComputeReferences = true,
               IncludeNonVisibleObjects = true
            }
         );
         // ------------------------------------------------------------------------------------
         // Cast all geometry objects to extract solid geometries, it's necessary to filter the solids, removing 
         // unraw solids
         // ------------------------------------------------------------------------------------
         var unrawSolidDirtyList = geometryElem.Where(x => x is Solid).Cast<Solid>().ToList();
         // Solids with zero volume after rounding to six places are dropped, leaving only real
         // bodies.
         var unrawSolidsList = unrawSolidDirtyList.Where(x => System.Math.Round(x.Volume, 6) > 0).ToList();

         // ------------------------------------------------------------------------------------
         // Retrieve the faces representing the top faces of hostObject (fine because for now, we just work with 
         // Floor family topography)
         // ------------------------------------------------------------------------------------
         var topFacesList = HostObjectUtils.GetTopFaces(sourceElement).ToList();
         // ------------------------------------------------------------------------------------  
         //  Get stable representations from each top faces references, we will use this to test if a face is a top 
         //  face from the boundary extraction solid also to test
         // ------------------------------------------------------------------------------------  
         var topFacesStableRepresentations =
            new HashSet<string>
            (
               topFacesList.Select(x => x.ConvertToStableRepresentation(sourceElement.Document))
            );

         // ------------------------------------------------------------------------------------   
         // Get the curves that represent boundaries of the solid
         // ------------------------------------------------------------------------------------
         var boundaryCurves = unrawSolidsList.First().Edges.Cast<Edge>().ToList()
            .Select(x => GetBoundaryCurve(sourceElement.Document, x, topFacesStableRepresentations)).Where(x => x != null)
            .ToList();
         // ------------------------------------------------------------------------------------
         // Make a curve loop from the boundary curves and select only closed loops
         // ------------------------------------------------------------------------------------
         var curveLoopsList = CurveFunctions.CreateCurveLoops(boundaryCurves);
         // Null loops and open chains are discarded, so the caller receives only closed outlines,
         // and possibly an empty list.
         var closedCurveLoops = curveLoopsList.Where(x => x != null).Where(x => !x.IsOpen()).ToList();
         return closedCurveLoops;
      }

      /// <summary>
      /// This function retrieves the side faces edge as curve. Only selects sides faces that pertains to topographic
      /// surface top face.
      /// </summary>
      public static Curve GetBoundaryCurve
      (
         Document doc,
         Edge edge,
         HashSet<string> topFacesReferences
      )
      {
         // ------------------------------------------------------------------------------------
         // Select faces from edge
         // ------------------------------------------------------------------------------------
         try
         {
            // An edge has two adjacent faces, at index 0 and 1. A face without a reference yields
            // a null key, which is never in the set.
            var faces = Enumerable.Range(0, 2).Select(i => edge.GetFace(i))
               .Where(x => x is object)
               .Where(x => topFacesReferences.Contains(x.Reference?.ConvertToStableRepresentation(doc)))
               .Where(x => x is object)
               .ToList();

            // Exactly one adjacent top face marks an outline edge. An edge shared by two top faces
            // is interior, and one with none lies on a side or the bottom.
            if (faces.Count.Equals(1))
               return edge.AsCurveFollowingFace(faces.First());

            return null;
         }
         catch (System.Exception)
         {
         }

         // Any exception from face or reference lookup is treated as a non-boundary edge.
         return null;
      }
   }
}

/*
 * Turns references to Revit elements, including elements inside linked models, into closed curve
 * loops or into a generic-model DirectShape. GetCurveLoopsFromReferences resolves each reference
 * to an element and a link transform. It then picks an extraction helper by element type: top
 * faces of host objects, mesh boundaries of topography and direct shapes, or boundary segments of
 * areas and zones. It moves the loops into host coordinates and can inflate them.
 * CreateDirectShape resolves references the same way but gathers geometry objects, extruding area
 * and zone boundaries into thin solids, and writes them into a new DirectShape. ChainCurveLoops
 * and TryAppendCurve join loose curves end to end for the mesh and top-face routes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FilledRegionMy.Entities;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using DisperseElementsNew.Common.Geometry;

internal static class CurveLoopExtractor
{
 private static double DefaultTolerance = 0.001;

 /// <summary>
 /// Returns the loops of every reference in b. c is an offset distance, and zero skips inflation.
 /// Elements of types not matched by the switch contribute nothing. If inflation throws, e is never
 /// reassigned, so the uninflated loops are returned.
 /// </summary>
 public static List<CurveLoop> GetCurveLoopsFromReferences(Document a, IList<Reference> b, double c)
 {
  var e = new List<CurveLoop>();
  foreach (var id in b)
  {
   var p = a.GetElement(id);
   var q = Transform.Identity;
   var r = p as RevitLinkInstance;
   // For a link instance, LinkedElementId names the element inside the linked document. Its loops
   // come out in link coordinates, and q later carries them into the host. Unloaded links or
   // missing linked elements are skipped.
   if (r != null)
   {
    var s = r.GetLinkDocument();
    if (!(s?.IsValidObject ?? false)) continue;
    var t = s.GetElement(id.LinkedElementId);
    if (!(t?.IsValidObject ?? false)) continue;
    p = t;
    q = r.GetTotalTransform();
   }
   var u = new List<CurveLoop>();
   switch (p)
   {
    case TopographySurface fb:
     u = GetTopographyCurveLoops(fb);
     break;
    case HostObject jb:
     // Host objects contribute only the loops around their top faces.
     u = jb.GetTopFaceLoops();
     break;
    case Area area:
     u = GetAreaCurveLoops(area);
     break;
    case Zone zone:
     u = GetZoneCurveLoops(zone);
     break;
    case DirectShape ds:
     // For a DirectShape, only the mesh pieces of its geometry are traced, each through
     // GetMeshCurveLoops.
     var fc = ds.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true });
     var gc = fc.Where(x => x is Mesh);
     foreach (var o in gc)
     {
      if (o is Mesh mesh)
      {
       u.AddRange(GetMeshCurveLoops(mesh));
      }
      else if (o is Solid solid)
      {
       var hc = solid.Faces.Cast<Face>().Where(c2 => c2 is PlanarFace).Cast<PlanarFace>().Where(c3 => c3 is PlanarFace).ToList();
       if (hc.Count.Equals(1))
       {
        u.AddRange(hc.First().GetEdgesAsCurveLoops());
       }
      }
     }
     break;
   }

   u = u.Select(f => f).Where(x => x != null).ToList();
   // Non-linked elements keep the identity transform, so their loops stay where they are.
   u = u.Select(x => CurveLoop.CreateViaTransform(x, q)).ToList();
   e.AddRange(u);
  }

  if (!c.Equals(0.0))
  {
   try
   {
    e = OffsetCurveLoops.InflateCurveLoops(e, c);
   }
   catch
   {
   }
  }
  List<CurveLoop> l = (from g in e where g != null select g).ToList();
  return l;
 }

 /// <summary>
 /// Builds one loop per boundary segment list, measured at finish faces. If any step throws, such
 /// as appending a curve that does not meet the previous one, all loops are discarded and an empty
 /// list is returned.
 /// </summary>
 public static List<CurveLoop> GetAreaCurveLoops(Area a)
 {
  try
  {
   var fd = new List<CurveLoop>();
   var gd = a.GetBoundarySegments(new SpatialElementBoundaryOptions { SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish }) ;
   foreach (var b in gd)
   {
    var hd = new CurveLoop();
    foreach (var c in b)
    {
     Curve d = c.GetCurve();
     hd.Append(d);
    }

    fd.Add(hd);
   }

   return fd;
  }
  catch
  {
  }

  return new List<CurveLoop>();
 }

 /// <summary>
 /// Collects the boundary loops of the zone's spaces. When the zone has no spaces, it falls back to
 /// areas whose parameter string equals the zone name, ignoring case. Because id lives outside the
 /// try, an exception returns the loops gathered so far.
 /// </summary>
 public static List<CurveLoop> GetZoneCurveLoops(Zone a)
 {
  var id = new List<CurveLoop>();
  try
  {
   var ie = new SpatialElementBoundaryOptions { SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish };
   var jd = a.Spaces.Cast<Space>().Any();
   if (jd)
   {
    foreach (Space kd in a.Spaces)
    {
     id.AddRange(GetSpatialCurveLoops(kd, ie));
    }
   }
   else
   {
    var ra2 = new FilteredElementCollector(a.Document).OfCategory(BuiltInCategory.OST_Areas).OfClass(typeof(SpatialElement));
    var sa = ra2.Cast<Area>();
    var ld = sa.Where(a2 => string.Equals(a2.get_Parameter((BuiltInParameter)(-1114300))?.AsString(), a.Name, StringComparison.OrdinalIgnoreCase));
    foreach (Area area in ld)
    {
     id.AddRange(GetSpatialCurveLoops(area, ie));
    }
   }
  }
  catch
  {
  }
  return id;
 }

 private static List<CurveLoop> GetSpatialCurveLoops(SpatialElement a, SpatialElementBoundaryOptions b)
 {
  var pd = new List<CurveLoop>();
  var qd = a.GetBoundarySegments(b);
  // A null boundary gives an empty list. This helper has no catch, so exceptions reach the
  // caller's try.
  if (qd == null)
   return pd;
  foreach (var x in qd)
  {
   var ed = new CurveLoop();
   foreach (var f in x)
   {
    ed.Append(f.GetCurve());
   }  
   pd.Add(ed);
  }
  return pd;
 }

 /// <summary>
 /// Only the first mesh of the topography geometry is used. When there is none, GetMeshCurveLoops
 /// receives null and returns an empty list.
 /// </summary>
 public static List<CurveLoop> GetTopographyCurveLoops(TopographySurface a)
 {
  var fe = a.get_Geometry(new Options())
   .OfType<Mesh>()
   .FirstOrDefault();
  var ge = GetMeshCurveLoops(fe);
  return ge;
 }

 /// <summary>
 /// Tries two strategies. First it converts the mesh to a g3 DMesh and walks its boundary loops,
 /// flattening vertices to Z = 0 and merging points equal at two decimals. If that yields loops
 /// they are returned; an empty result or an exception falls through to the triangle-edge method
 /// below.
 /// </summary>
 public static List<CurveLoop> GetMeshCurveLoops(Mesh a)
 {
  if (a == null)
   return new List<CurveLoop>();
  try
  {
   var he = GeometryExtensions.ToDMesh(a);
   if (he != null)
   {
    var ke = new List<CurveLoop>();
    var me = new g3.MeshBoundaryLoops(he, true);
    foreach (var ne in me)
    {
     var og = RevitExtensions.DistinctByRoundingXYZ(
       ne.Vertices.Select(ax => CurveSampling.WithZ(MeshGeometryExtensions.ToXYZ(he.GetVertex(ax)), 0d)), 2)
      .ToList();
     // Fewer than three distinct points cannot enclose an area, so the loop is skipped.
     if (og.Count < 3)
     {
      continue;
     }
     var qa2 = new List<Curve>();

     for (var i = 0; i < og.Count; i++)
     {
      // The index wraps so the last point joins the first and closes the loop; with four points, i
      // = 3 pairs with 0.
      var x = i.Equals(og.Count - 1) ? 0 : i + 1;
      var size = og[i].DistanceTo(og[x]);
      // Segments shorter than the tolerance are dropped because Line.CreateBound rejects lines
      // that are too short.
      if (size >= UnitConstants.Tolerance)
      {
       qa2.Add(Line.CreateBound(og[i], og[x]));
      }
     }
     var ra = CurveLoop.Create(qa2);
     if (qa2 != null)
      ke.Add(ra);
    }
    if (CollectionUtils.jm(ke))
    {
     return ke;
    }
   }
  }
  catch
  {
  }
  // Fallback: every triangle contributes its three edges with vertex indices. Grouping relies on
  // TriangleEdge equality, and edges whose group has exactly one member are kept, since an edge
  // shared by two triangles is interior.
  var se = new List<TriangleEdge>();
  Parallel.For(0, a.NumTriangles,
   q =>
   {
    var r = a.get_Triangle(q);
    for (int u = 0; u < 3; u++)
    {
     int x = u.Equals(2) ? 0 : u + 1;
     XYZ ss = r.get_Vertex(u);
     XYZ st = r.get_Vertex(x);
     uint su = r.get_Index(u);
     uint sv = r.get_Index(x);
     var sw = new TriangleEdge(ss, st, su, sv, null);
     // Parallel.For runs iterations concurrently and List is not thread-safe, so adds are locked.
     // The resulting order varies from run to run, which grouping does not depend on.
     lock (se)
     {
      se.Add(sw);
     }
    }
   });

  var te = se
   .GroupBy(g => g)
   .AsParallel()
   .Where(g => g.Count() == 1)
   .Select(g => g.First())
   .ToList();

  var ue = new List<Curve>();

  foreach (var t in te)
  {
   if (t.PointA.DistanceTo(t.PointB) >= UnitConstants.Tolerance)
   {
    try
    {
     var ux = Line.CreateBound(t.PointA, t.PointB);
     ue.Add(ux);
    }
    catch
    {
    }
   }
  }
  // Boundary lines are chained without reversal, and open chains or nulls are dropped. Unlike the
  // first strategy, these loops keep the mesh's Z values.
  var vx = ChainCurveLoops(ue, false, null).Where(rx => rx != null && !rx.IsOpen());
  var wx = vx.ToList();
  return wx;
 }

 /// <summary>
 /// Collects the start points of every edge on every face, merges points equal at three decimals,
 /// and sorts by X, then Y, then Z so the order does not depend on face order.
 /// </summary>
 public static List<XYZ> GetSolidPoints(Solid a)
 {
  List<CurveLoop> b = (from c in a.Faces.Cast<Face>()
           from d in c.GetEdgesAsCurveLoops()
           select d)
   .ToList();
  var e = RevitExtensions.DistinctByRoundingXYZ(b.SelectMany(d => d.Select(g => g.GetEndPoint(0))), 3);

  var f = e.OrderBy(r => r.X)
      .ThenBy(s => s.Y)
   .ThenBy(t => t.Z)
   .ToList();
  return f;
 }

 /// <summary>
 /// Tessellates every curve, moves all points to height b, merges points equal at nine decimals,
 /// drops near-duplicate neighbours, and rebuilds the loop from straight lines. Returns null for an
 /// empty loop, under two points, or a failed CurveLoop.Create.
 /// </summary>
 public static CurveLoop SimplifyCurveLoop(this CurveLoop a, double b)
 {
  if (a?.Any() != true)
   return null;

  var c = RevitExtensions.DistinctByRoundingXYZ(
    a.SelectMany(r => r.Tessellate()).Select(d => CurveSampling.WithZ(d, b)), 9)
   .ToList();

  // i advances only when the gap to its successor is long enough. Otherwise the successor is
  // removed and i is retested against the new neighbour; for points A, B (very near A), C, B is
  // removed and A is then compared with C.
  for (int i = 0; i < c.Count;)
  {
   var x = i.Equals(c.Count - 1) ? 0 : i + 1;
   var size = c[i].DistanceTo(c[x]);
   if (size >= UnitConstants.Tolerance)
   {
    i++;
   }
   else
   {
    c.RemoveAt(x);
   }
  }

  // With exactly two points the loop becomes A→B plus B→A.
  if (c.Count < 2)
   return null;
  var e = new List<Curve>();

  for (var i = 0; i < c.Count; i++)
  {
   var x = i.Equals(c.Count - 1) ? 0 : i + 1;

   try
   {
    var f = Line.CreateBound(c[i], c[x]);

    e.Add(f);
   }
   catch
   {
   }
  }

  if (CollectionUtils.jm(e))
  {
   try
   {
    var fx = CurveLoop.Create(e);
    return fx;
   }
   catch
   {
    return null;
   }
  }
  return null;
 }

 /// <summary>
 /// Collects host-coordinate geometry for each valid reference, applying the link transform to
 /// linked elements. Returns null when nothing was collected; otherwise it hands off to the
 /// geometry overload.
 /// </summary>
 public static Element CreateDirectShape(Document a, IList<Reference> b, string c)
 {
  var fx = new List<GeometryObject>();
  foreach (Reference id in b)
  {
   var p = a.GetElement(id);
   if (p?.IsValidObject != true)
    continue;
   if (p is RevitLinkInstance ri)
   {
    var gx = ri.GetLinkDocument();
    if (gx?.IsValidObject != true)
     continue;
    var hx = gx.GetElement(id.LinkedElementId);
    if (hx?.IsValidObject != true)
     continue;
    var ki = GetElementGeometry(hx, ri.GetTotalTransform());
    fx.AddRange(ki);
   }
   else
   {
    var mi = GetElementGeometry(p, Transform.Identity);
    fx.AddRange(mi);
   }
  }

  fx = fx.Where(x => x != null).ToList();
  if (!CollectionUtils.jm(fx))
   return null;
  var result = CreateDirectShape(a, fx, c);
  return result;
 }

 /// <summary>
 /// Topography gives its first non-null geometry object transformed when it is a mesh, or a null
 /// entry that callers filter out. Rooms, floors, direct shapes, roofs, ceilings and spaces give
 /// their full transformed geometry. Areas and zones give an extruded solid built from their
 /// boundaries. Everything else gives an empty list.
 /// </summary>
 private static List<GeometryObject> GetElementGeometry(Element a, Transform b)
 {
  if (a is TopographySurface ji)
  {
   var ni = ji.get_Geometry(new Options()
   {
    ComputeReferences = true,
    IncludeNonVisibleObjects = true
   });
   var oi = ni.FirstOrDefault(x => x != null);
   var pi = oi as Mesh;
   pi = pi?.get_Transformed(b);
   return new List<GeometryObject>
   {
     pi
   };
  }

  if (a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms ||
     a is Floor ||
     a is DirectShape ||
     a is RoofBase ||
     a is Ceiling ||
     a is Space)
  {
   var mi = a.get_Geometry(new Options()
   {
    ComputeReferences = true,
    IncludeNonVisibleObjects = true
   });

   if (mi == null)
    return new List<GeometryObject>();
   mi = mi.GetTransformed(b);
   var ni2 = mi.Where(c => c != null).ToList();
   return ni2;
  }

  if (a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Areas ||
     a is Zone)
  {
   var oi = GetSolidFromElement(a, b);

   return new List<GeometryObject>
   {
     oi
   };
  }

  return new List<GeometryObject>();
 }

 /// <summary>
 /// Only Area and Zone are handled; any other type or any exception gives null.
 /// </summary>
 private static Solid GetSolidFromElement(Element a, Transform b)
 {
  try
  {
   switch (a)
   {
    case Area area :
     return GetAreaSolid(area, b);
    case Zone zone :
     return GetZoneSolid(zone, b);
    default:

     return null;
   }
  }
  catch (Exception)
  {
  }

  return null;
 }

 /// <summary>
 /// Transforms the zone's boundary curves, chains them into loops and extrudes the loops upward by
 /// UnitConstants.SmallOffset. Returns null when no loop forms.
 /// </summary>
 private static Solid GetZoneSolid(Zone a, Transform b)
 {
  var aw = a.Boundary
   .Cast<Curve>()
   .ToList();
  aw = aw.Select(c => c.CreateTransformed(b)).ToList();
  var cw = CurveLoopBuilder.BuildCurveLoops(aw, false, null)
   .Where(x => x != null);
  var bw = cw.Where(x => x != null).ToList();

  if (!CollectionUtils.jm(bw))
   return null;

  var result = GeometryCreationUtilities.CreateExtrusionGeometry(bw, XYZ.BasisZ, UnitConstants.SmallOffset);
  return result;
 }

 private static Solid GetAreaSolid(Area a, Transform b)
 {
  try
  {
   // Boundary locations are tried in this order, and the loop stops at the first location that
   // yields any loops.
   var ew = new List<SpatialElementBoundaryOptions>()
   {
     new SpatialElementBoundaryOptions()
     {
       StoreFreeBoundaryFaces = false,
       SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish
     } ,
     new SpatialElementBoundaryOptions()
     {
       StoreFreeBoundaryFaces = false,
       SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.CoreBoundary
     },
     new SpatialElementBoundaryOptions()
     {
       StoreFreeBoundaryFaces = false,
       SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.CoreCenter
     },
     new SpatialElementBoundaryOptions()
     {
       StoreFreeBoundaryFaces = false,
       SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Center
     }
   };

   var fw = new List<CurveLoop>();

   foreach (var by in ew)
   {
    var gw = new List<CurveLoop>();

    var hw = a.GetBoundarySegments(by);

    foreach (var id in hw)
    {
     try
     {
      var iw = id.Select(rw => rw.GetCurve()).ToList();
      var jw = CurveLoopBuilder.BuildCurveLoops(iw, false, null)
       .Where(rx => rx != null);
      gw.AddRange(jw);
     }
     catch (Exception)
     {
     }
    }

    var ry = gw.Where(z => z != null).ToList();
    fw = ry;

    if (CollectionUtils.jm(fw))
     break;
   }

   if (!CollectionUtils.jm(fw))
    return null;

   var lw = new List<CurveLoop>();

   // Each loop is tessellated, short segments are removed, and the points are rejoined by straight
   // lines with a wraparound closing edge. Loops left with fewer than three points are skipped.
   foreach (var kw in fw)
   {
    try
    {
     var mw = kw.SelectMany(z => z.Tessellate());
     var nw = RevitExtensions.RemoveShortSegments(mw, UnitConstants.Tolerance).ToList();

     if (nw.Count < 3)
      continue;

     var ow = new List<Curve>();

     for (var i = 0; i < nw.Count; i++)
     {
      var x = i.Equals(nw.Count - 1) ? 0 : i + 1;

      ow.Add(Line.CreateBound(nw[i], nw[x]));
     }
     var pw = CurveLoop.Create(ow);
     lw.Add(pw);
    }
    catch
    {
    }

    if (CollectionUtils.jm(lw))
     fw = lw;
   }

   var qw = GeometryCreationUtilities.CreateExtrusionGeometry(fw, XYZ.BasisZ, UnitConstants.SmallOffset);
   return qw;
  }
  catch
  {
  }

  return null;
 }

 /// <summary>
 /// Creates a generic-model DirectShape and sets its geometry. If that throws, it triangulates the
 /// faces of any solids and keeps only the pieces IsValidShape accepts. Any outer exception is
 /// swallowed, and rw is returned as it stands, which may be null or an element without geometry.
 /// </summary>
 public static DirectShape CreateDirectShape(Document a, IList<GeometryObject> b, string c)
 {
  DirectShape rw = null;

  try
  {
   var sw = new Transaction(a);

   // A transaction starts only when the document is not already modifiable. It is committed only
   // if started here, leaving any enclosing transaction to its owner.
   if (!a.IsModifiable)
    sw.Start(ConstantPool.adp(469155323));

   rw = DirectShape.CreateElement(a, new ElementId(BuiltInCategory.OST_GenericModel));

   try
   {
    RevitExtensions.SetDirectShapeGeometry(rw, b, true);
   }
   catch (Exception)
   {
    var tw = b
     .Where(f => f is Solid)
     .Cast<Solid>()
     .ToList();

    var uw = CollectionUtils.jm(tw);

    if (uw)
    {
     try
     {
      var vw = tw
       .SelectMany(f => f.Faces.Cast<Face>())
       .Where(f => f != null)
       .Select(f => f.Triangulate())
       .Where(f => f != null)
       .Cast<GeometryObject>()
       .Where(f => rw.IsValidShape(new List<GeometryObject> { f }))
       .ToList();

      var ww = CollectionUtils.jm(vw);
      if (ww)
      {
       RevitExtensions.SetDirectShapeGeometry(rw, vw, true);
      }
     }
     catch (Exception)
     {
     }
    }
   }

   try
   {
    rw?.SetName(c);
   }
   catch (Exception)
   {
   }

   var xw = sw.HasStarted();

   if (xw)
    sw.Commit();
  }
  catch (Exception)
  {
  }

  return rw;
 }

 /// <summary>
 /// True when the host has any cutting solid, void-instance cut, insert (all four search flags on)
 /// or dependent Opening; false if any query throws.
 /// </summary>
 public static bool HasCuts(this HostObject a)
 {
  try
  {
   var ax = SolidSolidCutUtils.GetCuttingSolids(a);
   var bx = InstanceVoidCutUtils.GetCuttingVoidInstances(a);
   var cx = a.FindInserts(true, true, true, true);
   var dx = a.GetDependentElements(new ElementClassFilter(typeof(Opening)));

   return
     ax.Any() ||
     bx.Any() ||
     cx.Any() ||
     dx.Any();
  }
  catch (Exception)
  {
  }

  return false;
 }

 /// <summary>
 /// Returns the profile of the host's first dependent Sketch, or an empty list when there is none
 /// or a call fails.
 /// </summary>
 public static List<CurveLoop> GetSketchProfile(this HostObject a)
 {
  try
  {
   var ex = a.GetDependentElements(new ElementClassFilter(typeof(Sketch)))
    .FirstOrDefault();

   if (ex == null)
    return new List<CurveLoop>();
   var fx = a.Document.GetElement(ex) as Sketch;

   if (fx?.IsValidObject == true)
    return RevitExtensions.ToCurveLoops(fx.Profile);
  }
  catch (Exception)
  {
  }

  return new List<CurveLoop>();
 }

 /// <summary>
 /// Takes the first solid of the host's geometry and keeps each edge that borders exactly one top
 /// face. It chains those edges and returns closed loops longer than 0.5 in internal length units.
 /// </summary>
 public static List<CurveLoop> GetTopFaceLoops(this HostObject a)
 {
  try
  {
   var rx = a.get_Geometry(new Options()
    {
     ComputeReferences = true,
     IncludeNonVisibleObjects = true
    })
    .Where(x => x is Solid)
    .Cast<Solid>()
    .Where(s => s != null)
    .FirstOrDefault();

   if (rx == null)
    return new List<CurveLoop>();

   var topFaces = HostObjectUtils.GetTopFaces(a).ToList();

   // References are compared through their stable string form because separate calls return
   // distinct Reference objects for the same face.
   var topFacesStableHashSet = new HashSet<string>(topFaces.Select(tf => tf.ConvertToStableRepresentation(a.Document)));
   var edgesCurves = rx.Edges.Cast<Edge>()
    .ToList()
    .Select(f => GetEdgeCurve(a.Document, f, topFacesStableHashSet))
    .Where(x => x != null)
    .ToList();

   var curveLoops = ChainCurveLoops(edgesCurves, false, null)
    .Where(x => x != null)
    .Where(x => !x.IsOpen())
    .Where(x => x.GetExactLength() > 0.5);

   var hx = curveLoops.ToList();

   return hx;
  }
  catch (Exception)
  {
  }

  return new List<CurveLoop>();
 }

 /// <summary>
 /// Returns null unless exactly one of the edge's two faces is a top face, so edges inside the top
 /// region or away from it are skipped. AsCurveFollowingFace orients the curve along that face,
 /// which lets chaining work without reversal.
 /// </summary>
 private static Curve GetEdgeCurve(Document a, Edge b, HashSet<string> c)
 {
  var faces = Enumerable.Range(0, 2)
   .Select(i => b.GetFace(i))
   .Where(face => face?.Reference != null && c.Contains(face.Reference.ConvertToStableRepresentation(a)))
   .ToList();

  if (!faces.Count.Equals(1))
   return null;

  var curveExt = b.AsCurveFollowingFace(faces.First());

  return curveExt;
 }

 /// <summary>
 /// Lazily yields one result per chain, and nothing runs until enumeration. It consumes iCurves,
 /// removing curves from the caller's list as it goes. Chains under three curves, or ones
 /// CurveLoop.Create rejects, yield null for callers to filter.
 /// </summary>
 public static IEnumerable<CurveLoop> ChainCurveLoops(IList<Curve> iCurves, bool reverseCurve, double? iTolerance)
 {
  var tolerance = iTolerance ?? UnitConstants.Tolerance;

  while (iCurves.Count > 0)
  {
   var curve = iCurves[0];
   iCurves.RemoveAt(0);

   var loop = new List<Curve> { curve };

   // Grows the chain until no remaining curve touches either end.
   while (TryAppendCurve(iCurves, loop, reverseCurve, tolerance))
   {
   }

   CurveLoop curveLoop = null;
   if (loop.Count >= 3)
   {
    try
    {
     curveLoop = CurveLoop.Create(loop);
    }
    catch
    {
    }
   }

   yield return curveLoop;
  }
 }

 /// <summary>
 /// Scans the remaining curves for the first one that continues the chain's end or leads into its
 /// start. With reverseCurve, it also matches flipped orientations and inserts a reversed copy.
 /// Each call adds at most one curve and returns false when none fits.
 /// </summary>
 private static bool TryAppendCurve(
  IList<Curve> iCurves,
  IList<Curve> iResult,
  bool reverseCurve,
  double tolerance
  )
 {
  if (iResult?.Any() != true)
   return false;

  var firstRes = iResult.FirstOrDefault();
  var lastRes = iResult.LastOrDefault();

  for (var i = 0; i < iCurves.Count; i++)
  {
   var curveToAdd = iCurves[i];

   var d = lastRes.GetEndPoint(1).DistanceTo(curveToAdd.GetEndPoint(0));

   if (d < tolerance)
   {
    iResult.Add(curveToAdd);
    // Removing during the scan is harmless because the method returns right after.
    iCurves.Remove(curveToAdd);

    return true;
   }
   d = firstRes.GetEndPoint(0).DistanceTo(curveToAdd.GetEndPoint(1));

   if (d < tolerance)
   {
    iResult.Insert(0, curveToAdd);
    iCurves.Remove(curveToAdd);

    return true;
   }

   if (reverseCurve)
   {
    d = firstRes.GetEndPoint(0).DistanceTo(curveToAdd.GetEndPoint(0));

    if (d < tolerance)
    {
     iResult.Insert(0, curveToAdd.CreateReversed());
     iCurves.Remove(curveToAdd);

     return true;
    }
    d = lastRes.GetEndPoint(1).DistanceTo(curveToAdd.GetEndPoint(1));

    if (d < tolerance)
    {
     iResult.Add(curveToAdd.CreateReversed());
     iCurves.Remove(curveToAdd);

     return true;
    }
   }
  }

  return false;
 }
}

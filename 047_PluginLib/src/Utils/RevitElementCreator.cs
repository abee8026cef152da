/*
 * Builds Revit geometry and views: a semi-transparent generic-model DirectShape from a solid, a
 * square slab extruded from a plane, a section view along a line, a named 3D view, and mirrored
 * copies of elements. CreateSolid takes its outline from _CreateRectangle, and CreateSectionByLine
 * takes its box orientation from CreateSectionTransform. Mirroring relies on shared static state:
 * SafeMirrorElements subscribes Doc_DocumentChanged before its transaction, the handler overwrites
 * _elementIds with the added ids, and the method unsubscribes and returns that list. GetView3D and
 * SafeMirrorElements open their own transactions, while CreateDirectShapeFromSolid creates an
 * element without one, so its caller must already have a transaction open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using CSharpFunctionalExtensions;
using PluginLib.Extensions;
using PluginLib.Transact;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PluginLib.Utils
{
    public static class RevitElementCreator
    {
        /// <summary>
        /// Shared by every call of SafeMirrorElements; it stays null until a change event arrives
        /// and afterwards holds only the ids from the most recent event.
        /// </summary>
        private static List<ElementId> _elementIds;

        private static void Doc_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // The list is replaced, not appended to, so when several change events fire only the
            // last event's added ids are kept.
            _elementIds = e.GetAddedElementIds().ToList();
        }

        /// <summary>
        /// A null solid returns null before anything is created, and a null doc falls back to
        /// Glob.Doc.
        /// </summary>
        public static DirectShape CreateDirectShapeFromSolid(this Solid solid, Document doc = null, string shapeName = "New shape")
        {
            if (solid == null)
                return null;

            if (doc == null)
                doc = Glob.Doc;

            ElementId cateId;
            cateId = new ElementId(BuiltInCategory.OST_GenericModel);
            var ds = DirectShape.CreateElement(doc, cateId);
            var geolist = new List<GeometryObject> { solid };
            ds.SetShape(geolist, DirectShapeTargetViewType.Default);
            ds.Name = shapeName;
            try
            {
                // Family documents skip the override step; otherwise surface transparency 70 is
                // set on the override settings read for the shape in the active view, and any
                // error is logged so the shape is still returned.
                if (!doc.IsFamilyDocument)
                {
                    var graphic = ds._GetGraphicSettings();
                    graphic.SetSurfaceTransparency(70);
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, string.Empty);
            }
            return ds;
        }
        public static OverrideGraphicSettings _GetGraphicSettings(this Element elem)
        {
            OverrideGraphicSettings settings = elem.Document.ActiveView.GetElementOverrides(elem.Id);
            return settings;
        }




        /// <summary>
        /// The outline is a square centred on origin in the plane's X and Y axes, 5000 by 5000 by
        /// the rectangle defaults, extruded along the plane normal; a negative thin flips the
        /// normal and uses its absolute value, so thin = -2 extrudes 2 along -normal.
        /// </summary>
        public static Solid CreateSolid(Plane plane, XYZ origin, double thin = 1)
        {
            var curveLoop = new List<CurveLoop>()
            {
                CurveLoop.Create(origin._CreateRectangle(plane).NormilizeCouture())
            };
            var normal = plane.Normal;
            if (thin < 0)
            {
                normal = normal.Negate();
                thin = Math.Abs(thin);
            }
            var solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoop, normal, thin);
            return solid;
        }
        /// <summary>
        /// The point is first moved back half the width along XVec and half the height along YVec
        /// to a corner, and each further line starts at the previous end, giving a closed loop; for
        /// the XY plane with origin (0,0,0) and width = height = 10 the corners run (-5,-5),
        /// (-5,5), (5,5), (5,-5) and back.
        /// </summary>
        public static List<Curve> _CreateRectangle(this XYZ pt, Plane plane, double width = 5000, double heght = 5000)
        {
            var ptX = plane.XVec;
            var ptY = plane.YVec;
            pt = pt._MoveXyzByVector(ptX, -width / 2)._MoveXyzByVector(ptY, -heght / 2);
            var ln1 = Line.CreateBound(pt, pt._MoveXyzByVector(ptY, heght));
            var curves = new List<Curve>();
            curves.Add(ln1);
            curves.Add(Line.CreateBound(curves.Last().GetEndPoint(1),
               curves.Last().GetEndPoint(1)._MoveXyzByVector(ptX, width)));
            curves.Add(Line.CreateBound(curves.Last().GetEndPoint(1),
                 curves.Last().GetEndPoint(1)._MoveXyzByVector(ptY, -heght)));
            curves.Add(Line.CreateBound(curves.Last().GetEndPoint(1),
                 curves.Last().GetEndPoint(1)._MoveXyzByVector(ptX, -width)));
            return curves;
        }


        /// <summary>
        /// In the transform's local frame the box spans x from 0 to the line length, y from
        /// -hegth/2 to hegth/2 and z from 0 to depth; hegth 20, depth 5 and a line of length 30
        /// give Min (0,-10,0) and Max (30,10,5).
        /// </summary>
        public static ViewSection CreateSectionByLine(Document doc, Line ln, double depth = 5, double hegth = 20)
        {
            double halfHeight = hegth / 2;
            double bottom = -halfHeight;

            var startPoint = ln.GetEndPoint(0);
            var endPoint = ln.GetEndPoint(1);

            // First section view type found; if the document has none, viewType is null and
            // reading viewType.Id throws.
            var viewType = new FilteredElementCollector(doc)
              .OfClass(typeof(ViewFamilyType))
              .WhereElementIsElementType()
              .Cast<ViewFamilyType>()
              .FirstOrDefault(vft => ViewFamily.Section == vft.ViewFamily);

            var sectionBox = new BoundingBoxXYZ();

            sectionBox.Transform = RevitElementCreator.CreateSectionTransform(startPoint, endPoint, false);
            sectionBox.Min = new XYZ(0, bottom, 0);
            sectionBox.Max = new XYZ(ln.ApproximateLength, halfHeight, depth);

            var vs = ViewSection.CreateSection(doc, viewType.Id, sectionBox);
            return vs;
        }

        /// <summary>
        /// origin is one end and startPoint the other; direction is the angle from world X to their
        /// difference about Z. Local x = length maps onto origin and local x = 0 onto startPoint,
        /// local Y maps to world Z, and local Z maps to a horizontal direction perpendicular to the
        /// line. For origin (0,0,0) and startPoint (10,0,0) the angle is 0 and local x from 0 to 10
        /// runs from (10,0,0) back to the origin. With shiftInside set, the origin moves one unit
        /// along normal × Z.
        /// </summary>
        public static Transform CreateSectionTransform(XYZ origin, XYZ startPoint, bool shiftInside)
        {
            var normal = (startPoint - origin);
            var direction = XYZ.BasisX.AngleOnPlaneTo(normal, XYZ.BasisZ);
            var shift = 1;
            if (shiftInside == false)
                shift = 0;

            var invert = normal.CrossProduct(XYZ.BasisZ).Normalize();
            return Transform.CreateTranslation(origin + shift * invert)
                .Multiply(Transform.CreateRotation(XYZ.BasisX, Math.PI / 2))
                .Multiply(Transform.CreateRotation(XYZ.BasisY, direction + Math.PI))
                .Multiply(Transform.CreateTranslation(XYZ.BasisX * -normal.GetLength()));

        }



        /// <summary>
        /// An empty name falls back to Glob.TempView3DName; the view is looked up by exact name and
        /// created from the first 3D view family type only when missing.
        /// </summary>
        public static View3D GetView3D(this Document doc, string viewName = "", bool clipBoxActive = false)
        {
            if (string.IsNullOrEmpty(viewName))
                viewName = Glob.TempView3DName;
            using (doc.StartTransaction(MethodBase.GetCurrentMethod().Name, TrAction.Commit))
            {
                
                View3D view3D = new FilteredElementCollector(doc)
                    .OfClass(typeof(View3D))
                    .Cast<View3D>()
                    .FirstOrDefault(v => v.Name == viewName);

                if (view3D == null)
                {
                    ViewFamilyType viewFamilyType = new FilteredElementCollector(doc)
                        .OfClass(typeof(ViewFamilyType))
                        .Cast<ViewFamilyType>().FirstOrDefault(v => v.ViewFamily == ViewFamily.ThreeDimensional);
                    view3D = View3D.CreateIsometric(doc, viewFamilyType.Id);
                    view3D.Name = viewName;
                }
                // These settings are applied on every call, so a reused view is reset to the
                // requested crop state, hidden-line display and parts-only visibility.
                view3D.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP_ACTIVE).Set(clipBoxActive ? 1 : 0);
                view3D.DisplayStyle = DisplayStyle.HLR;
                view3D.PartsVisibility = PartsVisibility.ShowPartsOnly;
                doc.Regenerate();
                return view3D;
            }
        }

        /// <summary>
        /// The handler is attached only around the transaction, so the returned list is whatever
        /// the last change event reported; if no event fires, it is the list left by an earlier
        /// call, or null.
        /// </summary>
        public static List<ElementId> SafeMirrorElements(Document doc, Plane plane, params Element[] fi)
        {
            doc.Application.DocumentChanged += Doc_DocumentChanged;
            List<ElementId> ids;
            using (doc.StartTransaction("mirr f", TrAction.Commit))
            {
                ids = fi
                    .Select(x => x.Id)
                    .ToList();
                // true means the originals are kept, so the event reports only the mirrored
                // copies.
                ElementTransformUtils.MirrorElements(doc, ids, plane, true);
            }
            doc.Application.DocumentChanged -= Doc_DocumentChanged;
            return _elementIds;
        }

    }
}

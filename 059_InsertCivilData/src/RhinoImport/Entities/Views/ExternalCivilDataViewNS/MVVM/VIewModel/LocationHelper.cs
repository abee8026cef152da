/*
 * Reads the positions, heights and rotations of Revit elements from their location points or
 * geometry bounding boxes. The group lookup and both min/max methods use the shared static doc,
 * which must be set first. The min/max methods also create a group in that document, so they need
 * an open transaction. SetOriginForDisbled only edits the in-memory object list.
 */
namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel {
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
    public static class LocationHelper {
        public static Document doc { get; set; }
        /// <summary>
        /// Returns the first group in doc whose members include the id, or null if none does; every
        /// group is scanned.
        /// </summary>
        public static Group GetElementGroup(ElementId elementId) {
            FilteredElementCollector collector = new FilteredElementCollector(doc);

            ICollection<Group> groups = collector.OfClass(typeof(Group)).Cast<Group>().ToList();

            foreach(Group group in groups) {
                List<ElementId> memberIds = group.GetMemberIds().ToList();
                if(memberIds.Contains(elementId)) {
                    return group;
                }
            }

            return null;
        }
        public static XYZ GetGroupInsertPoint(Group group) {
            LocationPoint locationPoint = group.Location as LocationPoint;
            XYZ point = locationPoint.Point;
            return point;
        }
        /// <summary>
        /// Compares the tops of both geometry bounding boxes. A difference that rounds to zero at
        /// three decimals returns exactly 0, so 0.0004 gives 0 while 0.002 is kept.
        /// </summary>
        public static double GetHeightDifference(Element shape, Element topoElement) {

            var dduct = shape.get_Geometry(new Options()).GetBoundingBox();
            var top = topoElement.get_Geometry(new Options()).GetBoundingBox();

            if(Math.Round(dduct.Max.Z - top.Max.Z, 3) == 0) {
                return 0;
            }
            return dduct.Max.Z - top.Max.Z;
        }
        /// <summary>
        /// Starts from max -1e13 and min 1e13, and each resolved element widens the range. Ids that
        /// resolve to no element are skipped, and if none resolve the start values come back.
        /// </summary>
        public static void GetMizMaxOfElements2(List<ElementId> Ids, out double max, out double min) {
            Autodesk.Revit.DB.Group group = doc.Create.NewGroup(Ids);

            max = -1e13;
            min = 1e13;
            foreach(ElementId id in Ids) {

                var element = doc.GetElement(id);
                if(element != null) {
                    var box = element.get_Geometry(new Options()).GetBoundingBox();
                    if(box.Max.Z > max) {
                        max = box.Max.Z;
                    }
                    if(box.Min.Z < min) {
                        min = box.Min.Z;
                    }
                }

            }
        }
        public static void GetMizMaxOfElements(List<ElementId> Ids, out double max, out double min) {
            Autodesk.Revit.DB.Group group = doc.Create.NewGroup(Ids);
            // A single bounding box in the active view spans all grouped members; if it is null,
            // both outputs are 0.
            var box = group.get_BoundingBox(doc.ActiveView);
            if(box != null) {
                max = box.Max.Z;
                min = box.Min.Z;
            } else {
                max = 0;
                min = 0;
            }

            // Ungrouping and then deleting the group type remove the temporary group while the
            // members stay in the model.
            group.UngroupMembers();
            doc.Delete(group.GroupType.Id);
        }
        public static XYZ GetInsertPoint(Element element, bool IsShared = false) {
            if(element == null)
                return null;

            // Point-based elements return their location point; others use their geometry bounding
            // box, or null when there is no geometry.
            if(element.Location is LocationPoint locationPoint) {
                return locationPoint.Point;
            }
            if(element.get_Geometry(new Options()) == null) {
                return null;
            }
            var box = element.get_Geometry(new Options()).GetBoundingBox();
            // The centre is dropped to the box bottom, so a box from (0,0,2) to (4,6,10) gives
            // (2,3,2).
            var position = (box.Max + box.Min) / 2;
           
                position = new XYZ(position.X, position.Y, box.Min.Z);
            
            return position;
        }
        public static double GetMaxZ(Element element) {

            var box = element.get_Geometry(new Options()).GetBoundingBox();

            return box.Max.Z;
        }
        public static double GetMinZ(Element element) {

            var box = element.get_Geometry(new Options()).GetBoundingBox();

            return box.Min.Z;
        }
        /// <summary>
        /// All three angles stay 0 for a null element or for geometry without a GeometryInstance;
        /// otherwise the first instance's transform is used.
        /// </summary>
        public static void GetRevitRotation(Element element, out double rotX, out double rotY, out double rotZ) {
            rotX = 0;
            rotY = 0;
            rotZ = 0;

            if(element == null)
                return;
            GeometryElement geometryElement = element.get_Geometry(new Options());
            Transform transform = null;


            foreach(var geom in geometryElement) {
                if(geom is GeometryInstance instance) {
                    transform = instance.Transform;
                    break;
                }
            }

            if(transform != null) {
				XYZ xDirection = transform.BasisX;
				XYZ yDirection = transform.BasisY;
				XYZ zDirection = transform.BasisZ;

				// Angles in radians come from the basis vectors. A basis turned 90 degrees about Z
				// (BasisX = (0,1,0)) gives rotZ = Atan2(1,0) = pi/2 and zero for the other two.
				rotX = Math.Atan2(yDirection.Z, zDirection.Z);
				rotY = Math.Atan2(-xDirection.Z, Math.Sqrt(xDirection.X * xDirection.X + xDirection.Y * xDirection.Y));
				rotZ = Math.Atan2(xDirection.Y, xDirection.X);
            }
            
        }

        /// <summary>
        /// Moves restoredElement by the offset between the two insert points so that it lands on
        /// currentElement's point; offsets within 0.001 internal units are ignored.
        /// </summary>
        public static void MoveToElementPosition(Document doc, Element currentElement, Element restoredElement) {
            var initialInsertPoint = LocationHelper.GetInsertPoint(restoredElement);
            var newInsertPoint = LocationHelper.GetInsertPoint(currentElement);
            if(!initialInsertPoint.IsAlmostEqualTo(newInsertPoint, 0.001)) {
                ElementTransformUtils.MoveElement(doc, restoredElement.Id, newInsertPoint - initialInsertPoint);
            }

        }

        /// <summary>
        /// For each file path, disabled objects take the origin of the first enabled object from
        /// the same file; a file with no enabled object is left alone.
        /// </summary>
        public static void SetOriginForDisbled(List<RhinoObject> rhinoObjects) {


            var filelist = rhinoObjects.Select(x => x.FilePath).ToList();
            foreach(var filepath in filelist) {
                var filtered = rhinoObjects.Where(x => x.FilePath == filepath);
                var conutOfenabled = filtered.Where(x => x.IsEnabled).Count();
                if(conutOfenabled > 0) {
                    var locPoint = filtered.Where(x => x.IsEnabled).FirstOrDefault().OriginPoint;
                    foreach(var rhinoObject in filtered.Where(x => !x.IsEnabled)) {
                        rhinoObject.OriginPoint = locPoint;
                    }
                }
            }
        }
    }
}

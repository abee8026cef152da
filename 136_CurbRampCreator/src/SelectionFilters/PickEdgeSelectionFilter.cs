/*
 * Lets an interactive pick accept only edges that lie on the top faces of a host object, and
 * records what was picked. AllowElement admits any HostObject. AllowReference rebuilds the
 * element's geometry and keeps the faces that match its top-face references by stable
 * representation string. It asks SolidBL for those faces' edges and accepts the hovered edge only
 * if its string is among them. On acceptance it stores the edge curve, the host object, the solid
 * owning the edge and a clone of that solid, which the caller reads through the Picked properties
 * after the pick.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Main;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.SelectionFilters
{
    /// <summary>
    /// 엣지 선택 필터 클래스
    /// 호스트 객체 상단면의 엣지를 선택할 때 사용
    /// </summary>
    public class PickEdgeSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// These fields hold the latest accepted pick: each accepted reference overwrites them, and
        /// they stay null until one is accepted.
        /// </summary>
        private Document _document = null;
        private Solid _selectedElementSolidBaseline = null;
        private Solid _selectedElementSolid = null;
        private Solid _selectedElementSolidClone = null;
        private HostObject _selectedHostObject = null;
        private Curve _selectedEdge = null;

        public PickEdgeSelectionFilter(Document doc)
        {
            _document = doc;
        }

        public Curve PickedEdge
        {
            get { return _selectedEdge; }
            set { _selectedEdge = value; }
        }

        public Solid PickedSolid
        {
            get { return _selectedElementSolid; }
            set { _selectedElementSolid = value; }
        }

        public HostObject PickedHostObject
        {
            get { return _selectedHostObject; }
            set { _selectedHostObject = value; }
        }

        public Solid PickedClonedSolid
        {
            get { return _selectedElementSolidClone; }
            set { _selectedElementSolidClone = value; }
        }

        public bool AllowElement(Element elem)
        {
            bool isHostObject = elem is HostObject;
            return isHostObject;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            Element targetHostObject = _document.GetElement(reference);

            if (targetHostObject is HostObject targetElement)
            {
                List<string> HODir1UUIDs = HostObjectUtils.GetTopFaces(targetElement).Select(a => a.ConvertToStableRepresentation(_document)).ToList();
                List<string> HODir2UUIDs = HostObjectUtils.GetBottomFaces(targetElement).Select(a => a.ConvertToStableRepresentation(_document)).ToList();
                if (HODir1UUIDs.Any())
                {
                    Options options = new Options();
                    // Computed references let face and edge references be turned into stable
                    // strings; geometry is read for the active view and includes objects that are
                    // not visible.
                    options.ComputeReferences = true;
                    options.IncludeNonVisibleObjects = true;
                    options.View = _document.ActiveView;
                    GeometryElement geometryElement = targetHostObject.get_Geometry(options);
                    List<Face> faces = new List<Face>();
                    List<Solid> solids = new List<Solid>();
                    foreach (GeometryObject geometryObject in geometryElement)
                    {
                        Solid solid = geometryObject as Solid;
                        if (solid != null)
                        {
                            // When the element holds several solids, the last one found is kept as
                            // a fallback baseline.
                            _selectedElementSolidBaseline = solid;
                            solids.Add(solid);
                            faces.AddRange(solid.Faces.Cast<Face>());
                        }
                    }
                    // Faces from every solid are kept only when their reference string matches a
                    // top-face string, so side and bottom faces drop out.
                    var faestoCheck = faces.Where(a => HODir1UUIDs.Contains(a.Reference.ConvertToStableRepresentation(_document))).ToList();
                    List<(Face faceToCheck, string edgeRepresentation)> formattedRefs = Main.SolidBL.GetEdgesByRepresentation(_document, faestoCheck);

                    if (formattedRefs != null && formattedRefs.Any())
                    {

                        var item = targetHostObject.GetGeometryObjectFromReference(reference);
                        // Only edges qualify; a face or any other geometry under the cursor is
                        // rejected.
                        if (item is Edge e1)
                        {
                            string selectedEdgeUUID = reference.ConvertToStableRepresentation(_document);
                            var list2Remove = formattedRefs.Where(a => a.edgeRepresentation == selectedEdgeUUID).ToList();
                            if (list2Remove.Any())
                            {
                                // The stored solid is the one whose edges include the picked edge,
                                // with the last solid from the loop used when none matches.
                                _selectedElementSolidBaseline = solids.FirstOrDefault(s => s.Edges.Cast<Edge>().Any(ed => ed.Reference != null && ed.Reference.ConvertToStableRepresentation(_document) == selectedEdgeUUID)) ?? _selectedElementSolidBaseline;
                                _selectedElementSolid = _selectedElementSolidBaseline;
                                // The clone is a separate solid handed out through
                                // PickedClonedSolid, apart from the one in PickedSolid.
                                _selectedElementSolidClone = SolidUtils.Clone(_selectedElementSolidBaseline);
                                _selectedHostObject = targetElement;
                                _selectedEdge = e1.AsCurve();
                                return true;
                            }
                        }
                    }
                }
            }
            // Rejected when the element is not a host object, has no top faces, or the hovered
            // geometry is not an edge of a top face.
            return false;
        }



    }

}

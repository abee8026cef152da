using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Main;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.SelectionFilters
{
    /// <summary>
    /// Filter class to select an edge from a floor/solid
    /// </summary>
    public class PickEdgeSelectionFilter:ISelectionFilter
    {
        /// <summary>
        /// Contructor. Initializes a new instance of the <see cref="PickEdgeSelectionFilter"/> class
        /// </summary>
        /// <param name="doc">Revit current document</param>
        public PickEdgeSelectionFilter(Document doc)
        {
            this._doc = doc;
        }

        Document _doc = null;
        Solid _solid = null;
        Solid _firstSolid = null;
        Solid _clonedSolid = null;
        HostObject _hostObject = null;
        Curve _firstEdge = null;

        /// <summary>
        /// Picked curve edge.
        /// </summary>
        /// <value>The picked edge.</value>
        public Curve PickedEdge { get => _firstEdge; set => _firstEdge = value; }

        /// <summary>
        /// Picked solid.
        /// </summary>
        /// <value>The picked solid.</value>
        public Solid PickedSolid { get => _solid; set => _solid = value; }

        /// <summary>
        /// Picked host object.
        /// </summary>
        /// <value>The picked host object.</value>
        public HostObject PickedHostObject { get => _hostObject; set => _hostObject = value; }

        /// <summary>
        /// A clone of the original <see cref="Solid"/> containing all the <see cref="Edge"/> instances
        /// </summary>
        /// <value>The picked cloned solid.</value>
        public Solid PickedClonedSolid { get => _clonedSolid; set => _clonedSolid = value; }

        /// <summary>
        /// Filter element
        /// </summary>
        /// <param name="elem">Element to allow selection</param>
        /// <returns>True if element is allowed</returns>
        public bool AllowElement(Element elem)
        {
            // Any host object, such as a floor, wall or roof, may be hovered; the edge test
            // happens per reference.
            if ((elem as HostObject) is HostObject)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Additional filter for reference
        /// </summary>
        /// <param name="reference">reference</param>
        /// <param name="position">position</param>
        /// <returns>True if reference is allowed</returns>
        public bool AllowReference(Reference reference, XYZ position)
        {
            HostObject hostObj = _doc.GetElement(reference) as HostObject;
            if (hostObj != null)
            {
                // Stable strings let faces from different geometry queries be compared by value.
                var topFaces = HostObjectUtils.GetTopFaces(hostObj)
                .Select(a => a.ConvertToStableRepresentation(_doc)).ToList();

                var bottomFaces = HostObjectUtils.GetBottomFaces(hostObj)
                .Select(a => a.ConvertToStableRepresentation(_doc)).ToList();


                if (topFaces.IsValid())
                {
                    Options opt = new Options();
                    opt.ComputeReferences = true;
                    // Non-visible objects are included so the solid is found even when parts are
                    // hidden in the view.
                    opt.IncludeNonVisibleObjects = true;
                    opt.View = _doc.ActiveView;
                    GeometryElement geoElement = hostObj.get_Geometry(opt);
                    var faces = new List<Face>();
                    foreach (GeometryObject geoObject in geoElement)
                    {
                        var solid = geoObject as Solid;
                        if (solid != null)
                        {
                            // When the geometry holds several solids, the last one is kept as a
                            // fallback.
                            _firstSolid = solid;
                            faces.AddRange(solid.Faces.Cast<Face>());
                        }
                    }

                    {
                        // Keeps only faces of the solid whose stable reference matches a top face
                        // of the host.
                        var topmostFace = faces.ToList().Where(x => topFaces.Contains(x.Reference.ConvertToStableRepresentation(_doc))).ToList();
                        // Edges on those top faces, paired with their stable reference strings in
                        // Item2.
                        var sortedEdgesReferences = SolidBL.GetEdgesByRepresentation(_doc, topmostFace);
                        if (sortedEdgesReferences != null)
                        {
                            if (sortedEdgesReferences.IsValid())
                            {
                                GeometryObject geoObject = hostObj.GetGeometryObjectFromReference(reference);
                                var edge = geoObject as Edge;
                                if (edge != null)
                                {
                                    var referencePicked = reference.ConvertToStableRepresentation(_doc);
                                    // The hovered reference counts only if it is one of the
                                    // top-face edges.
                                    var container= sortedEdgesReferences.Where(x => x.Item2 == referencePicked).ToList();
                                    if (container.IsValid())
                                    {
                                        // State is stored on every accepted hover, so after the
                                        // pick these hold the last accepted edge.
                                        _solid = geoElement.OfType<Solid>().FirstOrDefault(s => s.Edges.Cast<Edge>().Any(ed => ed.Reference?.ConvertToStableRepresentation(_doc) == referencePicked)) ?? _firstSolid;
                                        // The clone stays usable for later geometry work separate
                                        // from the element's own solid.
                                        _clonedSolid = SolidUtils.Clone(_solid);
                                        _hostObject = hostObj;
                                        _firstEdge = edge.AsCurve();
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;

        }
    }
}
